/*
 * Routes log calls from the static LogDebug, LogInfo, LogWarn, LogError and LogFatal methods
 * through one lazily created Logger to subscribers of OnLogMessageEvent. Each call formats a
 * timestamped line with the method name and managed thread id, prefixes the level, wraps it with
 * its key in EargsLogMessage and hands it to DelayAsyncLogTask.OfferLogMessage instead of raising
 * the event directly. DoTriggerLogMessageEvent is the method that raises the event. Init starts
 * DelayAsyncLogTask through the ServiceManager executor, and ShutDown cancels it by name while it
 * is running. ReadConfiguration loads the log4net setting that UseLog4Net exposes.
 */
using System;
using AlleRel.Common.Threads;
using AlleRel.Common.Log.Eargs;

namespace AlleRel.Common.Log
{
    public class Logger
    {
     
        /// <summary>
        /// Raised only from DoTriggerLogMessageEvent, with Logger.Instance as the sender.
        /// </summary>
        public event EventHandler<EargsLogMessage> OnLogMessageEvent;

        /// <summary>
        /// Stored as EargsLogMessage.Key so that handlers can tell the levels apart.
        /// </summary>
        public const string INFO_KEY = "Info";
        public const string DEBUG_KEY = "Debug";
        public const string WARN_KEY = "Warn";
        public const string ERROR_KEY = "Error";
        public const string FATAL_KEY = "Fatal";

        private static Logger instance;
        public static Logger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Logger();
                }
                return instance;
            }
        }

        // true: use log4net
        private static bool useLog4Net = false;

        private Logger()
        {
 
        }

        public void Init()
        {
            int ret = ServiceManager.Instance.CurrentExecutor.Execute(new DelayAsyncLogTask());
            // Any nonzero result from Execute counts as failure; ShutDown then cancels the task
            // only if ServiceManager reports it running.
            if (ret != 0)
            {
                ShutDown();
            }
        }

        public void ReadConfiguration()
        {
            try
            {
                // If reading the setting fails, useLog4Net keeps its current value and the error
                // goes to the console, not through this logger.
                useLog4Net = ConfigHelper.GetConfigBool("UseLog4Net");
            }
            catch (Exception ex)
            {
                Console.WriteLine("初始化日志系统失败！【" + ex.Message + "】");
            }
        }

        public void ShutDown()
        {
            if (ServiceManager.Instance.IsTaskRunning(DelayAsyncLogTask.TASK_NAME))
            {
                IServiceTask task = ServiceManager.Instance.CurrentExecutor.GetTaskByName(DelayAsyncLogTask.TASK_NAME);
                if (task != null)
                {
                    task.CancelTask();
                }
            }
        }

        public static void LogDebug(string methodName, string message)
        {
            string msg = CreateLogMessage(methodName, message);

            if (useLog4Net)
            {
            }

            // The level prefix goes in front of the bracketed timestamp built by CreateLogMessage.
            Logger.Instance.TriggerLogMessageEvent(DEBUG_KEY, "【Debug:】" + msg);
        }

        public static void LogInfo(string methodName, string message)
        {
            string msg = CreateLogMessage(methodName, message);

            // if using log4net
            if (useLog4Net)
            {
            }

            Logger.Instance.TriggerLogMessageEvent(INFO_KEY, "【Info:】" + msg);
        }

        // warning
        public static void LogWarn(string methodName, string message)
        {
            string msg = CreateLogMessage(methodName, message);

            if (useLog4Net)
            {
            }
            Logger.Instance.TriggerLogMessageEvent(WARN_KEY, "【Warn:】" + msg);
        }

        // error
        public static void LogError(string methodName, string message)
        {
            string msg = CreateLogMessage(methodName, message);

            if (useLog4Net)
            {
            }
            Logger.Instance.TriggerLogMessageEvent(ERROR_KEY, "【Error:】" + msg);
        }

        public static void LogFatal(string methodName, string message)
        {
            string msg = CreateLogMessage(methodName, message);

           // if using log4net
            if (useLog4Net)
            {
            }

            Logger.Instance.TriggerLogMessageEvent(FATAL_KEY, "【Fatal:】" + msg);
        }

        private void TriggerLogMessageEvent(string key, string message)
        {
            EargsLogMessage args = new EargsLogMessage(key, message);

            // event offer
            DelayAsyncLogTask.OfferLogMessage(args);
        }

        // do real trigger
        public void DoTriggerLogMessageEvent(EargsLogMessage args)
        {
            // With no subscribers the message is dropped at this point.
            if (Logger.Instance.OnLogMessageEvent != null)
            {
                EventHandlerTrigger.TriggerEvent<EargsLogMessage>(Logger.Instance.OnLogMessageEvent, Logger.Instance, args);
            }
        }

        private static string CreateLogMessage(string methodName, string message)
        {
            string resultStr = "";
            try
            {
                int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                DateTime dtNow = DateTime.Now;
                // When DataValid.IsNull accepts methodName, the method tag is left out; the time
                // has millisecond precision after a space.
                if (DataValid.IsNull(methodName))
                {
                    resultStr = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss fff") + "] " + message + "【线程:" + threadId + "】";
                }
                else
                {
                    resultStr = "[" + dtNow.ToString("yyyy-MM-dd HH:mm:ss fff") + "] " + message + "【方法:" + methodName + "】【线程:" + threadId + "】";
                }
            }
            catch (Exception ex)
            {
                // A failure becomes the log text itself, so callers never get an exception from
                // formatting.
                resultStr = "生成日志信息捕获未知异常" + ex.Message;
            }

            return resultStr;
        }


        public static bool UseLog4Net
        {
            get { return useLog4Net; }
        }

    }
}
