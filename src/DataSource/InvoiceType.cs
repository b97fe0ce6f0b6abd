/*
 * Provides the int codes 1 to 3 for choosing an invoice type, each named from the
 * Lang.Enum.InvoiceType key that ends in that code; setting Optional prepends a Lang.None entry
 * with no Value, giving four items.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
namespace Client.Base.DataSource
{
    public class InvoiceType : CollectionMarkupExtension<IntEntry>
    {
        public override IList<IntEntry> ProvideValue()
        {
            var list = new[]
            {
                new IntEntry{Value = 1,Name = Language.Get("Lang.Enum.InvoiceType.1") },
                new IntEntry{Value = 2,Name = Language.Get("Lang.Enum.InvoiceType.2") },
                new IntEntry{Value = 3,Name = Language.Get("Lang.Enum.InvoiceType.3") }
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
