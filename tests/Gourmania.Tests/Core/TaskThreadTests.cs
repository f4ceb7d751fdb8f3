/*
 * Checks the worker of TaskThread. Queued actions run one at a time, in queue order, on the
 * worker's own thread. An exception goes to CatchException without stopping the queue, and Dispose
 * returns while an action still runs.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CyvoVia.Core.Threading;
using Xunit;

namespace Gourmania.Tests.Core
{
    public class TaskThreadTests
    {
        [Fact]
        public void RunsInOrderAndSurvivesAnException()
        {
            var lOrder = new List<string>();
            var lCaught = new List<Exception>();
            var lQueued = new ManualResetEventSlim();
            var lDone = new ManualResetEventSlim();
            using (var lThread = new TaskThread("Test Thread"))
            {
                lThread.CatchException += lCaught.Add;
                lThread.Run(() =>
                {
                    // Holding the first action until the two below are queued puts the action it
                    // queues itself behind them.
                    lQueued.Wait();
                    lOrder.Add("first:" + lThread.IsCurrent);
                    // queued from the worker itself: runs after what is already queued
                    lThread.Run(() => { lOrder.Add("queued by first"); lDone.Set(); });
                });
                lThread.Run(() => throw new InvalidOperationException("boom"));
                lThread.Run(() => lOrder.Add("after exception"));
                lQueued.Set();

                Assert.False(lThread.IsCurrent);
                Assert.True(lDone.Wait(5000));
            }

            Assert.Equal(new[] { "first:True", "after exception", "queued by first" }, lOrder);
            Assert.Equal("boom", Assert.Single(lCaught).Message);
        }

        [Fact]
        public void DisposeDoesNotWaitForARunningAction()
        {
            var lStarted = new ManualResetEventSlim();
            var lRelease = new ManualResetEventSlim();
            var lRanAfter = false;
            var lThread = new TaskThread("Test Thread");
            lThread.Run(() => { lStarted.Set(); lRelease.Wait(); });
            lThread.Run(() => lRanAfter = true);
            Assert.True(lStarted.Wait(5000));

            // a Dispose that waited for the action would not return before release
            var lDisposer = new Thread(lThread.Dispose);
            lDisposer.Start();
            // Disposing on another thread keeps a blocking Dispose from hanging the test; Join
            // then returns false after 5 seconds.
            var lDisposed = lDisposer.Join(5000);
            lRelease.Set();
            // The pause gives a worker that would go on time to run the queued action once it is
            // released, so lRanAfter staying false shows that action never ran.
            Thread.Sleep(100);

            Assert.True(lDisposed);
            Assert.False(lRanAfter);
        }
    }
}
