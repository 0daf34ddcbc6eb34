using TalviMex.Controls;

public sealed partial class TipListForm
{
	private sealed partial class TipItem
	{
		/// <summary>The text the entry inserts.</summary>
		public string rf()
		{
			return value;
		}

		/// <summary>The entry's description.</summary>
		public string rg()
		{
			return description;
		}

		public TipCategory vp()
		{
			return category;
		}
	}
}
