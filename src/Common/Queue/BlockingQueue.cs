/*
 * Pairs a Queue<T> with Monitor. Offer enqueues and wakes one waiting Poll, and both run under the
 * same lock.
 */
using System.Collections.Generic;
using System.Threading;

namespace AlleRel.Common.Queue
{
    /// <summary>
    /// 线程安全队列：Offer 放入，Poll 取出，队列为空时最多等待给定毫秒数后返回 null
    /// </summary>
    public class BlockingQueue<T> where T : class
    {
        private readonly Queue<T> queue = new Queue<T>();

        public void Offer(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        public T Poll(int timeoutMills)
        {
            lock (queue)
            {
                if (queue.Count == 0)
                {
                    // Waits once, not in a loop, so null can come back early if another poller
                    // took the item first; callers treat null as nothing yet and poll again.
                    Monitor.Wait(queue, timeoutMills);
                }
                return queue.Count > 0 ? queue.Dequeue() : null;
            }
        }
    }
}
