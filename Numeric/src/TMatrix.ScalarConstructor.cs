namespace TalviMex.Math.Numeric
{
	public partial class TMatrix
	{
		/// <summary>A 1x1 matrix holding value (the scalar conversions in TMatrix.cs use it).</summary>
		public TMatrix (TNumber value) : this (new TNumber[,] { { value } })
		{
		}
	}
}
