// The project's own timer component: awaitable waits in game time, completed on the frame loop.
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace DalviRia
{
    public class TimerComponent : GameFrameworkComponent
    {
        private class Waiter
        {
            public double LeftTime;
            public TaskCompletionSource<bool> Source;
            public CancellationTokenRegistration Registration;
        }

        private readonly List<Waiter> m_Waiters = new List<Waiter>();

        public Task WaitAsync(long ms)
        {
            return WaitAsync(ms, CancellationToken.None);
        }

        /// <summary>
        /// 等待ms毫秒；取消时等待被移除、任务不再完成，await之后的代码不再执行（也不抛出异常）
        /// </summary>
        public Task WaitAsync(long ms, CancellationToken cancellationToken)
        {
            Waiter waiter = new Waiter();
            waiter.LeftTime = ms;
            // Continuations are not run inline inside TrySetResult, so code after an await cannot
            // add or remove waiters while Update is walking m_Waiters.
            waiter.Source = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // With a token that is already cancelled, the waiter is never queued, so the returned
            // task stays pending for good.
            if (cancellationToken.IsCancellationRequested)
            {
                return waiter.Source.Task;
            }

            waiter.Registration = cancellationToken.Register(() => m_Waiters.Remove(waiter));
            m_Waiters.Add(waiter);
            return waiter.Source.Task;
        }

        private void Update()
        {
            for (int i = 0; i < m_Waiters.Count;)
            {
                Waiter waiter = m_Waiters[i];
                // Time.deltaTime is scaled game time, so waits stand still while timeScale is 0.
                // At 1/60 s frames a 500 ms wait ends on about the 30th Update, and one of 0 ms or
                // less ends on the first.
                waiter.LeftTime -= Time.deltaTime * 1000f;
                if (waiter.LeftTime > 0f)
                {
                    i++;
                    continue;
                }

                m_Waiters.RemoveAt(i);
                // Disposing first keeps a later cancel of the token from running the removal for a
                // waiter that has already left the list.
                waiter.Registration.Dispose();
                waiter.Source.TrySetResult(true);
            }
        }
    }
}
