namespace TalviMex.Manager
{
	/// <summary>
	/// Fixed texts used when expressions and definitions are written out.
	/// </summary>
	public static class SRes
	{
		/// <summary>Marks a definition that is in use.</summary>
		public const string Marker = "*";
	}
}
