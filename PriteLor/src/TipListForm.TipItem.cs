using TalviMex.Controls;

public sealed partial class TipListForm
{
	private sealed partial class TipItem
	{
		/// <summary>The text the entry inserts.</summary>
		public string GetValue()
		{
			return value;
		}

		/// <summary>The entry's description.</summary>
		public string GetDescription()
		{
			return description;
		}

		public TipCategory GetCategory()
		{
			return category;
		}
	}
}
