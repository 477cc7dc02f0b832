/*
 * Static helpers that convert between data shapes: a double array to a Vector3, two vectors to a
 * signed angle, and an int list to and from an underscore-joined string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace DalviRia
{
    public class ConversionUtility
    {
        /// <summary>
        /// double数组转Vector3
        /// </summary>
        public static Vector3 DoubleToVector3(double[] dou)
        {
            // The array needs at least three elements; any extra ones are ignored, and each double
            // is narrowed to float.
            return new Vector3((float)dou[0], (float)dou[1], (float)dou[2]);
        }

        /// <summary>
        /// 根据顺逆时针 获得v1到v2的角度
        /// </summary>
        public static float AngleSigned(Vector3 v1, Vector3 v2, Vector3 n)
        {
            // Takes atan2 of the component of v1×v2 along n against v1·v2, giving degrees in
            // -180..180. For v1 right, v2 forward and n up, the cross product points down, so the
            // result is -90.
            return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// 将List转化为string
        /// </summary>
        public static string ListToString(List<int> list)
        {
            var strBuilder = new StringBuilder();
            
            // The break skips the separator after the last item, so [1,2,3] gives "1_2_3" and an
            // empty list gives "".
            for (int i = 0; i < list.Count; i++)
            {
                strBuilder.Append(list[i]);
                if (i == list.Count - 1)
                {
                    break;
                }
                strBuilder.Append('_');
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// 将string型数据转化到list中
        /// </summary>
        public static List<int> StringToList(string str)
        {
            // RemoveEmptyEntries drops empty pieces, so "1__2_" gives [1,2]. A non-numeric piece
            // makes Convert.ToInt32 throw a FormatException.
            var strArray = str.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            List<int> list = new List<int>();
            for (int i = 0; i < strArray.Length; i++)
            {
                list.Add(Convert.ToInt32(strArray[i]));
            }

            return list;
        }
        
        
    }
}
