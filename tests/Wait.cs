/*
 * Wait.Until polls a condition every 20 ms and gives up after five seconds. Parallel test runs are
 * turned off, because the tests share singletons, fixed ports and the serial path.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlleRel.Tests
{
    internal static class Wait
    {
        // Polls until the condition holds, for at most five seconds.
        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
