/*
 * Moves log delivery off the calling thread. Producers call the static OfferLogMessage, which only
 * enqueues. A task started through ServiceManager's executor drains the queue on its own
 * background thread and hands each message to Logger.DoTriggerLogMessageEvent. CancelTask only
 * sets a flag, and the loop notices it within one poll interval. OnServiceTaskEndHandler fires
 * only when an exception stops the loop.
 */
using System;
using AlleRel.Common.Log.Eargs;
using AlleRel.Common.Queue;
using AlleRel.Common.Threads;

namespace AlleRel.Common.Log
{
    /// <summary>
    /// 异步日志任务：Logger 把日志放入队列，本任务在自己的线程上逐条交给 Logger.DoTriggerLogMessageEvent
    /// </summary>
    public class DelayAsyncLogTask : IServiceTask
    {
        public const string TASK_NAME = "DelayAsyncLogTask";
        private const int POLL_MILLS = 200;

        /// <summary>
        /// Static, so messages queued while no task runs wait here for whichever instance runs
        /// next; messages still queued at cancel stay in place.
        /// </summary>
        private static readonly BlockingQueue<EargsLogMessage> logQueue = new BlockingQueue<EargsLogMessage>();

        private string taskName = TASK_NAME;
        private volatile bool isRunning = false;
        private volatile bool isCanceled = false;

        public event EventHandler<ServiceTaskEndEventArgs> OnServiceTaskEndHandler;

        public static void OfferLogMessage(EargsLogMessage args)
        {
            logQueue.Offer(args);
        }

        public int StartTask()
        {
            // Returns the executor's result: 0 when the thread started, 3 when starting it failed.
            return ServiceManager.Instance.CurrentExecutor.Execute(this);
        }

        public void Run()
        {
            isRunning = true;
            try
            {
                // Poll returns at most 200 ms after it is called, so a cancel takes effect within
                // about that time even when the queue is empty.
                while (!isCanceled)
                {
                    EargsLogMessage args = logQueue.Poll(POLL_MILLS);
                    if (args != null)
                    {
                        Logger.Instance.DoTriggerLogMessageEvent(args);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception while delivering a message ends the task for good; subscribers
                // learn the cause from the event, and nothing here restarts it.
                EventHandlerTrigger.TriggerEvent(OnServiceTaskEndHandler, this, new ServiceTaskEndEventArgs(ex));
            }
            finally
            {
                isRunning = false;
            }
        }

        public int CancelTask()
        {
            isCanceled = true;
            return 0;
        }

        public bool IsRunning
        {
            get { return isRunning; }
        }

        public bool IsCanceled
        {
            get { return isCanceled; }
        }

        public string GetTaskName()
        {
            return taskName;
        }

        public void SetTaskName(string taskName)
        {
            this.taskName = taskName;
        }
    }
}
