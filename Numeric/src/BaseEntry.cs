/*
 * Defines an abstract numeric value that carries a symbolic units expression beside arithmetic
 * operations supplied by each concrete subclass. Text and term output both route through one
 * abstract formatting overload, with defaults of 15 and the global numeric fraction setting.
 */
using System;
using TalviMex.Manager;
using TalviMex.Math.Symbolic;


namespace TalviMex.Math.Numeric
{
	abstract public class BaseEntry
	{
		#region units
		/// <summary>
		/// Defaults to the symbolic constant One, so a value whose units were never set passes
		/// FireExceptionIfUnits.
		/// </summary>
		MItem units = TalviMex.Math.Symbolic.Constants.One;

		public MItem Units
		{
			get{return units;}
			set{units = value;}
		}
		#endregion units

		#region abstracts methods
		public abstract BaseEntry Add(BaseEntry value);
		public abstract BaseEntry Sub(BaseEntry value);
		public abstract BaseEntry Mul(BaseEntry value);
		public abstract BaseEntry Div(BaseEntry value);
		public abstract BaseEntry Pow(BaseEntry value);
		public abstract BaseEntry Clone();
	

		public abstract double ToDouble();
		#endregion abstracts methods

		#region tostring methods
		public virtual Term[] ToTerms()
		{
			return ToTerms(15, 15, GlobalParams.FractionsTypeNumeric);
		}
		public virtual Term[] ToTerms(int decimalPlaces, int exponentialThreshold, FractionsType fractionType)
		{
			// Terms come from formatting to a string and converting that string, so term output
			// follows the ToString formatting.
			return TalviMex.Manager.Converter.ToTerms(this.ToString(decimalPlaces, exponentialThreshold, fractionType));
		}
		public override string ToString()
		{
			return this.ToString(15, 15, GlobalParams.FractionsTypeNumeric);
		}
		public abstract string ToString(int decimalPlaces, int exponentialThreshold, FractionsType fractionType);
		#endregion

		#region units functions
		public static void FireExceptionIfUnits(params BaseEntry[] args)
		{
			// Scans from last to first and throws on the first argument whose units are not
			// mathematically equal to One; an empty argument list returns without error.
			for (int i=args.Length-1; i>=0; i--)
			{
				if (!args[i].Units.MathEqual(TalviMex.Math.Symbolic.Constants.One))
					throw new EvaluationException(Errors.OperationCanNotBePerformedWithUnits);
			}
		}
		#endregion
	} // class
} // name space
