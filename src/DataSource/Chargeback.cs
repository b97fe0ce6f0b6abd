/*
 * Builds a two-item list of int codes, 1 then 0, named from Lang.Enum.AutoPay keys, and puts a
 * Lang.None entry at index 0 when Optional is set.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
namespace Client.Base.DataSource
{
    public class Chargeback : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new[]
            {
                new IntEntry{Value = 1,Name = Language.Get("Lang.Enum.AutoPay.1") },
                new IntEntry{Value = 0,Name = Language.Get("Lang.Enum.AutoPay.0") }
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
