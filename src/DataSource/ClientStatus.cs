/*
 * Lists the status codes 0, 2 and 3 in that order, with no 1, each named from a Lang.Status.Client
 * key; ResourceUtils.Status("Client", value) builds the same keys. When Optional is true, a
 * Lang.None entry leads the list.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Base.DataSource
{
    public class ClientStatus : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new[]
            {
                new IntEntry{Value = 0,Name = Language.Get("Lang.Status.Client.0") },
                new IntEntry{Value = 2,Name = Language.Get("Lang.Status.Client.2") },
                new IntEntry{Value = 3,Name = Language.Get("Lang.Status.Client.3") }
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
