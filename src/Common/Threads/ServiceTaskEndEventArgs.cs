/*
 * Carries the exception that ended a task's Run, as raised by DelayAsyncLogTask; it is set once in
 * the constructor.
 */
using System;

namespace AlleRel.Common.Threads
{
    /// <summary>
    /// 任务因异常结束时的事件参数
    /// </summary>
    public class ServiceTaskEndEventArgs : EventArgs
    {
        public ServiceTaskEndEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
