/*
 * Supplies a bindable list of billing modes. Each entry pairs a fixed code string with text looked
 * up under Lang.Enum.BillingMode plus that code. When Optional is set, an extra blank entry goes
 * first.
 */
using Client.Base.Data;
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;

namespace Client.Base.DataSource
{
    public class BillingMode : CollectionMarkupExtension<StringEntry>
    {
        public override IList<StringEntry> ProvideValue()
        {
            var list = new[]
            {
                new StringEntry
                {
                    // Value is the code that a selection yields; only Name is localized, so a
                    // translation never changes it.
                    Value = "CASH",
                    Name = Language.Get("Lang.Enum.BillingMode.CASH")
                },
                new StringEntry
                {
                    Value = "DAY",
                    Name = Language.Get("Lang.Enum.BillingMode.DAY")
                },
                new StringEntry
                {
                    Value = "WEEKLY",
                    Name = Language.Get("Lang.Enum.BillingMode.WEEKLY")
                },
                new StringEntry
                {
                    Value = "HALF-MONTH",
                    Name = Language.Get("Lang.Enum.BillingMode.HALF-MONTH")
                },
                new StringEntry
                {
                    Value = "MONTHLY",
                    Name = Language.Get("Lang.Enum.BillingMode.MONTHLY")
                }
            };
            // The array is copied to a List because an array's IList.Insert throws
            // NotSupportedException.
            var newList = list.ToList();
            if (Optional)
            {
                // This entry carries only a name, so with Optional set the list reads None, CASH,
                // DAY, WEEKLY, HALF-MONTH, MONTHLY.
                newList.Insert(0, new StringEntry { Name = Language.Get("Lang.None") });
            }
            return newList;
        }
    }
}
