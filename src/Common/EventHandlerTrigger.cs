/*
 * Raises an event through the delegate value passed in, which is a snapshot taken at call time, so
 * a null delegate (no subscribers) is skipped and handler exceptions reach the caller.
 */
using System;

namespace AlleRel.Common
{
    public static class EventHandlerTrigger
    {
        // 触发事件，调用全部收听者
        public static void TriggerEvent<T>(EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, args);
            }
        }
    }
}
