/*
 * Checks that PluginImpl.DistinctMenu removes top-level menu items that share a Name, keeping the
 * first of each name in its original order.
 */
using Client.Base;
using PluginAPI;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Client.Base.Tests
{
    public class PluginImplTests
    {
        [Fact]
        public void DistinctMenuKeepsTheFirstOfSameNamedItemsInOrder()
        {
            var review = new Menu { Name = "审核", Runner = new Runner { Link = "first" } };
            var menu = new Menu
            {
                Items = new List<Menu>
                {
                    review,
                    new Menu { Name = "资料" },
                    new Menu { Name = "审核", Runner = new Runner { Link = "second" } },
                    new Menu { Name = "资料" },
                    new Menu { Name = "订阅" }
                }
            };

            var result = new PluginImpl().DistinctMenu(menu);

            Assert.Equal(new[] { "审核", "资料", "订阅" }, result.Items.Select(i => i.Name));
            // Assert.Same shows the first item itself is kept, not the later one whose Link is
            // "second".
            Assert.Same(review, result.Items[0]);
        }
    }
}
