namespace TalviMex.Controls
{
	/// <summary>
	/// Kind of an entry of TipListForm; it picks the entry's description suffix
	/// (StringsToolTip 126 for Unary, 127 for Binary, 128 for Both).
	/// </summary>
	public enum TipCategory : byte
	{
		Both,
		Unary,
		Binary
	}
}
