/*
 * Supplies XAML with a status list of values 0 and 1, each with a localized name.
 */
using Common;
using Common.Models;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace Client.Base.DataSource
{
	public class Status : CollectionMarkupExtension<IntEntry>
	{
		public override IList<IntEntry> ProvideValue() {
			var list = new List<IntEntry> {
				new() { Value = 0, Name = Data.Language.Get("Lang.Status.Default.0") },
				new() { Value = 1, Name = Data.Language.Get("Lang.Status.Default.1") }
			};

			// When Optional, an entry with no Value set, named by Lang.None, is put first.
			if ( Optional )
				list.Insert(0, new() { Name = Data.Language.Get("Lang.None") });

			return list;
		}
	}
}
