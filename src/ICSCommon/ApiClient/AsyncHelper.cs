/*
 * Bridges synchronous and asynchronous code. RunSync blocks on async work, and StartStaTask runs a
 * function on a new STA thread and exposes its result as a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;


namespace Brimerel.ICSCommon.ApiClient
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory MyTaskFactory = new
          TaskFactory(CancellationToken.None,
                      TaskCreationOptions.None,
                      TaskContinuationOptions.None,
                      TaskScheduler.Default);

        /// <summary>
        /// The delegate starts on a thread-pool thread through the default scheduler, so its awaits
        /// do not resume on the caller's context. GetResult rethrows the original exception rather
        /// than an AggregateException.
        /// </summary>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            return MyTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            MyTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
        }

        public static Task<T> StartStaTask<T>(Func<T> func)
        {
            var tcs = new TaskCompletionSource<T>();
            var thread = new Thread(() =>
            {
                try
                {
                    tcs.SetResult(func()); //invoke function, set result
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }

    }
}
