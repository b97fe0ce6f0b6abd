/*
 * Offers two entries whose Values are the strings "true" and "false", not booleans, each with
 * localized record or no-record text; with Optional set, a Lang.None entry is inserted first,
 * giving three items.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
namespace Client.Base.DataSource
{
    public class BusinessRecord : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new[]
            {
                new StringEntry{Value = "true",Name = Language.Get("Lang.Enum.BusinessRecord.Record") },
                new StringEntry{Value = "false",Name = Language.Get("Lang.Enum.BusinessRecord.NoRecord") }
            };
            var newList = list.ToList();

            if (Optional)
            {
                newList.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return newList;
        }
    }
}
