/*
 * Checks that RemoveWhere takes the matches out of the list in the call itself: the list is
 * asserted before the returned matches are enumerated.
 */
using System.Collections.Generic;
using CyvoVia.Core;
using Xunit;

namespace Gourmania.Tests.Core
{
    public class ExtensionsTests
    {
        [Fact]
        public void RemoveWhereRemovesEveryMatchBeforeItsResultIsRead()
        {
            var lList = new List<int> { 1, 2, 3, 4, 6 };

            var lRemoved = lList.RemoveWhere(i => i % 2 == 0);

            Assert.Equal(new[] { 1, 3 }, lList);
            Assert.Equal(new[] { 2, 4, 6 }, lRemoved);
        }
    }
}
