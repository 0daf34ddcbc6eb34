namespace TalviMex.Math.Numeric
{
	/// <summary>Marks written into the terms of a result.</summary>
	public class Help
	{
		/// <summary>Last argument of the sys term TSystem.ToTerms writes. Expression.Calculate multiplies it by the
		/// count of values and builds a system unless the product is 1, so a one-value system gives back that value.</summary>
		public const string csv = "1";
	}
}
