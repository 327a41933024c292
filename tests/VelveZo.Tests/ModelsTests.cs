using System.Collections.Generic;
using VelveZo.Models;
using Xunit;

namespace VelveZo.Tests
{
    public class ModelsTests
    {
        [Fact]
        public void AddWithCheck_adds_a_new_key_and_leaves_an_existing_one_alone()
        {
            var list = new SortedList<string, int>();

            Assert.True(list.AddWithCheck("a", 1));
            Assert.False(list.AddWithCheck("a", 2));
            Assert.Equal(1, list["a"]);
        }
    }
}
