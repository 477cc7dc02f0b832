using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace DalviRia{
    /// <summary>
    /// Translate TIn instance to TOut instance ，need parameterless constructor for TOut！
    /// e.g.: 
    /// public class SimpleSrc 
    /// {
    ///     public string SimService { get; set; }
    /// } 
    /// 
    /// public class SimpleDest 
    /// {
    ///     public string SimService { get; set; }
    /// } 
    /// 
    /// TransExpV2<SimpleSrc, SimpleDest>.Trans(simpleSrc);
    /// </summary>
    /// <typeparam name="TIn">源数据类型</typeparam>
    /// <typeparam name="TOut">要转换的类型</typeparam>
    public static class TransExpV2<TIn, TOut>
    {
        private static readonly Func<TIn, TOut> cache = GetFunc();

        private static Func<TIn, TOut> GetFunc()
        {
            ParameterExpression parameterExpression = Expression.Parameter(typeof(TIn), "p");
            List<MemberBinding> memberBindingList = new List<MemberBinding>();

            foreach (var item in typeof(TOut).GetProperties())
            {
                var source = typeof(TIn).GetProperty(item.Name);
                if (!item.CanWrite || source == null || source.PropertyType != item.PropertyType)
                    continue;

                MemberExpression property = Expression.Property(parameterExpression, source);
                MemberBinding memberBinding = Expression.Bind(item, property);
                memberBindingList.Add(memberBinding);
            }

            MemberInitExpression memberInitExpression = Expression.MemberInit(Expression.New(typeof(TOut)), memberBindingList.ToArray());
            Expression<Func<TIn, TOut>> lambda = Expression.Lambda<Func<TIn, TOut>>(memberInitExpression, new ParameterExpression[] { parameterExpression });

            return lambda.Compile();
        }

        /// <summary>
        /// 执行转换
        /// </summary>
        public static TOut Trans(TIn tIn)
        {
            return cache(tIn);
        }
    }
}
