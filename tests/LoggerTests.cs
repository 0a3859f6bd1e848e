/*
 * Checks the Logger pipeline end to end. After configuration and Init, one info line and one error
 * line logged from the test thread must reach an OnLogMessageEvent subscriber with the matching
 * key and method name. After ShutDown, no task named DelayAsyncLogTask may remain registered.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using AlleRel.Common.Log;
using AlleRel.Common.Log.Eargs;
using AlleRel.Common.Threads;
using Xunit;

namespace AlleRel.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LogLinesReachSubscribersUntilShutDown()
        {
            // A concurrent queue, because the handler runs on the logging thread while the test
            // reads on its own thread.
            ConcurrentQueue<EargsLogMessage> received = new ConcurrentQueue<EargsLogMessage>();
            EventHandler<EargsLogMessage> handler = (sender, e) => received.Enqueue(e);
            Logger.Instance.ReadConfiguration();
            Logger.Instance.Init();
            Logger.Instance.OnLogMessageEvent += handler;
            try
            {
                Logger.LogInfo("InfoMethod", "info text");
                Logger.LogError("ErrorMethod", "error text");

                Func<string, EargsLogMessage> find = text => received.FirstOrDefault(m => m.Message.Contains(text));
                // Only the error line is awaited; the info line, logged earlier, is then expected
                // to be present, so the test relies on delivery in logging order.
                Assert.True(Wait.Until(() => find("error text") != null));
                EargsLogMessage info = find("info text");
                EargsLogMessage error = find("error text");
                Assert.Equal(Logger.INFO_KEY, info.Key);
                Assert.Contains("InfoMethod", info.Message);
                Assert.Equal(Logger.ERROR_KEY, error.Key);
                Assert.Contains("ErrorMethod", error.Message);
            }
            finally
            {
                // Unsubscribing and shutting down in finally keeps later tests clear of this
                // handler and of a running logger task even when an assertion fails.
                Logger.Instance.OnLogMessageEvent -= handler;
                Logger.Instance.ShutDown();
            }
            // IsTaskRunning turns false only after Run returned and the executor removed the task,
            // so this waits out the last poll interval.
            Assert.True(Wait.Until(() => !ServiceManager.Instance.IsTaskRunning(DelayAsyncLogTask.TASK_NAME)));
        }
    }
}
