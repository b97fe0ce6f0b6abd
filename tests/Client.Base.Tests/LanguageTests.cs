/*
 * Tests Language key lookup, ResourceUtils naming of status and enum codes, and the optional
 * ClientStatus list against the texts in the resources.
 */
using Client.Base.Data;
using Client.Base.DataSource;
using Client.Base.Utils;
using System;
using Xunit;

namespace Client.Base.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void GetFillsThePlaceholderWithTheTextOfAKeyArgument()
        {
            // The second argument is itself a key, and its text fills the placeholder in the first
            // key's text.
            Assert.Equal("客户名称不能为空", Language.Get("Lang.Alert.Required", "Lang.ClientName"));
            // An unknown key comes back unchanged.
            Assert.Equal("Lang.NoSuchKey", Language.Get("Lang.NoSuchKey"));
        }

        [Fact]
        public void ResourceUtilsNamesACodeAndGivesNullForDBNull()
        {
            Assert.Equal("冻结", ResourceUtils.Status("Client", 3));
            Assert.Equal("月结", ResourceUtils.Enum("BillingMode", "MONTHLY"));
            Assert.Null(ResourceUtils.Status("Client", DBNull.Value));
            Assert.Null(ResourceUtils.Enum("BillingMode", DBNull.Value));
        }

        [Fact]
        public void OptionalListPutsAnEntryWithoutValueFirst()
        {
            // Optional adds one entry with a null value in front of the three statuses, giving
            // four.
            var list = new ClientStatus { Optional = true }.ProvideValue();

            Assert.Equal(4, list.Count);
            Assert.Null(list[0].Value);
            Assert.Equal("（无）", list[0].Name);
            Assert.Equal(new int?[] { 0, 2, 3 }, new[] { list[1].Value, list[2].Value, list[3].Value });
            Assert.Equal("正常", list[2].Name);
        }
    }
}
