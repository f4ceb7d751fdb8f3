using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyvoVia.Core.Threading;
using Xunit;

namespace Gourmania.Tests.Core
{
    public class TaskThreadTests
    {
        [Fact]
        public void RunsInOrderAndSurvivesAnException()
        {
            var order = new List<string>();
            var caught = new List<Exception>();
            var queued = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            using (var thread = new TaskThread("Test Thread"))
            {
                thread.CatchException += caught.Add;
                thread.Run(() =>
                {
                    queued.Wait();
                    order.Add("first:" + thread.IsCurrent);
                    // queued from the worker itself: runs after what is already queued
                    thread.Run(() => { order.Add("queued by first"); done.Set(); });
                });
                thread.Run(() => throw new InvalidOperationException("boom"));
                thread.Run(() => order.Add("after exception"));
                queued.Set();

                Assert.False(thread.IsCurrent);
                Assert.True(done.Wait(5000));
            }

            Assert.Equal(new[] { "first:True", "after exception", "queued by first" }, order);
            Assert.Equal("boom", Assert.Single(caught).Message);
        }

        [Fact]
        public void DisposeDoesNotWaitForARunningAction()
        {
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var ranAfter = false;
            var thread = new TaskThread("Test Thread");
            thread.Run(() => { started.Set(); release.Wait(); });
            thread.Run(() => ranAfter = true);
            Assert.True(started.Wait(5000));

            // a Dispose that waited for the action would not return before release
            var lDisposed = Task.Run(thread.Dispose).Wait(5000);
            release.Set();
            Thread.Sleep(100);

            Assert.True(lDisposed);
            Assert.False(ranAfter);
        }
    }
}
