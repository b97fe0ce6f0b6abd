/*
 * Provides the string codes INDIVIDUAL and COMPANY with localized names from Lang.Enum.ClientType
 * keys, and inserts a Lang.None entry ahead of them when Optional is set, so the list has two or
 * three items.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
namespace Client.Base.DataSource
{
    public class ClientType : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new[]
            {
                new StringEntry{Value = "INDIVIDUAL",Name = Language.Get("Lang.Enum.ClientType.INDIVIDUAL") },
                new StringEntry{Value = "COMPANY",Name = Language.Get("Lang.Enum.ClientType.COMPANY") }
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
