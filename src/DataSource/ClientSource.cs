/*
 * Lists the int codes 1, 2 and 3, naming each from Lang.Enum.ClientSource plus its code, which is
 * the same key ResourceUtils.Enum("ClientSource", 2) builds, so both show the same text for code
 * 2. Optional adds a Lang.None entry first.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
namespace Client.Base.DataSource
{
    public class ClientSource : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new[]
            {
                new IntEntry{Value = 1,Name = Language.Get("Lang.Enum.ClientSource.1") },
                new IntEntry{Value = 2,Name = Language.Get("Lang.Enum.ClientSource.2") },
                new IntEntry{Value = 3,Name = Language.Get("Lang.Enum.ClientSource.3") }
            };
            var newList = list.ToList();

            if (Optional)
            {
                newList.Insert(0, new IntEntry { Name = Language.Get("Lang.None") });
            }
            return newList;
        }
    }
}
