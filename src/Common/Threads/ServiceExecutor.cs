/*
 * Runs each submitted IServiceTask on a new background thread named after the task. It keeps a
 * registry of tasks whose Run has not yet returned, which GetTaskByName and
 * ServiceManager.IsTaskRunning read. Every registry access locks the list, because adds, removals
 * and lookups come from different threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace AlleRel.Common.Threads
{
    /// <summary>
    /// 每个任务在自己的后台线程上执行 Run，Run 返回后从任务表中移除
    /// </summary>
    public class ServiceExecutor : IServiceExecutor
    {
        private readonly List<IServiceTask> tasks = new List<IServiceTask>();

        public int Execute(IServiceTask task)
        {
            try
            {
                Thread thread = new Thread(() =>
                {
                    try
                    {
                        task.Run();
                    }
                    finally
                    {
                        // Removal sits in finally so the task leaves the registry even when Run
                        // throws.
                        lock (tasks)
                        {
                            tasks.Remove(task);
                        }
                    }
                });
                // Background threads do not keep the process alive at exit.
                thread.IsBackground = true;
                thread.Name = task.GetTaskName();
                // The task is registered before Start, so the removal in the thread's finally
                // cannot run before this Add.
                lock (tasks)
                {
                    tasks.Add(task);
                }
                thread.Start();
                return 0;
            }
            catch (Exception)
            {
                // If creating or starting the thread failed, the registry entry is undone and 3 is
                // returned instead of 0.
                lock (tasks)
                {
                    tasks.Remove(task);
                }
                return 3;
            }
        }

        public IServiceTask GetTaskByName(string taskName)
        {
            lock (tasks)
            {
                // When several tasks share a name, the most recently added one is returned; null
                // when none match.
                return tasks.FindLast(t => t.GetTaskName() == taskName);
            }
        }
    }
}
