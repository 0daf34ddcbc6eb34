namespace TalviMex.Manager
{
	/// <summary>
	/// Fixed texts used when expressions and definitions are written out.
	/// </summary>
	public static class SRes
	{
		/// <summary>Stands for an empty expression.</summary>
		public const string Null = Symbols.EmptyOperand;
		/// <summary>Opens the variables of a function.</summary>
		public const string BracketBegin = Brackets.LeftVisible;
		/// <summary>Closes the variables of a function.</summary>
		public const string BracketEnd = Brackets.RightVisible;
		/// <summary>The definition operator.</summary>
		public const string Assign = Operators.Definition;
		/// <summary>Marks a definition that is in use.</summary>
		public const string Marker = "*";
	}
}
