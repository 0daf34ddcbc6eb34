using System.Collections;

namespace TalviMex.Manager
{
	public partial class DataCompression {
		private sealed partial class TableHelper {
			/// <summary>
			/// Stores <paramref name="value"/> under <paramref name="key"/>.
			/// </summary>
			public static void Set(Hashtable table, int key, int value) { table[key] = value; }
		}
	}
}
