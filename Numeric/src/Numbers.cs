namespace TalviMex.Math.Numeric
{
	/// <summary>Texts TMatrix compares element texts with and writes between them.</summary>
	public static class Numbers
	{
		/// <summary>Text of 0 as BaseEntry.ToString gives it.</summary>
		public const string Zero = "0";
		/// <summary>Text of 1 as BaseEntry.ToString gives it.</summary>
		public const string One = "1";
		/// <summary>Between the elements of a row.</summary>
		public const string Space = " ";
		/// <summary>Ends a row.</summary>
		public const string VerticalBar = "|";
	}
}
