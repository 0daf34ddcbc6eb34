namespace TalviMex.Controls
{
	/// <summary>
	/// Kind of an entry of TipListForm; it picks the entry's description suffix
	/// (StringsToolTip 126 for Constant, 127 for Operator, 128 for Function).
	/// </summary>
	public enum TipCategory : byte
	{
		Function,
		Constant,
		Operator
	}
}
