/*
 * Holds shared numeric values: one static random generator and a complex constant that is built on
 * first read and then reused.
 */
using System;

namespace TalviMex.Math.Numeric
{

	public class Constants
	{
		#region constants

		public static Random random = new Random();

		#endregion constants

		#region Numeric Constants
		static TComplex _EI = null;
		public static TComplex ComplexExpOne
		{
			get {
				// Only the first read creates the value; every later read returns that same cached
				// instance.
				if (_EI == null)
				{
					// These are cos 1 and sin 1, giving e^i on the unit circle.
					_EI = new TComplex(0.540302305868139	, 0.841470984807896	);
                }
                
                return _EI;
			}
		}
		#endregion Numeric Constants
	} // class
} // name space
