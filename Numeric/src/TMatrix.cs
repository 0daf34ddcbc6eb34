/*
 * Holds a matrix of TNumber elements in a two-dimensional array, row index first, and implements
 * the engine's matrix operations on it. The BaseEntry overrides look at the runtime type of the
 * other operand and route it to a typed operator, widening any scalar to TComplex first; every
 * operator builds a new result array. Determinant, minor, cofactor, rank and the inverse by
 * reduction all share one fraction-free elimination routine, fMatrix. That routine leaves its
 * results in the instance fields divisor, determinant and nonzeroRows, so callers read them
 * straight after the call.
 * General inversion goes through an LU factorisation and a triangular inverse on TComplex arrays.
 * Interpolation, polynomial roots and the transform work on plain double arrays, and the spline
 * builders pack their coefficients into one flat array.
 */
namespace TalviMex.Math.Numeric
{
	using System;
	using System.Collections;
	using Manager;

	/// <summary>"Matrix container". </summary>
	public partial class TMatrix:BaseEntry
	{
		/// <summary>Block size for LU decomposition.</summary>
		public const int lunb = 8;
	
		/// <summary>Machine precision (epsilon).</summary>
		public const double MachineEpsilon = 0.0000000000000005;
		
		/// <summary>Matrix data.</summary>
		public TNumber[,] unit;
		
		/// <summary>
		/// Divisor gathered by fMatrix. It is reset to 1, multiplied by each pivot that a
		/// cross-multiplied row step scales a row by, and negated on every row swap. Dividing the
		/// diagonal product by it undoes those scalings.
		/// </summary>
		private TComplex divisor = 1.0;
		/// <summary>
		/// Result slot of fMatrix. It starts at 1 (or at the cofactor sign for Alg) and ends as the
		/// product of the eliminated diagonal divided by divisor. Determinant, Minor and Alg return it
		/// after calling fMatrix.
		/// </summary>
		private TComplex determinant = 1.0;
		/// <summary>
		/// Count of nonzero rows, written by the Rank mode of fMatrix before it returns that count.
		/// </summary>
		private int nonzeroRows = 1;
		
		/// <summary>Constructor.</summary>
		public TMatrix (TNumber[,] unit)
		{
			// Stores the given array itself, not a copy, so later writes through the indexer or
			// through unit also change the caller's array.
			this.unit = unit;
		}
		
		/// <summary>Возвращает i-й элемент матрицы.</summary>
		public TNumber this [int row, int col] {
			get { return unit [row, col]; }
			set { unit [row, col] = value; }
		}
		
		
		// --------------------------------------------------------------------//
		// Implicit conversion operators with double, TDouble, TFraction,
		// TInfinity, TComplex and TNumber.
		// --------------------------------------------------------------------//
		
		/// <summary>Возвращает TMatrix из double.</summary>
		public static implicit operator TMatrix (double value)
		{
			return new TMatrix (value);
		}
	
		/// <summary>Возвращает TMatrix из TDouble.</summary>
		public static implicit operator TMatrix (TDouble value)
		{
			return new TMatrix (value);
		}
		
		/// <summary>Возвращает TMatrix из TFraction.</summary>
		public static implicit operator TMatrix (TFraction value)
		{
			return new TMatrix (value);
		}

		/// <summary>Возвращает TMatrix из TInfinity.</summary>
		public static implicit operator TMatrix (TInfinity value)
		{
			return new TMatrix (value);
		}

		/// <summary>Возвращает TMatrix из TComplex.</summary>
		public static implicit operator TMatrix (TComplex value)
		{
			return new TMatrix (value);
		}

		/// <summary>Возвращает TMatrix из TNumber.</summary>
		public static implicit operator TMatrix (TNumber value)
		{
			// Chooses by the runtime type of the wrapped value. Scalar kinds go through their own
			// conversion to a matrix, a wrapped matrix is returned as that same instance, and any
			// other kind throws EvaluationException.
			if(value.obj is TDouble)
			{
				return (TMatrix)((TDouble)value.obj);
			}
			else if(value.obj is TFraction)
			{
				return (TMatrix)((TFraction)value.obj);
			}
			else if(value.obj is TInfinity)
			{
				return (TMatrix)((TInfinity)value.obj);
			}
			else if(value.obj is TComplex)
			{
				return (TMatrix)((TComplex)value.obj);
			}
			else if(value.obj is TMatrix)
			{
				return (TMatrix)value.obj;
			}
			else
			{
				throw new EvaluationException(Errors.CanNotParseString);
			}
		}

		
		// --------------------------------------------------------------------//
		// Интерфейс BaseEntry.
		// --------------------------------------------------------------------//
		
		/// <summary>Сложение без приведения типов.</summary>
		public override BaseEntry Add (BaseEntry value)
		{
			// A scalar of any numeric kind is widened to TComplex and added to every element, and
			// a matrix operand needs equal dimensions. For an unknown kind the operands are
			// swapped and the other entry adds this matrix, which works because addition commutes.
			if(value is TDouble)
			{
				return (this + (TComplex)((TDouble)value )).obj;
			}
			else if(value is TFraction)
			{
				return (this + (TComplex)((TFraction)value )).obj;
			}
			else if(value is TInfinity)
			{
				return (this + (TComplex)((TInfinity)value )).obj;
			}
			else if(value is TComplex)
			{
				return (this + (TComplex)value).obj;
			}
			else if(value is TMatrix)
			{
				return (this + (TMatrix)value).obj;
			}
			else
			{
				return value.Add (this);
			}
		}

		/// <summary>Вычитание без приведения типов.</summary>
		public override BaseEntry Sub (BaseEntry value)
		{
			// Handles scalars and matrices the same way Add does. A TSystem operand first turns
			// this matrix into a TSystem, and any other kind throws WrongArguments, because
			// subtraction cannot swap its operands.
			if(value is TDouble)
			{
				return (this - (TComplex)((TDouble)value )).obj;
			}
			else if(value is TFraction)
			{
				return (this - (TComplex)((TFraction)value )).obj;
			}
			else if(value is TInfinity)
			{
				return (this - (TComplex)((TInfinity)value )).obj;
			}
			else if(value is TComplex)
			{
				return (this - (TComplex)value).obj;
			}
			else if(value is TMatrix)
			{
				return (this - (TMatrix)value).obj;
			}
			else if(value is TSystem)
			{
				return (new TSystem (this) - (TSystem)value).obj;
			}
			else
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
		}
		
		/// <summary>Умножение без приведения типов.</summary>
		public override BaseEntry Mul (BaseEntry value)
		{
			// A scalar scales every element. A matrix goes through the matrix product, which
			// returns a scalar for two column vectors of equal length. TSystem and unknown kinds
			// are handled as in Sub.
			if(value is TDouble)
			{
				return (this * (TComplex)((TDouble)value )).obj;
			}
			else if(value is TFraction)
			{
				return (this * (TComplex)((TFraction)value )).obj;
			}
			else if(value is TInfinity)
			{
				return (this * (TComplex)((TInfinity)value )).obj;
			}
			else if(value is TComplex)
			{
				return (this * (TComplex)value).obj;
			}
			else if(value is TMatrix)
			{
				return (this * (TMatrix)value).obj;
			}
			else if(value is TSystem)
			{
				return (new TSystem (this) * (TSystem)value).obj;
			}
			else
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
		}
		
		/// <summary>Деление без приведения типов.</summary>
		public override BaseEntry Div (BaseEntry value)
		{
			// A matrix divisor must be square and is inverted, while a scalar divisor divides each
			// element.
			if(value is TDouble)
			{
				return (this / (TComplex)((TDouble)value )).obj;
			}
			else if(value is TFraction)
			{
				return (this / (TComplex)((TFraction)value )).obj;
			}
			else if(value is TInfinity)
			{
				return (this / (TComplex)((TInfinity)value )).obj;
			}
			else if(value is TComplex)
			{
				return (this / (TComplex)value).obj;
			}
			else if(value is TMatrix)
			{
				return (this / (TMatrix)value).obj;
			}
			else if(value is TSystem)
			{
				return (new TSystem (this) / (TSystem)value).obj;
			}
			else
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
		}
		
		/// <summary>Возведение в целую степень без приведения типов.</summary>
		public override BaseEntry Pow (BaseEntry value)
		{
			// Every exponent kind is passed to Power, which itself handles only a wrapped TDouble
			// with an integral value and throws otherwise.
			if(value is TDouble)
			{
				return Power ((TDouble)value).obj;
			}
			else if(value is TFraction)
			{
				return Power ((TFraction)value).obj;
			}
			else if(value is TInfinity)
			{
				return Power ((TInfinity)value).obj;
			}
			else if(value is TComplex)
			{
				return Power ((TComplex)value).obj;
			}
			else if(value is TMatrix)
			{
				return Power ((TMatrix)value).obj;
			}
			else if(value is TSystem)
			{
				return new TSystem (this).Power ((TSystem)value).obj;
			}
			else
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
		}


		// --------------------------------------------------------------------//
		// Overload the operators +, -, *, / (add, subtract, multiply, divide)
		// --------------------------------------------------------------------//

		/// <summary>Оператор сложения двух матриц.</summary>
		public static TNumber operator + (TMatrix c1, TMatrix c2)
		{
			// The result is sized from the larger of each dimension before the size check. It is
			// filled and returned only when both dimensions match; otherwise EvaluationException
			// is thrown.
			TMatrix c = new TMatrix (new TNumber[System.Math.Max (c1.unit.GetLength (0),
														   c2.unit.GetLength (0)), 
											  	  System.Math.Max (c1.unit.GetLength (1),
													 	    c2.unit.GetLength (1))]);
			
			if( (c1.unit.GetLength (0) == c2.unit.GetLength (0)) && 
				(c1.unit.GetLength (1) == c2.unit.GetLength (1)) )
			{
				for(int i = 0; i < c.unit.GetLength (1); ++i)
				{
					for(int j = 0; j < c.unit.GetLength (0); ++j)
					{
						c.unit [j, i] = c1.unit [j, i] + c2.unit [j, i];
					}
				}
			}
			else
			{
				throw new EvaluationException (Errors.DimensionsDifferent);
			}
			
			return c;
		}

		/// <summary>Перегруженный оператор сложения для матрицы со скаляром.</summary>
		public static TNumber operator + (TMatrix c1, TComplex c2)
		{
			// Adds the scalar to every element, not only to the diagonal, so [[1,2],[3,4]] + 1
			// gives [[2,3],[4,5]].
			TMatrix c = new TMatrix (new TNumber[c1.unit.GetLength (0), c1.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = c1.unit [j, i] + (TNumber)c2;
				}
			}
			
			return c;
		}

		/// <summary>Перегруженный оператор сложения для скаляра с матрицей.</summary>
		public static TNumber operator + (TComplex c1, TMatrix c2)
		{
			// The same element-wise addition with the scalar on the left; each element sum keeps
			// that operand order.
			TMatrix c = new TMatrix (new TNumber[c2.unit.GetLength (0), c2.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = (TNumber)c1 + c2.unit [j, i];
				}
			}
			
			return c;
		}

		/// <summary>Оператор вычитания двух матриц.</summary>
		public static TNumber operator - (TMatrix c1, TMatrix c2)
		{
			// Element-wise difference; when the sizes differ it throws the same error that
			// addition throws.
			TMatrix c = new TMatrix (new TNumber[System.Math.Max (c1.unit.GetLength (0),
														   c2.unit.GetLength (0)), 
											  	  System.Math.Max (c1.unit.GetLength (1),
													 	    c2.unit.GetLength (1))]);
			
			if( (c1.unit.GetLength (0) == c2.unit.GetLength (0)) && 
				(c1.unit.GetLength (1) == c2.unit.GetLength (1)) )
			{
				for(int i = 0; i < c.unit.GetLength (1); ++i)
				{
					for(int j = 0; j < c.unit.GetLength (0); ++j)
					{
						c.unit [j, i] = c1.unit [j, i] - c2.unit [j, i];
					}
				}
			}
			else
			{
				throw new EvaluationException (Errors.DimensionsDifferent);
			}
			
			return c;
		}

		/// <summary>Перегруженный оператор вычитания для матрицы со скаляром.</summary>
		public static TNumber operator - (TMatrix c1, TComplex c2)
		{
			// Subtracts the scalar from every element, so [[5,6]] - 1 gives [[4,5]].
			TMatrix c = new TMatrix (new TNumber[c1.unit.GetLength (0), c1.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = c1.unit [j, i] - (TNumber)c2;
				}
			}
			
			return c;
		}

		/// <summary>Перегруженный оператор вычитания для скаляра с матрицей.</summary>
		public static TNumber operator - (TComplex c1, TMatrix c2)
		{
			// Takes each element from the scalar, so 10 - [[1,2]] gives [[9,8]].
			TMatrix c = new TMatrix (new TNumber[c2.unit.GetLength (0), c2.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = (TNumber)c1 - c2.unit [j, i];
				}
			}
			
			return c;
		}

		/// <summary>Оператор умножения двух матриц.</summary>
		public static TNumber operator * (TMatrix c1, TMatrix c2)
		{
			// This first allocation is replaced in the general branch and not used in the vector
			// branch.
			TMatrix c = new TMatrix (new TNumber[System.Math.Max (c1.unit.GetLength (0),
														   c2.unit.GetLength (0)), 
											  	  System.Math.Max (c1.unit.GetLength (1),
													 	    c2.unit.GetLength (1))]);
			
			
			// Two column vectors of the same length are treated as a dot product and return a
			// scalar TNumber, not a 1x1 matrix. For example, [1,2,3] and [4,5,6] give 4+10+18 =
			// 32. A pair of 1x1 matrices also takes this branch.
			if( c2.unit.GetLength (1) == 1 && c1.unit.GetLength (1) == 1 &&
				c2.unit.GetLength (0) == c1.unit.GetLength (0) )
			{
				TComplex d = new TComplex (0, 0);
				
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					// Each product is added to the running sum; neither vector is conjugated, so
					// complex entries are simply multiplied.
					d = (TComplex)((TNumber)d + (c1.unit [j, 0] * c2.unit [j, 0]));
				}
				
				return new TNumber (d);
			}
			else if( c1.unit.GetLength (1) == c2.unit.GetLength (0) )
			{
				c = new TMatrix (new TNumber[c1.unit.GetLength (0), 
											 c2.unit.GetLength (1)]);
				
				for(int i = 0; i < c.unit.GetLength (1); ++i)
				{
					for(int j = 0; j < c.unit.GetLength (0); ++j)
					{
						// Each element starts at complex zero before the products are added to it.
						c.unit [j, i] = new TComplex (0, 0);
						
						for(int z = 0; z < c1.unit.GetLength (1); ++z)
						{
							c.unit [j, i] = c.unit [j, i] + (c1.unit [j, z] * 
															c2.unit [z, i]);
						}
					}
				}
			}
			else
			{
				throw new EvaluationException (Errors.NumberOfRowsOrColumnsDoNotMatch);
			}
			
			return c;
		}
		
		/// <summary>Перегруженный оператор умножения матрицы на скаляр.</summary>
		public static TNumber operator * (TMatrix c1, TComplex c2)
		{
			// Multiplies every element by the scalar, keeping the matrix's shape.
			TMatrix c = new TMatrix (new TNumber[c1.unit.GetLength (0), c1.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = c1.unit [j, i] * (TNumber)c2;
				}
			}

			return c;
		}

		/// <summary>Перегруженный оператор умножения скаляра на матрицу.</summary>
		public static TNumber operator * (TComplex c1, TMatrix c2)
		{
			TMatrix c = new TMatrix (new TNumber[c2.unit.GetLength (0), c2.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = (TNumber)c1 * c2.unit [j, i];
				}
			}

			return c;
		}

		/// <summary>Оператор деления одной матрицы на другую.</summary>
		public static TNumber operator / (TMatrix c1, TMatrix c2)
		{
			// Right division: c1 times the inverse of c2. So c2 must be square, GetInverse throws
			// for a singular divisor, and the product then needs c1's column count to equal c2's
			// size.
			if(c2.unit.GetLength (0) != c2.unit.GetLength (1))
			{
				throw new EvaluationException (Errors.DivisorMatrixMustBeSquare);
			}
			return c1 * c2.GetInverse ();
		}
		
		/// <summary>Перегруженный оператор деления матрицы на скаляр.</summary>
		public static TNumber operator / (TMatrix c1, TComplex c2)
		{
			TMatrix c = new TMatrix (new TNumber[c1.unit.GetLength (0), c1.unit.GetLength (1)]);
			
			for(int i = 0; i < c.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c.unit.GetLength (0); ++j)
				{
					c.unit [j, i] = c1.unit [j, i] / (TNumber)c2;
				}
			}

			return c;
		}

		/// <summary>Перегруженный оператор деления скаляра на матрицу.</summary>
		public static TNumber operator / (TComplex c1, TMatrix c2)
		{
			// A scalar over a matrix is the scalar times the inverse, so 2 / [[2]] gives [[1]].
			if(c2.unit.GetLength (0) != c2.unit.GetLength (1))
			{
				throw new EvaluationException (Errors.DivisorMatrixMustBeSquare);
			}
			return c1 * c2.GetInverse ();
		}

		/// <summary>Перегруженный оператор логического равенства матриц.</summary>
		public static bool operator == (TMatrix c1, TMatrix c2)
		{
			// Two null references compare equal; one null reference and one matrix do not.
			if(((object)c1 == null) || ((object)c2 == null))
			{
				return ((object)c1 == null && (object)c2 == null);
			}
			
			// Matrices of different shapes are unequal before any element is compared.
			if((c1.unit.GetLength (0) != c2.unit.GetLength (0)) || 
			   (c1.unit.GetLength (1) != c2.unit.GetLength (1)))
			{
				return false;
			}
			
			for(int i = 0; i < c1.unit.GetLength (1); ++i)
			{
				for(int j = 0; j < c1.unit.GetLength (0); ++j)
				{
					// Elements are compared with TNumber's != operator, and the first difference
					// ends the scan.
					if(c1.unit [j, i]  != c2.unit [j, i] )
					{
						return false;
					}
				}	
			}
			
			return true;
		}

		/// <summary>Перегруженный оператор логического не равенства матриц.</summary>
		public static bool operator != (TMatrix c1, TMatrix c2)
		{
			return !(c1 == c2);
		}

		/// <summary>Оператор логического равенства матрицы с объектом.</summary>
		public override bool Equals (object obj)
		{
			// Equals and GetHashCode defer to BaseEntry, so they do not use the element-wise
			// comparison that == performs.
			return base.Equals (obj);
		}

		/// <summary>Оператор получения хэш-кода матрицы.</summary>
		public override int GetHashCode ()
		{
			return base.GetHashCode ();
		}


		// --------------------------------------------------------------------//
		// Вспомогательные функции.
		// --------------------------------------------------------------------//
		
		/// <summary>Возведение в целую степень.</summary>
		public TNumber Power (TNumber value)
		{
			// Only a wrapped TDouble exponent is accepted, and it must be integral; 2.5 throws
			// ArgumentMustBeRealNumber.
			if(value.obj is TDouble)
			{
				double i = value.obj.ToDouble ();
				if(i != System.Math.Round (i))
				{
					throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
				}
				
				// c starts with a copy of this matrix's array. A negative exponent puts the inverse in its
				// place, and zero fills c.unit with the identity pattern.
				TMatrix c = new TMatrix (this.Duplicate ());
	
				if(i < 0)
				{
					c.unit = new TMatrix (unit).GetInverse ().unit;
				}
				else if(i == 0)
				{
					for(int j = 0; j < unit.GetLength (1); ++j)
					{
						for(int k = 0; k < unit.GetLength (0); ++k)
						{
							if(j == k)
								c.unit [k, j] = 1;
							else
								c.unit [k, j] = 0;
						}
					}
				}
				
				// d holds the first factor and is multiplied by c another |i|-1 times. So i = 3
				// gives A·A·A and i = -2 gives inv(A)·inv(A), while i = 0 or 1 skips the loop and
				// returns the identity or A.
				TNumber d = new TMatrix (c.unit);
				
				for(int j = 1; j < System.Math.Abs (i); ++j)
				{
					// Goes through the TNumber product, so the general multiply and its shape
					// rules apply at every step.
					d *= (TNumber)c;
				}
				
				return d;
			}
			else
			{
				throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
			}
		}


		/// <summary>Быстрое дискретное преобразование Фурье.</summary>
		public TMatrix FFT (double[] dIn,int nn, int beginData)
		{
			// In-place radix-2 transform on a scratch array read from index 1, so slot 0 is never
			// used and complex sample k occupies slots 2k+1 and 2k+2.
			int n, mmax, m, j, istep, i;
			double wtemp, wr, wpr, wpi, wi, theta;
			double tempr, tempi;
			
			// isign = -1 gives theta a negative sign, which selects the forward transform.
			int isign = -1;
			double[] data = new double[nn * 2 + 1];
			
			j = 0;
			// Takes nn samples starting at beginData and pads positions past the end of dIn with
			// zeros. For example, dIn of length 5, beginData 2 and nn 4 uses samples 2, 3 and 4
			// plus one zero. Zero goes to even slots and the sample to odd ones, so in the 1-based
			// layout each sample becomes a real part with a zero imaginary part.
			for(i = beginData; i < beginData + nn; ++i)
			{
				if(i < dIn.Length)
				{
					data [j * 2] = 0;
					data [j * 2 + 1] = dIn [i];
				}
				else
				{
					data [j * 2] = 0;
					data [j * 2 + 1] = 0;
				}
				++j;
			}

			// n counts doubles in the complex sequence. The bit reversal and the butterflies reach
			// every element only when nn is a power of two.
			n = nn<<1;

			j = 1;
			
			// Bit-reversal permutation: j walks the bit-reversed partner of i, and each pair is
			// swapped once, only when j > i.
			for(i = 1; i < n; i += 2)
			{
				if(j > i)
				{
					tempr = data [i];
					data [i] = data [j];
					data [j] = tempr;
					
					tempr = data [i + 1];
					data [i + 1] = data [j + 1];
					data [j + 1] = tempr;
				}
				
				m = n>>1;
				
				while(m >= 2 && j > m)
				{
					j -= m;
					m >>= 1;
				}
				
				j += m;
			}
			
			mmax = 2;
			// Combining stages: the butterflies span mmax doubles, and mmax doubles on each pass.
			// The twiddle factor wr + i·wi is advanced by a recurrence in wpr and wpi instead of
			// calling Sin and Cos for every step.
			while(n > mmax)
			{
				istep = 2 * mmax;
				// theta = -2π/mmax. wpr = -2·sin²(θ/2) equals cos θ − 1, which keeps the
				// recurrence accurate for small angles.
				theta = 2 * System.Math.PI / (isign * mmax);
				wtemp = System.Math.Sin (0.5 * theta);
				wpr = -2.0 * wtemp * wtemp;
				wpi = System.Math.Sin (theta);
				wr = 1.0;
				wi = 0.0;
				for(m = 1; m < mmax; m += 2)
				{
					for(i = m; i < n; i += istep)
					{
						j = i + mmax;
						tempr = wr * data [j] - wi * data [j + 1];
						tempi = wr * data [j + 1] + wi * data [j];
						data [j] = data [i] - tempr;
						data [j + 1] = data [i + 1] - tempi;
						data [i] = data [i] + tempr;
						data [i + 1] = data [i + 1] + tempi;
					}
					
					wtemp = wr;
					wr = wtemp * wpr - wi * wpi + wr;
					wi = wi * wpr + wtemp * wpi + wi;
				}
				
				mmax = istep;
			}

            // Only nn/2 values are returned, as an nn/2 x 1 column. Each value is the square root
            // of data[2i+1]² + data[2i+2]² (bin i in the 1-based layout), so nn = 8 gives 4 rows.
            TNumber[,] result = new TNumber[nn / 2, 1];
			
			for(i = 0; i < nn / 2; ++i)
			{
				result [i, 0] = System.Math.Sqrt (data [i * 2 + 1] * data [i * 2 + 1] + data [i * 2 + 2] * data [i * 2 + 2]);
			}
			
			return new TMatrix (result);
		}
		
		/// <summary>Инверсия матрицы по строкам.</summary>
		public TMatrix Reverse()
		{
			// Flips the row order into a new array: row i goes to row rows-1-i, so rows [a,b,c]
			// become [c,b,a]. Columns keep their order.
			int rows = unit.GetLength (0);
			int cols = unit.GetLength (1);
			
			TNumber[,] newUnit = new TNumber[rows, cols];
			
			int i = 0;
			int k;
			int t = rows - 1;
			
			while(i < rows)
			{
				for(k = 0; k < cols; ++k)
				{
					newUnit [t, k] = unit [i, k];
				}
				++i;
				--t;
			}
			
			return new TMatrix (newUnit);
		}

		/// <summary>Сортировка по возрастанию вектора-столбца.</summary>
		public TMatrix Sort()
		{
			// Accepts only a single-column matrix. Sorting works on a copy, so this matrix keeps
			// its order.
			if(unit.GetLength (1) != 1)
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
			
			TNumber[,] newUnit = this.Duplicate ();
			
			Cursor.qsort (ref newUnit, Cursor.DataSource.SORT_DEFAULT, 0);
			
			return new TMatrix (newUnit);
		}

		/// <summary>Сортировка по возрастанию строки матрицы.</summary>
		public TMatrix RSort(int index)
		{
			// index is a zero-based row number checked against the row count, unlike Row, Col and
			// El, which count from 1. The sort runs on a copy.
			if(index < 0 || index >= unit.GetLength (0))
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			TNumber[,] newUnit = this.Duplicate ();
			
            Cursor.qsort(ref newUnit, Cursor.DataSource.SORT_ROW, index);
			
			return new TMatrix (newUnit);
		}

		/// <summary>Сортировка по возрастанию столбца матрицы.</summary>
		public TMatrix CSort(int index)
		{
			// index is a zero-based column number checked against the column count; the sort runs
			// on a copy.
			if(index < 0 || index >= unit.GetLength (1))
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			TNumber[,] newUnit = this.Duplicate ();
			
            Cursor.qsort(ref newUnit, Cursor.DataSource.SORT_COLUMN, index);
			
			return new TMatrix (newUnit);
		}
		
		/// <summary>I-норма матрицы.</summary>
		public TNumber NormI ()
		{
			// Largest row sum of absolute values, so [[1,-2],[3,4]] gives max(3, 7) = 7.
			TNumber Max = 0.0;
			
			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				TNumber Sum = 0.0;
				
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					Sum += unit [i, j].Abs ();
				}
				
				if(Sum > Max)
				{
					Max  = Sum;
				}
			}
			
			return Max;
		}
	
		/// <summary>1-норма матрицы.</summary>
		public TNumber Norm1 ()
		{
			// Largest column sum of absolute values, so the same matrix gives max(4, 6) = 6.
			TNumber Max = 0.0;
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				TNumber Sum = 0.0;
				
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					Sum += unit [j, i].Abs ();
				}
				
				if(Sum > Max)
				{
					Max  = Sum;
				}
			}
			
			return Max;
		}

		/// <summary>Евклидова норма вектора.</summary>
		public TNumber NormE()
		{
			// Square root of the sum of squared absolute values over every element, so it works
			// for any shape; [[1,-2],[3,4]] gives √30.
			TNumber Sum = 0.0;
			
			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					Sum += unit [i, j].Abs ().Power((TNumber)2.0);
				}
			}
			
			return Sum.Power((TNumber)0.5);
		}
		
		/// <summary>Линейная интерполяция от одного аргумента.</summary>
		public double Linterp (double[] x, double[] y, double pnt)
		{
			// Builds a piecewise-linear spline through (x, y) and evaluates it at pnt. n is taken
			// from x's length, so y needs at least that many entries. A pnt outside the nodes
			// extends the end segment.
			double[] c;
			double res;
			
			if(x.Length < 2)
			{
				throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
			}
			
			buildlinearspline (x, y, x.Length, out c);
			res = splineinterpolation (ref c, pnt);
			
			return (res);
		}
		
		/// <summary>Кубическая интерполяция от одного аргумента.</summary>
		public double Cinterp (double[] x, double[] y, double pnt)
		{
			// Builds a cubic spline through (x, y) and evaluates it at pnt. At least two points
			// are required.
			double[] c;
			double res;
			
			if(x.Length < 2)
			{
				throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
			}
			
			if(x.Length >= 3)
			{
				// With three or more points, both ends use type 1, a given first derivative. The
				// left slope comes from the parabola through the first three points at x[0], the
				// right slope from the parabola through the last three at the last node. Points
				// (0,0), (1,1), (2,4) give slope 0 at the left end.
				double boundl = parabolicterminatecoeff (x [0], x [0], y [0], x [1], y [1], x [2], y [2]);
				double boundr = parabolicterminatecoeff (x [x.Length - 1], x [x.Length - 3], y [y.Length - 3], x [x.Length - 2], y [y.Length - 2], x [x.Length - 1], y [y.Length - 1]);
				buildcubicspline (x, y, x.Length, 1, boundl, 1, boundr, out c);
			}
			else
			{
				// With two points, type 0 is passed for both ends, and buildcubicspline turns that
				// into zero second derivatives, which gives the straight line through the two
				// points.
				buildcubicspline (x, y, x.Length, 0, 0, 0, 0, out c);
			}
			
			res = splineinterpolation (ref c, pnt);
			return (res);
		}

		/// <summary>Акима интерполяция от одного аргумента.</summary>
		public double Ainterp (double[] x, double[] y, double pnt)
		{
			double[] c;
			double res;
			
			// The Akima construction needs at least three points; with exactly three, every node
			// derivative comes from the end parabolas.
			if(x.Length < 3)
			{
				throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
			}
			
			buildakimaspline (x, y, x.Length, out c);
			res = splineinterpolation (ref c, pnt);
			
			return (res);
		}

		/// <summary>Сплайн-интерполяция.</summary>
		public double splineinterpolation(ref double[] c, double x)
		{
			// Evaluates a spline packed by the build methods. c[2] holds the node count n and
			// c[3..n+2] the sorted nodes. From c[3+n] on, each interval has four coefficients in
			// powers of (x - node).
			double r = 0;
			int intervalindex = 0;
			int ubound = 0;
			int lbound = 0;
			int mididx = 0;
			int offs = 0;
			
			int n = (int) System.Math.Round (c [2]);
			
			
			// Binary search in the [ x[0], ..., x[N-2] ] (x[N-1] is not included)
			lbound = 3;
			// ubound starts at the index of the last node, so the search can only return intervals
			// 0..n-2, and points past either end use the first or last polynomial. With nodes 0,
			// 1, 2 in c[3..5] and x = 1.5, lbound moves from 3 to 4, which selects the second
			// interval.
			ubound = 3 + n - 2 + 1;
			while(lbound != ubound - 1)
			{
				mididx = (lbound + ubound) / 2;
				if(c [mididx] >= x)
				{
					ubound = mididx;
				}
				else
				{
					lbound = mididx;
				}
			}
			
			intervalindex = lbound;
			
			// Evaluation
			x = x - c [intervalindex];
			
			// Interval k = intervalindex - 3 has its coefficients at 3 + n + 4k; for n = 3 and k =
			// 1 that is c[10..13].
			offs = 3 + n + 4 * (intervalindex - 3);
			
			// Horner evaluation of c0 + c1·t + c2·t² + c3·t³, where t is the offset from the
			// interval's left node.
			r = c [offs] + x * (c [offs + 1] + x * (c [offs + 2] + x * c [offs + 3]));
			
			return r;
		}
		
		/// <summary>Построение кусочно-линейного сплайна.</summary>
		public void buildlinearspline (double[] x, double[] y, int n, out double[] c)
		{
			int i = 0;
			int offs = 0;
			int intervalscount = 0;
			
			// Copy data
			x = (double[]) x.Clone ();
			// x and y are both cloned, so the sort that follows does not reorder the caller's
			// arrays.
			y = (double[]) y.Clone ();
			
			// Sort
			this.heapsortpoints (ref x, ref y, n);
			
			// Altocate place for the spline
			intervalscount = 3 + n + (n - 1) * 4;
			// intervalscount holds the total array length 3 + n + 4(n-1): three header values, n
			// nodes and four coefficients per interval. For n = 3 that is 14.
			c = new double[intervalscount - 1 + 1];
			
			// Fill
			c [0] = intervalscount;
			// c[1] stores 3, the offset where the nodes begin. splineinterpolation uses that
			// offset as a constant rather than reading it from here.
			c [1] = 3;
			c [2] = n;
			for(i = 0; i <= n - 1; i++)
			{
				c [3 + i] = x [i];
			}
			
			for(i = 0; i <= n - 2; i++)
			{
				offs = (3 + n) + i * 4;
				c [offs + 0] = y [i];
				// Each segment is y[i] + slope·(x - x[i]), with the quadratic and cubic
				// coefficients left at zero. Duplicate x values give an infinite or NaN slope
				// rather than an exception.
				c [offs + 1] = (y [i + 1] - y [i]) / (x [i + 1] - x [i]);
				c [offs + 2] = 0;
				c [offs + 3] = 0;
			}
		}
		
		/// <summary>Построение кубического сплайна.</summary>
		public void buildcubicspline (double[] x, double[] y, int n, int boundltype, double boundl, int boundrtype, double boundr, out double[] c)
		{
			// Sets up one equation per node for the first derivatives as a tridiagonal system: a
			// below the diagonal, b on it, dt above it and r on the right side. The system is
			// solved by solvetridiagonal, and buildhermitespline turns the derivatives into
			// coefficients. Boundary type 0 is a parabolic end, type 1 a given first derivative
			// and type 2 a given second derivative.
			double[] a = new double[0];
			double[] b = new double[0];
			double[] dt = new double[0];
			double[] r = new double[0];
			double[] k = new double[0];
			int i = 0;
			
			// Copy data
			x = (double[]) x.Clone ();
			y = (double[]) y.Clone ();
			
			
			a = new double[n - 1 + 1];
			b = new double[n - 1 + 1];
			dt = new double[n - 1 + 1];
			r = new double[n - 1 + 1];
			// Two points with type 0 at both ends become zero second derivatives. For two points
			// this yields d0 = d1 = the chord slope, so the result is the straight line.
			if(n == 2 & boundltype == 0 & boundrtype == 0)
			{
				boundltype = 2;
				boundl = 0.0;
				boundrtype = 2;
				boundr = 0.0;
			}
			// Sort
			this.heapsortpoints (ref x, ref y, n);
			
			// Filling A, B, C, D
			if(boundltype == 0)
			{
				// Type 0: d0 + d1 = 2·(y1 - y0)/(x1 - x0), which holds when the first segment is a
				// parabola.
				a [0] = 0;
				b [0] = 1;
				dt [0] = 1;
				r [0] = 2 * (y [1] - y [0]) / (x [1] - x [0]);
			}
			if(boundltype == 1)
			{
				// Type 1: the row reduces to d0 = boundl.
				a [0] = 0;
				b [0] = 1;
				dt [0] = 0;
				r [0] = boundl;
			}
			if(boundltype == 2)
			{
				// Type 2: 2·d0 + d1 = 3·slope - h·boundl/2, which prescribes the second derivative
				// boundl at the left end.
				a [0] = 0;
				b [0] = 2;
				dt [0] = 1;
				r [0] = 3 * (y [1] - y [0]) / (x [1] - x [0]) - 0.5 * boundl * (x [1] - x [0]);
			}
			// Interior rows make the second derivative continuous at node i. The coefficients are
			// interval widths, and r mixes the two neighbouring slopes, each weighted by the width
			// on the opposite side.
			for(i = 1; i <= n - 2; i++)
			{
				a [i] = x [i + 1] - x [i];
				b [i] = 2 * (x [i + 1] - x [i - 1]);
				dt [i] = x [i] - x [i - 1];
				r [i] = 3 * (y [i] - y [i - 1]) / (x [i] - x [i - 1]) * (x [i + 1] - x [i]) + 3 * (y [i + 1] - y [i]) / (x [i + 1] - x [i]) * (x [i] - x [i - 1]);
			}
			// The right-end rows mirror the left ones: type 0 gives d[n-2] + d[n-1] = 2·slope,
			// type 1 fixes d[n-1] = boundr, and type 2 uses the last width and boundr.
			if(boundrtype == 0)
			{
				a [n - 1] = 1;
				b [n - 1] = 1;
				dt [n - 1] = 0;
				r [n - 1] = 2 * (y [n - 1] - y [n - 2]) / (x [n - 1] - x [n - 2]);
			}
			if(boundrtype == 1)
			{
				a [n - 1] = 0;
				b [n - 1] = 1;
				dt [n - 1] = 0;
				r [n - 1] = boundr;
			}
			if(boundrtype == 2)
			{
				a [n - 1] = 1;
				b [n - 1] = 2;
				dt [n - 1] = 0;
				r [n - 1] = 3 * (y [n - 1] - y [n - 2]) / (x [n - 1] - x [n - 2]) + 0.5 * boundr * (x [n - 1] - x [n - 2]);
			}
			
			// k receives the node derivatives in sorted node order; the Hermite builder sorts x, y
			// and k together again, which leaves them as they are once sorted.
			this.solvetridiagonal (a, b, dt, r, n, ref k);
			buildhermitespline (x, y, k, n, out c);
		}
		
		/// <summary>Построение ермитового сплайна.</summary>
		public void buildhermitespline (double[] x, double[] y, double[] d, int n, out double[] c)
		{
			// Builds one cubic per interval that matches y and the derivative d at both ends of
			// that interval. d is sorted together with x and y by the three-array overload, so
			// each derivative stays with its node.
			int i = 0;
			int offs = 0;
			int intervalscount = 0;
			double h = 0;
			double h2 = 0;
			double h3 = 0;
			
			// Copy
			x = (double[]) x.Clone ();
			y = (double[]) y.Clone ();
			d = (double[]) d.Clone ();
			
			// Sort
			this.heapsortpoints (ref x, ref y, ref d, n);
			
			// Fill
			intervalscount = 3 + n + (n - 1) * 4;
			c = new double[intervalscount - 1 + 1];
			c [0] = intervalscount;
			c [1] = 3;
			c [2] = n;
			for(i = 0; i <= n - 1; i++)
			{
				c [3 + i] = x [i];
			}
			
			for(i = 0; i <= n - 2; i++)
			{
				offs = (3 + n) + i * 4;
				
				h = x [i + 1] - x [i];
				h2 = h * h;
				h3 = h * h2;
				
				c [offs + 0] = y [i];
				c [offs + 1] = d [i];
				// Cubic Hermite coefficients in powers of (x - x[i]). With h = 1, y going from 0
				// to 1 and d = 1 at both ends, c2 and c3 are both 0, which leaves the line y = x -
				// x[i].
				c [offs + 2] = (3 * (y [i + 1] - y [i]) - 2 * d [i] * h - d [i + 1] * h) / h2;
				c [offs + 3] = (2 * (y [i] - y [i + 1]) + d [i] * h + d [i + 1] * h) / h3;
			}
		}
		
		/// <summary>Построение сплайна Акима.</summary>
		public void buildakimaspline(double[] x, double[] y, int n, out double[] c)
		{
			// Akima spline: each inner node derivative is an average of the two neighbouring chord
			// slopes. Each slope is weighted by how much the slopes change on the far side of the
			// other one.
			int i = 0;
			double[] m = new double[0];
			double[] d = new double[0];
			double[] k = new double[0];

			
			// Copy data
			x = (double[]) x.Clone ();
			y = (double[]) y.Clone ();
			
			// Prepare
			this.heapsortpoints (ref x, ref y, n);
			m = new double[n - 2 + 1];
			d = new double[n - 2 + 1];
			for(i = 0; i <= n - 2; i++)
			{
				// d[i] is the chord slope of interval i.
				d [i] = (y [i + 1] - y [i]) / (x [i + 1] - x [i]);
			}
			
			for(i = 1; i <= n - 2; i++)
			{
				// m[i] = |d[i] - d[i-1]|; m[0] stays zero, and the weighting below never reads it.
				m [i] = System.Math.Abs ((d [i] - d [i - 1]));
			}
			
			k = new double[n - 1 + 1];
			
			for(i = 2; i <= n - 3; i++)
			{
				// When both weights are zero, as with collinear neighbours, the derivative falls
				// back to the width-weighted average of the two slopes.
				if(System.Math.Abs (m [i - 1]) + System.Math.Abs (m [i + 1]) != 0)
				{
					k [i] = (m [i + 1] * d [i - 1] + m [i - 1] * d [i]) / (m [i + 1] + m [i - 1]);
				}
				else
				{
					k [i] = ((x [i + 1] - x [i]) * d [i - 1] + (x [i] - x [i - 1]) * d [i]) / (x [i + 1] - x [i - 1]);
				}
			}

			// The two nodes at each end lack the neighbours that the weighting needs, so they take
			// the slope of the parabola through the nearest three points. For n = 3, k[1] and
			// k[n-2] are the same slot, and both assignments give it the same value.
			k [0] = parabolicterminatecoeff (x [0], x [0], y [0], x [1], y [1], x [2], y [2]);
			k [1] = parabolicterminatecoeff (x [1], x [0], y [0], x [1], y [1], x [2], y [2]);
			k [n - 2] = parabolicterminatecoeff (x [n - 2], x [n - 3], y [n - 3], x [n - 2], y [n - 2], x [n - 1], y [n - 1]);
			k [n - 1] = parabolicterminatecoeff (x [n - 1], x [n - 3], y [n - 3], x [n - 2], y [n - 2], x [n - 1], y [n - 1]);

			buildhermitespline (x, y, k, n, out c);
		}
		
		/// <summary>Вычисление параметров параболы, проходящей через точки.</summary>
		private static double parabolicterminatecoeff(double x, double x0, double y0, double x1, double y1, double x2, double y2)
		{
			// Returns the slope at x of the parabola through (x0,y0), (x1,y1) and (x2,y2), written
			// as y = a·t² + b·t + y0 after shifting x0 to the origin. Points (0,0), (1,1), (2,4)
			// give a = 1, b = 0 and slope 4 at x = 2.
			double result = 0;
			double a = 0;
			double b = 0;
			
			x = x - x0;
			x1 = x1 - x0;
			x2 = x2 - x0;
			a = (y2 - y0 - x2 / x1 * (y1 - y0)) / (x2 * x2 - x1 * x2);
			b = (y1 - y0 - a * x1 * x1) / x1;
			result = 2 * a * x + b;

			return result;
		}
		
		/// <summary>Сортировка точек по возрастанию абсцисс.</summary>
		private void heapsortpoints (ref double[] a, ref double[] d, int n)
		{
			// Sorts a in ascending order and applies every swap to d as well, so the pairs stay
			// aligned. Strictly ascending input is left as it is, strictly descending input is
			// reversed in place, and anything else, including repeated values, goes through a heap
			// sort.
			int i = 0;
			int j = 0;
			int k = 0;
			int t = 0;
			double tmp = 0;
			bool isascending = false;
			bool isdescending = false;
			
			// 1. Test for already sorted set
			isascending = true;
			isdescending = true;
			for(i = 1; i <= n - 1; i++)
			{
				// The comparisons are strict, so any equal neighbours clear both flags.
				isascending = isascending & (a [i] > a [i - 1]);
				isdescending = isdescending & (a [i] < a [i - 1]);
			}
			if(isascending)
			{
				return;
			}
			
			// 2. Quick reverse, if array is in reversed order
			if(isdescending)
			{
				// The reversal swaps from both ends and stops as soon as the indices meet.
				i = 0;
				for(i = 0; i <= n - 1; i++)
				{
					j = n - 1 - i;
					if(j <= i)
					{
						return;
					}
					tmp = a [i];
					a [i] = a [j];
					a [j] = tmp;
					
					tmp = d[i];
					d[i] = d[j];
					d[j] = tmp;
				}
				return;
			}
			
			// 3. It seems we should perform sort.
			// Heap sort is selected as algorithm.
			if(n == 1)
			{
				return;
			}
			// Heap build with 1-based heap positions: position t maps to slot t-1 and its parent k
			// = t/2 to slot k-1. Each new element sifts up while it is larger than its parent.
			i = 2;
			do {
				t = i;
				while (t != 1)
				{
					k = (int) (t / 2);
					if(a [k - 1] >= a [t - 1])
					{
						t = 1;
					}
					else
					{
						
						tmp = a [k - 1];
						a [k - 1] = a [t - 1];
						a [t - 1] = tmp;
						
						tmp = d[k - 1];
						d[k - 1] = d[t - 1];
						d[t - 1] = tmp;
						
						t = k;
					}
				}
				i++;
			} while (i <= n);
			// Extraction: the maximum at slot 0 is swapped to position i, the end of the unsorted
			// part. The new root then sifts down among children 2t and 2t+1 within the first i
			// elements.
			i = n - 1;
			do {
				tmp = a [i];
				a [i] = a [0];
				a [0] = tmp;
				
				tmp = d[i];
				d[i] = d[0];
				d[0] = tmp;
				
				t = 1;
				while (t != 0)
				{
					k = 2 * t;
					if(k > i)
					{
						t = 0;
					}
					else
					{
						// k < i checks that the right child lies inside the heap before the larger
						// child is picked.
						if(k < i)
						{
							if(a [k] > a [k - 1])
							{
								k++;
							}
						}
						if(a [t - 1] >= a [k - 1])
						{
							t = 0;
						}
						else
						{
							
							tmp = a [k - 1];
							a [k - 1] = a [t - 1];
							a [t - 1] = tmp;
							
							tmp = d[k - 1];
							d[k - 1] = d[t - 1];
							d[t - 1] = tmp;
							
							t = k;
						}
					}
				}
				i--;
			} while (i >= 1);
		}

		/// <summary>Сортировка точек по возрастанию абсцисс.</summary>
		private void heapsortpoints (ref double[] a, ref double[] c, ref double[] d, int m)
		{
			// The same sort as the two-array overload, with both c and d following a's swaps. The
			// Hermite builder uses it to keep each derivative with its node.
			int i = 0;
			int j = 0;
			int k = 0;
			int t = 0;
			double tmp = 0;
			bool isascending = false;
			bool isdescending = false;
			
			// 1. Test for already sorted set
			isascending = true;
			isdescending = true;
			for(i = 1; i <= m - 1; i++)
			{
				isascending = isascending & (a [i] > a [i - 1]);
				isdescending = isdescending & (a [i] < a [i - 1]);
			}
			if(isascending)
			{
				return;
			}
			
			// 2. Quick reverse, if array is in reversed order
			if(isdescending)
			{
				i = 0;
				for(i = 0; i <= m - 1; i++)
				{
					j = m - 1 - i;
					if(j <= i)
					{
						return;
					}
					tmp = a [i];
					a [i] = a [j];
					a [j] = tmp;
					
					tmp = c[i];
					c[i] = c[j];
					c[j] = tmp;
					
					tmp = d[i];
					d[i] = d[j];
					d[j] = tmp;
				}
				return;
			}
			
			// 3. It seems we should perform sort.
			// Heap sort is selected as algorithm.
			if(m == 1)
			{
				return;
			}
			i = 2;
			do {
				t = i;
				while (t != 1)
				{
					k = (int) (t / 2);
					if(a [k - 1] >= a [t - 1])
					{
						t = 1;
					}
					else
					{
						tmp = a [k - 1];
						a [k - 1] = a [t - 1];
						a [t - 1] = tmp;
						
						tmp = c[k - 1];
						c[k - 1] = c[t - 1];
						c[t - 1] = tmp;
						
						tmp = d[k - 1];
						d[k - 1] = d[t - 1];
						d[t - 1] = tmp;
						
						t = k;
					}
				}
				i++;
			} while (i <= m);
			i = m - 1;
			do {
				tmp = a [i];
				a [i] = a [0];
				a [0] = tmp;
				
				tmp = c[i];
				c[i] = c[0];
				c[0] = tmp;
				
				tmp = d[i];
				d[i] = d[0];
				d[0] = tmp;
				
				t = 1;
				while (t != 0)
				{
					k = 2 * t;
					if(k > i)
					{
						t = 0;
					}
					else
					{
						if(k < i)
						{
							if(a [k] > a [k - 1])
							{
								k++;
							}
						}
						if(a [t - 1] >= a [k - 1])
						{
							t = 0;
						}
						else
						{
							tmp = a [k - 1];
							a [k - 1] = a [t - 1];
							a [t - 1] = tmp;
							
							tmp = c[k - 1];
							c[k - 1] = c[t - 1];
							c[t - 1] = tmp;
							
							tmp = d[k - 1];
							d[k - 1] = d[t - 1];
							d[t - 1] = tmp;
							
							t = k;
						}
					}
				}
				i--;
			} while (i >= 1);
		}

		/// <summary>Прогонка.</summary>
		private void solvetridiagonal (double[] a, double[] b, double[] c, double[] d, int n, ref double[] x)
		{
			// Thomas algorithm for a tridiagonal system with sub-diagonal a, diagonal b,
			// super-diagonal c and right side d; the solution is written to a new x array. No
			// pivoting is done, so a zero in b along the way divides by zero.
			int i = 0;
			double w = 0;
			
			// The inputs are cloned because the elimination overwrites b and d, and the caller's
			// arrays must stay as they were.
			a = (double[]) a.Clone ();
			b = (double[]) b.Clone ();
			c = (double[]) c.Clone ();
			d = (double[]) d.Clone ();
			
			x = new double[n - 1 + 1];
			
			// Sweep
			a [0] = 0;
			// a[0] and c[n-1] fall outside the matrix, so they are cleared before use.
			c [n - 1] = 0;
			
			// The forward sweep removes the sub-diagonal with w = a[i]/b[i-1]. For rows [2,1 | 3]
			// and [1,2 | 3], w = 0.5, b1 = 1.5 and d1 = 1.5. The back sweep then gives x1 = 1 and
			// x0 = (3 - 1)/2 = 1.
			for(i = 1; i <= n - 1; i++)
			{
				w = a [i] / b [i - 1];
				b [i] = b [i] - w * c [i - 1];
				d [i] = d [i] - w * d [i - 1];
			}
			
			x [n - 1] = d [n - 1] / b [n - 1];
			
			// Back substitution from the last row up, using each solved value in the row above.
			for(i = n - 2; i >= 0; --i)
			{
				x [i] = (d [i] - c [i] * x [i + 1]) / b [i];
			}
		}

		/// <summary>Копия массива элементов матрицы.</summary>
		private TNumber[,] Duplicate ()
		{
			// Shallow copy: a new array that holds the same element references, so the sorts can
			// reorder it without touching unit.
			TNumber[,] newUnit = new TNumber[unit.GetLength (0), unit.GetLength (1)];
			
			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					newUnit [i, j] = unit [i, j];
				}
			}
			
			return newUnit;
		}
		
		/// <summary>
		/// Elimination routine whose mode is chosen by fName. Det, Minor and Alg compute a
		/// determinant into the field determinant. VMinor returns the matrix with 1-based row m and column n removed.
		/// solvels reduces [A | I] and returns the inverse, and Rank returns a 1x1 matrix holding
		/// the count of nonzero rows. Rows are combined by fraction-free cross-multiplication, with
		/// divisor collecting the factors so that determinant = diagonal product / divisor. An element counts as zero
		/// when its text equals Numbers.Zero.
		/// </summary>
		private TMatrix fMatrix(string fName, int m, int n)
		{
			// The accumulators are reset on every call, so values from an earlier call never carry
			// over.
			divisor = 1;
			determinant = 1;
			nonzeroRows = 1;
			
			if(fName == Functions.Det || 
			   fName == Functions.Alg || 
			   fName == Functions.Vminor || 
			   fName == Functions.Minor ||
			   fName == Functions.Solvels)
			{
				// Every mode except Rank needs a square matrix.
				if(unit.GetLength (0) != unit.GetLength (1))
				{
					throw new EvaluationException (Errors.MatrixMustBeSquare);
				}
			}

			int rows = unit.GetLength (0);
			int cols = unit.GetLength (1);
			if(fName == Functions.Solvels)
			{
				// solvels doubles the width to hold the identity beside the matrix.
				cols = unit.GetLength (1) * 2;
			}
			if(fName == Functions.Minor || fName == Functions.Vminor || fName == Functions.Alg)
			{
				// The minor modes work on the (n-1) x (n-1) matrix left after deleting one row and
				// one column.
				cols--;
				rows--;
			}
			
			TNumber[,] A = new TNumber[rows, cols];
			TNumber[,] Temp = new TNumber[rows, cols];
			TNumber[,] ret = new TNumber[1, 1];
			
			int _p, _q, i, j, k, g, i_, j_, k_, i__, _i, j__;
			
			if(fName == Functions.Minor || fName == Functions.Vminor || fName == Functions.Alg)
			{
				if(fName == Functions.Alg)
				{
					// Alg starts determinant at (-1)^(m+n), which folds the cofactor sign into the
					// determinant; row 1, column 2 gives -1.
					determinant = new TComplex (System.Math.Pow (-1, m + n), 0);
				}
				_p = 0;
				_q = 0;
				// The loops run over the original size (cols + 1 and rows + 1), skipping column
				// n-1 and row m-1. _p and _q are the write positions in the reduced matrix.
				for(i = 0; i < cols + 1; ++i)
				{
					_p = 0;
					if(i != n - 1)
					{
						for(j = 0; j < rows + 1; ++j)
						{
							if(j != m - 1)
							{
								A [_p, _q] = Temp [_p, _q] = unit [j, i];
								++_p;
							}
						}
						++_q;
					}
				}
				if(fName == Functions.Vminor)
				{
					return new TMatrix (A);
				}
				else
				{
					// Minor and Alg then carry on as a plain determinant of the reduced matrix.
					fName = Functions.Det;
				}
			}
			else if(fName == Functions.Rank)
			{
				for(i_ = 0; i_ < cols; ++i_)
				{
					for(j_ = 0; j_ < rows; ++j_)
					{
						A [j_, i_] = Temp [j_, i_] = unit [j_, i_];
					}
				}
			}
			else
			{
				// Det copies the matrix as it is. solvels also fills the right-hand columns with
				// the identity, putting 1 where k_ == rows + row.
				for(k_ = 0; k_ < cols; ++k_)
				{
					for(i__ = 0; i__ < rows; ++i__)
					{
						if(k_ < rows)
						{
							A [i__, k_] = Temp [i__, k_] = unit [i__, k_];
						}
						else
						if(k_ == rows + i__)
						{
							A [i__, k_] = Temp [i__, k_] = 1;
						}
						else
						{
							A [i__, k_] = Temp [i__, k_] = 0;
						}
					}
				}
			}
			
			// Forward elimination below each pivot _i. Temp mirrors A between steps, so the old
			// row values and the multiplier can be read from Temp while the row in A is being
			// overwritten.
			for(_i = 0; _i < rows; ++_i)
			{
				for(j__ = _i + 1; j__ < rows; ++j__)
				{
					if(Temp [j__, _i].obj.ToString () != Numbers.Zero)
					{
						// Zero pivot: rows are scanned from the bottom up for a nonzero entry in
						// this column, and that row is swapped with the pivot row. divisor changes
						// sign, and j__ is decremented so the same target row is handled again
						// with the new pivot.
						if(A [_i, _i].obj.ToString () == Numbers.Zero)
						{
							for(g = 0; g < rows - _i; ++g)
							{
								if(A [rows - 1 - g, _i].obj.ToString () != Numbers.Zero)
								{
									for(k = 0; k < cols; ++k)
									{
										A [_i, k] = Temp [rows - 1 - g, k];
										A [rows - 1 - g, k] = Temp [_i, k];
									}
									j__--;
									
									for(i = 0; i < cols; ++i)
									{
										for(j = 0; j < rows; ++j)
										{
											Temp [j, i] = A [j, i];
										}
									}
									divisor = (TComplex)(divisor * -1);
									break;
								}
							}
						}
						else
						{
							// Worked 2x2 example [[2,1],[4,3]]: row 1 becomes 2·[4,3] - 4·[2,1] =
							// [0,2] and divisor becomes 2. The diagonal product 2·2 = 4 divided by divisor
							// gives the determinant 2.
							A = rcalcMatrix (A, Temp, j__, _i, cols, rows, _i);
						}
					}
				}
			}
			
			// determinant multiplies the diagonal into its start value, which is 1 or the cofactor sign.
			for(i = 0; i < rows; ++i)
			{
				determinant = (TComplex)((TNumber)determinant * A [i, i]);
			}
			
			determinant = (TComplex)((TNumber)determinant / (TNumber)divisor);
			if(fName == Functions.Solvels || fName == Functions.Rank)
			{
				// A zero determinant makes solvels throw MatrixNoninvertible; Rank continues
				// regardless.
				if((determinant.ToString () == Numbers.Zero) && (fName == Functions.Solvels))
				{
					throw new EvaluationException (Errors.MatrixNoninvertible);
				}
				
				// Backward elimination clears the entries above each nonzero diagonal element,
				// this time across whole rows from column 0 so that the right half follows. A is
				// changed in place, so the returned reference is not needed.
				for(k = rows - 1; k >= 0; --k)
				{
					for(_p = k - 1; _p >= 0; --_p )
					{
						if((Temp [_p, k].obj.ToString () != Numbers.Zero) && (A [k, k].obj.ToString () != Numbers.Zero))
						{
							rcalcMatrix (A, Temp, _p , k, cols, rows, 0);
						}
					}
				}
				
				for(_q = rows - 1; _q >= 0; --_q)
				{
					// Each row is divided by its own diagonal from column _q onward, skipping rows
					// whose diagonal is already one or zero. The divisor comes from Temp, which
					// keeps the value from before the division while A's copy of it changes.
					if((A [_q, _q].obj.ToString () != Numbers.One) && 
					   (Temp [_q, _q].obj.ToString () != Numbers.One) && 
					   (Temp [_q, _q].obj.ToString () != Numbers.Zero))
					{
						for(j__ = _q; j__ < cols; ++j__)
						{
							A [_q, j__] /= Temp [_q, _q];
						}
					}
				}
				
				if(fName == Functions.Solvels)
				{
					// The right half of the reduced [A | I] is the inverse, and it is copied into
					// a rows x rows result.
					ret = new TNumber[rows, cols / 2];
					for(_p = 0; _p < cols; ++_p)
					{
						for(_q = 0; _q < rows; ++_q)
						{
							if(_p >= cols / 2)
							{
								ret [_q, _p - cols / 2] = A [_q, _p];
							}
						}
					}
				}
				else if(fName == Functions.Rank)
				{
					// Rank counts the rows that have at least one nonzero entry after elimination
					// and returns the count as a 1x1 matrix.
					nonzeroRows = 0;
					for(_p = 0; _p < rows; ++_p)
					{
						for(_q = 0; _q < cols; ++_q)
						{
							if(A [_p, _q].obj.ToString () != Numbers.Zero)
							{
								nonzeroRows++;
								break;
							}
						}
					}
					return new TMatrix ((double)nonzeroRows);
				}
			}
			else
			{
				// Det, Minor and Alg return the eliminated matrix, which their callers ignore in
				// favour of determinant.
				ret = A;
			}
			return new TMatrix (ret);
		}
		
		/// <summary>
		/// Replaces row i, from column j onward, with pivot·row_i - row_i[_i]·pivot_row, using the
		/// old values held in Temp; this zeroes entry (i, _i) without any division. Because the row
		/// has been scaled by the pivot, divisor is multiplied by it. Temp is then resynced with all of
		/// A for the next step.
		/// </summary>
		private TNumber[,] rcalcMatrix (TNumber[,] A, TNumber[,] Temp, int i, int _i, int cols, int rows, int j)
		{
			for(int _j = j; _j < cols; ++_j)
			{
				A [i, _j] = A [_i, _i] * Temp [i, _j] - Temp [i, _i] * A [_i, _j];
			}
			
			divisor = (TComplex)((TNumber)divisor * A [_i, _i]);
			
			for(int _p = 0; _p < cols; ++_p)
			{
				for(int _q = 0; _q < rows; ++_q)
				{
					Temp [_q, _p] = A [_q, _p];
				}
			}
			return A;
		}
		
		/// <summary>Обращение матрицы по её LU-разложению.</summary>
		public bool rmatrixluinverse(ref TComplex[,] a, ref int[] pivots, int n)
		{
			// Turns the packed LU factors from rmatrixlu into the inverse in place. It inverts U,
			// solves inv(A)·L = inv(U) column by column from the right using L's unit lower part,
			// and then undoes the pivoting with column swaps in reverse order. It returns false
			// when U has an exactly zero diagonal, and n = 0 returns true with nothing done.
			bool result = false;
			TComplex[] work = new TComplex[0];
			int i = 0;
			int j = 0;
			int jj = 0;
			TComplex v = 0.0;
			int jp = 0;
			
			result = true;
			if( n == 0 )
			{
				return result;
			}
			work = new TComplex[n - 1 + 1];
			
			//
			// Inverse the upper triangular matrix
			//
			if( !rmatrixtrinverse(ref a, n, true, false) )
			{
				result = false;
				return result;
			}
			
			//
			// Solve the equation inv(A)*L = inv(U) for inv(A).
			//
			j = n-1;
			while( j>=0 )
			{
				//
				// Copy current column of L to WORK and replace with zeros.
				//
				jj = j+1;
				// The strict lower part of column j is saved in work and cleared, because column j
				// of the result is built in place.
				while( jj<=n-1 )
				{
					work[jj] = a[jj,j];
					a[jj,j] = 0.0;
					jj = jj+1;
				}
				
				//
				// Compute current column of inv(A).
				//
                if (j < n - 1)
                {
                    // Column j of inv(A) is inv(U)'s column minus the finished columns to its
                    // right, each weighted by L's entries.
                    for (jj = 0; jj <= n - 1; jj++)
                    {
						v = 0.0;
						for(i = j+1; i<=n-1; i++)
						{
							v = (TComplex)((TNumber)v + (TNumber)a[jj,i]*(TNumber)work[i]);
						}
						
						a[jj,j] = (TComplex)(a[jj,j]-v);
					}
				}
				j = j-1;
			}
			
			//
			// Apply column interchanges.
			//
			j = n-2;
			// Pivots are applied from the second-to-last one down, because the last row is never
			// swapped with a later one. A row swap in A becomes a column swap in the inverse.
			while( j>=0 )
			{
				jp = pivots[j];
				if( jp!=j )
				{
					for(i = 0; i <= n-1; i++)
					{
						work[i] = a[i,j];
					}
					for(i = 0; i <= n-1; i++)
					{
						a[i,j] = a[i,jp];
					}
					for(i = 0; i <= n-1; i++)
					{
						a[i,jp] = work[i];
					}
				}
				j = j-1;
			}
			return result;
		}
		
		/// <summary>Обращение квадратной нижней/верхней треугольной матрицы.</summary>
		public bool rmatrixtrinverse(ref TComplex[,] a, int n, bool isupper, bool isunittriangular)
		{
			// Inverts a triangular matrix in place, one column at a time. For an upper matrix,
			// column j uses the columns to its left that are already inverted. If the matrix is
			// not unit-triangular, it returns false on an exactly zero diagonal element. With
			// isunittriangular set, the diagonal is taken as 1 and ajj = -1.
			bool result = false;
			bool nounit = false;
			int i = 0;
			int j = 0;
			int jj = 0;
			TComplex v = 0.0;
			TComplex ajj = 0.0;
			TComplex[] t = new TComplex[0];
			
			result = true;
			t = new TComplex[n - 1 + 1];
			nounit = !isunittriangular;
			if( isupper )
			{
				//
				// Compute inverse of upper triangular matrix.
				//
                for (j = 0; j <= n - 1; j++)
                {
                    if (nounit)
                    {
						if( a[j,j]==0 )
						{
							result = false;
							return result;
						}
						a[j,j] = (TComplex)(1/a[j,j]);
						ajj = (TComplex)((TNumber)0.0 - (TNumber)a[j,j]);
					}
					else
					{
                        ajj = -1;
                    }
					
					//
					// Compute elements 0:j-1 of j-th column.
					//
                    if (j > 0)
                    {
						// The original column is copied to t because its entries are overwritten
						// as they are computed.
						for(i = 0; i <= j-1; i++)
						{
							t[i] = a[i,j];
						}
						
                        for (i = 0; i <= j - 1; i++)
                        {
							if( j-i>1 )
							{
								v = 0.0;
								for(jj = i+1; jj<=j-1; jj++)
								{
									v = (TComplex)((TNumber)v + (TNumber)a[i,jj]*(TNumber)t[jj]);
								}
							}
							else
							{
								v = 0.0;
							}
							if( nounit )
							{
								a[i,j] = (TComplex)((TNumber)v + (TNumber)a[i,i]*(TNumber)t[i]);
							}
							else
							{
								a[i,j] = (TComplex)(v+t[i]);
							}
						}
						
						// The column is scaled by -inv(a[j,j]). For the upper matrix
						// [[2,1],[0,4]]: a[0,0] becomes 0.5 and a[1,1] becomes 0.25, then a[0,1] =
						// -0.25·(0.5·1) = -0.125, which is the inverse's corner.
						jj = 0;
						while( jj<=j-1 )
						{
							a[jj,j] = (TComplex)(ajj*a[jj,j]);
							jj = jj+1;
						}
					}
				}
			}
			else
			{
				//
				// Compute inverse of lower triangular matrix.
				//
				j = n-1;
				// The lower case runs from the last column backward, because column j needs the
				// inverted block below and to its right.
				while( j>=0 )
				{
					if( nounit )
					{
						if( a[j,j]==0 )
						{
							result = false;
							return result;
						}
						a[j,j] = (TComplex)(1/a[j,j]);
						ajj = (TComplex)((TNumber)0.0 - (TNumber)a[j,j]);
					}
					else
					{
                        ajj = -1;
                    }
					
					//
					// Compute elements j+1:n of j-th column.
					//
                    if (j < n - 1)
                    {
                        for(i = j+1; i<=n-1; i++)
                        {
                            t[i] = a[i,j];
                        }

                        for (i = j + 1; i <= n - 1; i++)
                        {
                            if (i - j > 1)
                            {
                                v = 0.0;
                                for (jj = j + 1; jj <= i - 1; jj++)
                                {
                                    v = (TComplex)((TNumber)v + (TNumber)a[i, jj] * (TNumber)t[jj]);
                                }
                            }
                            else
                            {
                                v = 0.0;
                            }
                            if (nounit)
                            {
                                a[i, j] = (TComplex)((TNumber)v + (TNumber)a[i, i] * (TNumber)t[i]);
                            }
                            else
                            {
                                a[i, j] = (TComplex)(v + t[i]);
                            }
                        }

                        jj = j + 1;
						while( jj<=n-1 )
						{
							a[jj,j] = (TComplex)(ajj*a[jj,j]);
							jj = jj+1;
						}
					}
					
					j = j-1;
				}
			}
			return result;
		}
		
		/// <summary>Нахождение обратной матриц.</summary>
		public TMatrix GetInverse ()
		{
			// Requires a square matrix. The elements are converted into a separate TComplex array,
			// so the factorisation never writes into unit.
			if(unit.GetLength (0) != unit.GetLength (1))
			{
				throw new EvaluationException (Errors.MatrixMustBeSquare);
			}
			
			int n = unit.GetLength (0);
			
			TComplex[,] A = new TComplex[n, n];
			int i, j;
			
			for(i = 0; i < n; ++i)
			{
				for(j = 0; j < n; ++j)
				{
					A [i, j] = new TComplex ((TComplex)unit [i, j]);
				}
			}
			
			int[] Index = new int[0];
			
			// Index receives the pivot rows. The LU step does not report singularity; a zero U
			// diagonal makes the inverse step fail, and MatrixNoninvertible is thrown.
			rmatrixlu (ref A, n, n, ref Index);
			
			if(!rmatrixluinverse (ref A, ref Index, n))
			{
				throw new EvaluationException (Errors.MatrixNoninvertible);
			}
			
			TNumber[,] values = new TNumber[n, n];
			
			for(int p = 0; p < n; ++p)
			{
				for(int q = 0; q < n; ++q)
				{
					values [p, q] = A [p, q];
				}
			}
			
			return new TMatrix (values);
		}
		
		/// <summary>LU-разложение матрицы.</summary>
		public void rmatrixlu(ref TComplex[,] a, int m, int n, ref int[] pivots)
		{
			// Row-pivoted LU in place: L lies below the diagonal with an implicit unit diagonal, U
			// lies on and above it, and pivots[j] is the row swapped with row j. Matrices whose
			// smaller side is at most lunb (8) use the unblocked routine directly.
			TComplex[,] bm = new TComplex[0, 0];
			TComplex[] bx = new TComplex[0];
			int[] p = new int[0];
			int minmn = 0;
			int offs = 0;
			int endc = 0;
			int b2 = 0;
			int nb = 0;
			int i = 0;
			int j = 0;
			int k = 0;
			int ip = 0;
			TComplex v = 0.0;
			
			nb = lunb;
			if( n<=1 | System.Math.Min(m, n)<=nb | nb==1 )
			{
				//
				// Small matrix: unblocked LU decomposition.
				//
				this.rmatrixludecomposition1(ref a, m, n, ref pivots);
				return;
			}
			
			//
			// Large matrix: blocked LU decomposition.
			//
			bm = new TComplex[m - 1 + 1, nb - 1 + 1];
			bx = new TComplex[n - 1 + 1];
			pivots = new int[System.Math.Min(m, n) - 1 + 1];
			minmn = System.Math.Min(m, n);
			offs = 0;
			b2 = System.Math.Min(minmn, nb) - 1;
			// Blocked path: each panel of up to nb columns [offs..b2] is factored as a tall strip,
			// and its swaps are applied to the columns on both sides. The block row to its right
			// is solved against the panel's unit lower triangle, and the trailing submatrix is
			// then updated. For a 20 x 20 matrix the panels are 0–7, 8–15 and 16–19.
			while( offs<minmn )
			{
				endc = b2-offs+1;
				
				//
				// Copy current block columns to BM.
				//
				for(i = offs; i <= m-1; i++)
				{
					for(k = 0; k <= endc-1; k++)
					{
						// Panel rows offs..m-1 are copied into bm, so the unblocked routine sees a
						// local matrix that starts at row 0.
						bm[i-offs, k] = a[i, k+offs];
					}
				}
				
				//
				// Decompose BM and copy it back.
				//
				this.rmatrixludecomposition1(ref bm, m-offs, endc, ref p);
				
				for(i = offs; i <= m-1; i++)
				{
					for(k = offs; k <= b2; k++)
					{
						a[i, k] = bm[i-offs, k-offs];
					}
				}
				
				//
				// Apply row permutations to the columns outside the block.
				//
				for(i = 0; i <= endc-1; i++)
				{
					ip = p[i];
					// The local pivot ip is shifted by offs to give a row number in the whole
					// matrix.
					pivots[offs+i] = offs+ip;
					if( p[i]!=i )
					{
						if( offs!=0 )
						{
							for(k = 0; k <= offs-1; k++)
							{
								bx[k] = a[offs+i, k];
							}
							for(k = 0; k <= offs-1; k++)
							{
								a[offs+i, k] = a[offs+ip, k];
							}
							for(k = 0; k <= offs-1; k++)
							{
								a[offs+ip, k] = bx[k];
							}
						}
						if( b2<n-1 )
						{
							for(k = b2+1; k <= n-1; k++)
							{
								bx[k] = a[offs+i, k];
							}
							for(k = b2+1; k <= n-1; k++)
							{
								a[offs+i, k] = a[offs+ip, k];
							}
							for(k = b2+1; k <= n-1; k++)
							{
								a[offs+ip, k] = bx[k];
							}
						}
					}
				}
				
				//
				// Update the block rows to the right of the block.
				//
				if( b2<n-1 )
				{
					// Forward substitution with the panel's unit lower triangle produces the U
					// rows to the right of the panel.
					for(i = offs+1; i <= b2; i++)
					{
						for(j = offs; j <= i-1; j++)
						{
							v = a[i, j];
							for(k = b2+1; k <= n-1; k++)
							{
								a[i, k] = (TComplex)((TNumber)a[i, k] - (TNumber)v*(TNumber)a[j, k]);
							}
						}
					}
				}
				
				//
				// Update trailing submatrix
				//
				if( b2<n-1 )
				{
					// Trailing update: A22 -= L21·U12.
					for(i = b2+1; i <= m-1; i++)
					{
						for(j = offs; j <= b2; j++)
						{
							v = a[i, j];
							for(k = b2+1; k <= n-1; k++)
							{
								a[i, k] = (TComplex)((TNumber)a[i, k] - (TNumber)v*(TNumber)a[j, k]);
							}
						}
					}
				}
				offs = b2+1;
				// The next panel starts after b2 and is cut short at minmn, so the last panel may
				// be narrower than nb.
				b2 = System.Math.Min(minmn, offs+nb)-1;
			}
		}
		
		/// <summary>
		/// Unblocked LU with partial pivoting over the first min(m,n) columns. For each column it
		/// picks the row with the largest Abs, swaps whole rows, scales the entries below by
		/// 1/pivot and subtracts the rank-one update from the trailing block. When the pivot is
		/// exactly zero, the swap and scaling are skipped but the pivot is still recorded.
		/// </summary>
		private void rmatrixludecomposition1(ref TComplex[,] a, int m, int n, ref int[] pivots)
		{
			TComplex[] t = new TComplex[0];
			int i = 0;
			int j = 0;
			int k = 0;
			int jp = 0;
			TComplex s = 0.0;
			TComplex v = 0.0;
			
			// pivots is sized before the empty-size check, so m or n of zero returns an empty
			// pivot array.
			pivots = new int[System.Math.Min(m - 1, n - 1) + 1];
			t = new TComplex[System.Math.Max(m - 1, n - 1) + 1];
			if( m==0 | n==0 )
			{
				return;
			}
			
			//
			// Process
			//
			for(j = 0; j <= System.Math.Min(m - 1, n - 1); j++)
			{
				//
				// Find pivot, test for exact (bitwise) zero
				//
				jp = j;
				for(i = j+1; i<=m-1; i++)
				{
					// The comparison is strict, so on a tie the earlier row stays the pivot.
					if( a[i,j].Abs()>a[jp,j].Abs() )
					{
						jp = i;
					}
				}
				pivots[j] = jp;
				if( a[jp,j]!=0 )
				{
					//
					// Swap, if needed
					//
					if( jp!=j )
					{
						for(i = 0; i <= n-1; i++)
						{
							t[i] = a[j,i];
						}
						for(i = 0; i <= n-1; i++)
						{
							a[j,i] = a[jp,i];
						}
						for(i = 0; i <= n-1; i++)
						{
							a[jp,i] = t[i];
						}
					}
					
					//
					// Factorize
					//
					if( j < m )
					{
						jp = j+1;
						v = (TComplex)(1/a[j,j]);
						for(i = j+1; i<=m-1; i++)
						{
							a[i,j] = (TComplex)(v*a[i,j]);
						}
					}
				}
				
				//
				// Update trailing submatrix
				//
				if( j < System.Math.Min(m, n) - 1 )
				{
					jp = j+1;
					for(i = j+1; i<=m-1; i++)
					{
						s = a[i,j];
						for(k = jp; k<=n-1; k++)
						{
							a[i,k] = (TComplex)((TNumber)a[i,k] - (TNumber)s*(TNumber)a[j,k]);
						}
					}
				}
			}
		}
	
		/// <summary>Нахождение корней полинома.</summary>
		public TMatrix PolyRoots()
		{
			// The coefficients form a single column in ascending powers: row i holds the
			// coefficient of x^i, and the last row is the leading one. The column [-2, 0, 1] is x²
			// - 2 and gives ±√2.
			if(unit.GetLength (1) != 1)
			{
				throw new EvaluationException (Errors.WrongArguments);
			}
			
			int N = unit.GetLength (0);
			
			double[] tempArr = new double[N];
			
			for(int i = 0; i < N; ++i)
			{
				tempArr [i] = unit [i, 0].obj.ToDouble ();
			}
			
			double[] wr;
			double[] wi;
			
			// The polynomial's degree is N - 1; failure to converge throws ArgumentMustBeRealNumber.
			if(!eigenpolyroots (tempArr, N - 1, out wr, out wi))
			{
				throw new EvaluationException (Errors.ArgumentMustBeRealNumber);
			}
			
			TMatrix result = new TMatrix (new TNumber[N - 1, 1]);
			
			int q = 0;
			
			// eigenpolyroots fills wr and wi from index 1. They are copied out from the highest
			// index down, giving N - 1 complex roots.
			for(int p = N - 1; p > 0; --p)
			{
				result.unit [q, 0] = new TComplex (wr [p], wi [p]);
				q++;
			}
			
			return result;
		}
		
		/// <summary>Поиск корней характеристического полинома.</summary>
		public static bool eigenpolyroots(double[] c, int n, out double[] wr, out double[] wi)
		{
			// Builds the 1-based companion matrix of the polynomial and finds its eigenvalues by
			// shifted double-step QR iteration on an upper Hessenberg matrix. Real parts go to
			// wr[1..n] and imaginary parts to wi[1..n]. Returns false if one eigenvalue needs 30
			// iterations without converging.
			bool result = false;
			bool failflag = false;
			double[,] a = new double[0, 0];
			int l = 0;
			int nn = 0;
			int m = 0;
			int its = 0;
			int i = 0;
			int j = 0;
			int k = 0;
			int mmin = 0;
			double anorm = 0;
			double p = 0;
			double q = 0;
			double r = 0;
			double s = 0;
			double t = 0;
			double u = 0;
			double v = 0;
			double w = 0;
			double x = 0;
			double y = 0;
			double z = 0;
			
			a = new double[n + 1, n + 1];
			for(i = 1; i <= n; i++)
			{
				for(j = 1; j <= n; j++)
				{
					a[i, j] = 0;
				}
			}
			// Ones on the subdiagonal and the negated, normalised coefficients in row 1 give a
			// matrix whose characteristic polynomial is c divided by its leading coefficient c[n].
			for(i = 2; i <= n; i++)
			{
				a[i, i - 1] = 1;
			}
			for(j = 1; j <= n; j++)
			{
				a[1, j] = -(c[n - j] / c[n]);
			}
			wr = new double[n + 1];
			wi = new double[n + 1];
			result = true;
			// anorm sums the absolute values of the Hessenberg part; it stands in for a zero scale
			// in the convergence test.
			anorm = System.Math.Abs (a[1, 1]);
			for(i = 2; i <= n; i++)
			{
				for(j = i - 1; j <= n; j++)
				{
					anorm = anorm + System.Math.Abs (a[i, j]);
				}
			}
			nn = n;
			t = 0;
			failflag = true;
			while (nn >= 1)
			{
				if(failflag)
				{
					its = 0;
				}
				failflag = true;
				l = nn;
				// Scans upward from the bottom for a negligible subdiagonal element a[l, l-1], one
				// no larger than 100·MachineEpsilon times its two neighbouring diagonal elements.
				// l is then the top of the active unreduced block.
				while (l >= 2)
				{
					s = System.Math.Abs (a[l - 1, l - 1]) + System.Math.Abs (a[l, l]);
					if(s == 0)
					{
						s = anorm;
					}
					if(System.Math.Abs (s * 100 * MachineEpsilon) >= System.Math.Abs (a[l, l - 1]))
					{
						break;
					}
					l = l - 1;
				}
				
				//     *     Find mu
				//     *
				x = a[nn, nn];
				// A 1x1 block has split off: its diagonal plus the accumulated shift t is a real
				// root, and the active size shrinks by one.
				if(l == nn)
				{
					
					//     *     N=1  Found
					//     *
					wr[nn] = x + t;
					wi[nn] = 0;
					nn = nn - 1;
				}
				else
				{
					y = a[nn - 1, nn - 1];
					w = a[nn, nn - 1] * a[nn - 1, nn];
					// A 2x2 block at the bottom is solved directly, with q = p² + w as its
					// discriminant. q ≥ 0 gives two real roots, with z taking p's sign to avoid
					// cancellation; q < 0 gives the conjugate pair x + p ± i·z.
					if(l == nn - 1)
					{
						
						//     *     N=2 Found
						//     *
						p = 0.5 * (y - x);
						q = p * p + w;
						z = System.Math.Sqrt (System.Math.Abs (q));
						x = x + t;
						if(q >= 0)
						{
							
							// real eigenvalues
							//
							if(p < 0)
							{
								z = p - System.Math.Abs (z);
							}
							else
							{
								z = p + System.Math.Abs (z);
							}
							wr[nn] = x + z;
							wr[nn - 1] = wr[nn];
							if(z != 0)
							{
								wr[nn] = x - w / z;
							}
							wi[nn] = 0;
							wi[nn - 1] = 0;
						}
						else
						{
							
							// complex eigenvalues
							//
							wr[nn] = x + p;
							wr[nn - 1] = wr[nn];
							wi[nn] = z;
							wi[nn - 1] = -z;
						}
						nn = nn - 2;
					}
					else
					{
						// its is reset only after a block splits off, when failflag is still true,
						// so 30 counts the iterations spent on the current eigenvalue.
						if(its == 30)
						{
							
							// Iteration fails
							//
							result = false;
							break;
						}
						// At iterations 10 and 20 an exceptional shift replaces the usual one, and
						// the amount taken off the diagonal is added to t.
						if((its % 10) == 0 & its > 0)
						{
							
							//
							// Do simple shift
							//
							t = t + x;
							j = 1;
							for(j = 1; j <= nn; j++)
							{
								a[j, j] = a[j, j] - x;
							}
							s = System.Math.Abs (a[nn, nn - 1]) + System.Math.Abs (a[nn - 1, nn - 2]);
							x = 0.75 * s;
							y = 0.75 * s;
							w = -(0.4375 * s * s);
						}
						its = its + 1;
						m = nn - 2;
						// Looks for two consecutive small subdiagonal elements so that the
						// double-shift step can start at row m instead of l.
						while (m >= l)
						{
							z = a[m, m];
							r = x - z;
							s = y - z;
							p = (r * s - w) / a[m + 1, m] + a[m, m + 1];
							q = a[m + 1, m + 1] - z - r - s;
							r = a[m + 2, m + 1];
							s = System.Math.Abs (p) + System.Math.Abs (q) + System.Math.Abs (r);
							p = p / s;
							q = q / s;
							r = r / s;
							if(m == l)
							{
								break;
							}
							u = System.Math.Abs (a[m, m - 1]) * (System.Math.Abs (q) + System.Math.Abs (r));
							v = System.Math.Abs (p) * (System.Math.Abs (a[m - 1, m - 1]) + System.Math.Abs (z) + System.Math.Abs (a[m + 1, m + 1]));
							if(System.Math.Abs (v * 100 * MachineEpsilon) >= System.Math.Abs (u))
							{
								break;
							}
							m = m - 1;
						}
						// Clears the entries below the subdiagonal that the previous sweep may
						// have left.
						i = m + 2;
						while (i <= nn)
						{
							a[i, i - 2] = 0;
							if(i != m + 2)
							{
								a[i, i - 3] = 0;
							}
							i = i + 1;
						}
						k = m;
						// Reflections of size 3 (size 2 at the last step) move the bulge from row
						// m down to nn, applied first to rows and then to columns.
						while (k <= nn - 1)
						{
							if(k != m)
							{
								p = a[k, k - 1];
								q = a[k + 1, k - 1];
								r = 0;
								if(k != nn - 1)
								{
									r = a[k + 2, k - 1];
								}
								x = System.Math.Abs (p) + System.Math.Abs (q) + System.Math.Abs (r);
								if(x != 0)
								{
									p = p / x;
									q = q / x;
									r = r / x;
								}
							}
							if(p < 0)
							{
								s = -System.Math.Abs (System.Math.Sqrt (p * p + q * q + r * r));
							}
							else
							{
								s = System.Math.Abs (System.Math.Sqrt (p * p + q * q + r * r));
							}
							if(s != 0)
							{
								if(k == m)
								{
									if(l != m)
									{
										a[k, k - 1] = -a[k, k - 1];
									}
								}
								else
								{
									a[k, k - 1] = -(s * x);
								}
								p = p + s;
								x = p / s;
								y = q / s;
								z = r / s;
								q = q / p;
								r = r / p;
								j = k;
								while (j <= nn)
								{
									p = a[k, j] + q * a[k + 1, j];
									if(k != nn - 1)
									{
										p = p + r * a[k + 2, j];
										a[k + 2, j] = a[k + 2, j] - p * z;
									}
									a[k + 1, j] = a[k + 1, j] - p * y;
									a[k, j] = a[k, j] - p * x;
									j = j + 1;
								}
								if(nn < k + 3)
								{
									mmin = nn;
								}
								else
								{
									mmin = k + 3;
								}
								j = l;
								while (j <= mmin)
								{
									p = x * a[j, k] + y * a[j, k + 1];
									if(k != nn - 1)
									{
										p = p + z * a[j, k + 2];
										a[j, k + 2] = a[j, k + 2] - p * r;
									}
									a[j, k + 1] = a[j, k + 1] - p * q;
									a[j, k] = a[j, k] - p;
									j = j + 1;
								}
							}
							k = k + 1;
						}
						failflag = false;
					}
				}
			}
			return result;
		}

		/// <summary>Транспонирование.</summary>
		public TMatrix Transpose()
		{
			// Swaps the dimensions. Elements that are themselves matrices are transposed too, so a
			// block matrix is transposed all the way through.
			TMatrix tempMat = new TMatrix (new TNumber[unit.GetLength (1), unit.GetLength (0)]);
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					tempMat.unit [i, j] = unit [j, i].obj is TMatrix ? (TNumber)((TMatrix)unit [j, i]).Transpose() : unit [j, i];
				}
			}
			
			return tempMat;
		}

		/// <summary>Мультипликация векторов-столбцов.</summary>
		public TMatrix VMultiplication(TMatrix value)
		{
			// Cross product of two 3x1 columns; any other shape throws. (1,0,0) × (0,1,0) gives
			// (0,0,1).
			if((unit.GetLength (0) == 3) && (unit.GetLength (1) == 1) && 
				(value.unit.GetLength (0) == 3) && (value.unit.GetLength (1) == 1))
			{
				TNumber[,] newUnit = new TNumber[3, 1];

				newUnit [0, 0] = unit [1, 0] * value.unit [2, 0] - unit [2, 0] * value.unit [1, 0];
				newUnit [1, 0] = unit [2, 0] * value.unit [0, 0] - unit [0, 0] * value.unit [2, 0];
				newUnit [2, 0] = unit [0, 0] * value.unit [1, 0] - unit [1, 0] * value.unit [0, 0];

				return new TMatrix (newUnit);
			}
			else
			{
				throw new EvaluationException (Errors.CrossProductCanNotBeCalculated);
			}
		}

		/// <summary>След матрицы.</summary>
		public TComplex Trace()
		{
			// Sum of the diagonal elements converted to TComplex; a non-square matrix throws.
			if(unit.GetLength (0) == unit.GetLength (1))
			{
				TComplex trace = (TComplex)unit [0, 0];
			
				for(int i = 1; i < unit.GetLength (0); ++i)
				{
					trace = (TComplex)(trace + (TComplex)unit [i, i]);
				}
				
				return trace;
			}
			else
			{
				throw new EvaluationException (Errors.MatrixMustBeSquare);	
			}
		}
		
		/// <summary>Ранг матрицы.</summary>
		public TDouble Rank()
		{
			// fMatrix's Rank mode works on matrices with no more rows than columns, so a tall
			// matrix is transposed first, which leaves the rank unchanged.
			if(unit.GetLength (0) > unit.GetLength (1))
			{
				return ((TComplex)Transpose ().fMatrix (Functions.Rank, 0, 0).unit [0, 0]).Re.num;
			}
			else
			{
				return ((TComplex)fMatrix (Functions.Rank, 0, 0).unit [0, 0]).Re.num;
			}
		}

		/// <summary>Определитель матрицы.</summary>
		public TComplex Determinant()
		{
			// Called only for its effect on determinant; a non-square matrix throws MatrixMustBeSquare
			// inside fMatrix.
			fMatrix (Functions.Det, 0, 0);
			
			return determinant;
		}

		/// <summary>Максимальный элемент матрицы.</summary>
		public TNumber Max()
		{
			// The real and imaginary parts are maximised separately, so the result need not be an
			// element: 1+5i and 3 give 3+5i.
			TComplex max = new TComplex ((TComplex)unit [0, 0]);
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					if(((TComplex)unit [j, i]).Re > max.Re)
					{
						max.Re = ((TComplex)unit [j, i]).Re;
					}
					if(((TComplex)unit [j, i]).Im > max.Im)
					{
						max.Im = ((TComplex)unit [j, i]).Im;
					}
				}
			}
			return max;
		}
		
		/// <summary>Минимальный элемент матрицы.</summary>
		public TNumber Min()
		{
			// The real and imaginary parts are minimised separately, so 1+5i and 3 give 1+0i.
			TComplex min = new TComplex ((TComplex)unit [0, 0]);
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					if(((TComplex)unit [j, i]).Re < min.Re)
					{
						min.Re = ((TComplex)unit [j, i]).Re;
					}
					if(((TComplex)unit [j, i]).Im < min.Im)
					{
						min.Im = ((TComplex)unit [j, i]).Im;
					}
				}
			}
			return min;
		}

		/// <summary>Действительная часть матрицы.</summary>
		public TMatrix Re()
		{
			// Each element is cast to TComplex and its real part kept, so the result has the same
			// shape.
			TMatrix Temp = new TMatrix (new TNumber[unit.GetLength (0), unit.GetLength (1)]);
			
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					Temp.unit [j, i] = ((TComplex)unit [j, i]).Re;
				}
			}
			
			return Temp;
		}

		/// <summary>Мнимая часть матрицы.</summary>
		public TMatrix Im()
		{
			// Each element is cast to TComplex and its imaginary part kept; real elements give
			// zero.
			TMatrix Temp = new TMatrix (new TNumber[unit.GetLength (0), unit.GetLength (1)]);
			
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				for(int j = 0; j < unit.GetLength (0); ++j)
				{
					Temp.unit [j, i] = ((TComplex)unit [j, i]).Im;
				}
			}
			
			return Temp;
		}
		
		/// <summary>Строки матрицы.</summary>
		public TMatrix Row(int value)
		{
			// value counts from 1, and 0 or anything above the row count throws NoElementByIndex.
			// The result is a 1 x cols matrix holding the same element references.
			if(unit.GetLength (0) < value || value < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			TMatrix Temp = new TMatrix (new TNumber[1, unit.GetLength (1)]);
			
			
			for(int i = 0; i < unit.GetLength (1); ++i)
			{
				Temp.unit [0, i] = unit [value - 1, i];
			}
			
			return Temp;
		}

		/// <summary>Столбцы матрицы.</summary>
		public TMatrix Col(int value)
		{
			// value counts from 1, and the result is a rows x 1 column holding the same element
			// references.
			if(unit.GetLength (1) < value || value < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			TMatrix Temp = new TMatrix (new TNumber[unit.GetLength (0), 1]);

			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				Temp.unit [i, 0] = unit [i, value - 1];
			}
			return Temp;
		}

		/// <summary>Отдельный элемент матрицы.</summary>
		public TNumber El (int row, int col)
		{
			
			// Both indices count from 1 and are shifted down by one to reach unit.
			if(unit.GetLength (0) < row || unit.GetLength (1) < col || row < 1 || col < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			return unit [row - 1, col - 1];
		}

		/// <summary>Дополнительный минор.</summary>
		public TMatrix VMinor(int row, int col)
		{
			// Indices count from 1. The size check here rejects only a 1x1 matrix, and fMatrix
			// then requires a square one.
			if(unit.GetLength (0) < row || unit.GetLength (1) < col || row < 1 || col < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			if(unit.GetLength (0) < 2 && unit.GetLength (1) < 2)
			{
				throw new EvaluationException (Errors.DimensionsDifferent);
			}
			
			return fMatrix (Functions.Vminor, row, col);
		}
		
		/// <summary>Минор.</summary>
		public TNumber Minor(int row, int col)
		{
			if(unit.GetLength (0) < row || unit.GetLength (1) < col || row < 1 || col < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			if(unit.GetLength (0) < 2 && unit.GetLength (1) < 2)
			{
				throw new EvaluationException (Errors.DimensionsDifferent);
			}
			// The field determinant now holds that of the reduced matrix.
			fMatrix (Functions.Minor, row, col);
			return determinant;
		}

		/// <summary>Алгебраическое дополнение.</summary>
		public TNumber Alg(int row, int col)
		{
			if(unit.GetLength (0) < row || unit.GetLength (1) < col || row < 1 || col < 1)
			{
				throw new EvaluationException (Errors.NoElementByIndex);
			}
			
			if(unit.GetLength (0) < 2 && unit.GetLength (1) < 2)
			{
				throw new EvaluationException (Errors.DimensionsDifferent);
			}
			
			// fMatrix folds (-1)^(row+col) into determinant, so the result is the signed cofactor.
			fMatrix (Functions.Alg, row, col);
			return determinant;
		}

		/// <summary>Создание диагональной матрицы</summary>
		public TMatrix Diag()
		{
			// Turns a column vector into a square diagonal matrix, so [1,2] gives [[1,0],[0,2]].
			if(unit.GetLength (1) != 1)
			{
				throw new EvaluationException (Errors.WrongArguments);
			}

			int size = unit.GetLength (0);
			TMatrix mat = new TMatrix (new TNumber[size, size]);

			for(int i = 0; i < size; ++i)
			{
				for(int j = 0; j < size; ++j)
				{
					if(j == i)
					{
						mat.unit [j, i] = unit [j, 0];
					}
					else
					{
						mat.unit [j, i] = 0;
					}
				}
			}

			return mat;
		}

		/// <summary>Вертикальное объединение матриц.</summary>
		internal TNumber StackRows (TMatrix[] values, int newRowsAmt)
		{
			// Copies this matrix, then appends the rows of each value in order, with the row
			// counter i running on past this matrix's rows. newRowsAmt must equal the total row
			// count. For example, a 2x3 matrix plus a 1x3 with newRowsAmt 3 gives rows 0–1 from
			// this matrix and row 2 from the value.
			int i, j, k, l;

			TMatrix mat =  new TMatrix (new TNumber[newRowsAmt, unit.GetLength (1)]);

			for(i = 0; i < unit.GetLength (0); ++i)
			{
				for(j = 0; j < unit.GetLength (1); ++j)
				{
					mat.unit [i, j] = unit [i, j];
				}
			}

			for(l = 0; l < values.Length; ++l)
			{
				for(k = 0; k < values [l].unit.GetLength (0); ++k)
				{
					for(j = 0; j < values [l].unit.GetLength (1); ++j)
					{
						mat.unit[i, j] = values [l].unit [k, j];
					}
					i++;
				}
			}

			return mat;
		}

		/// <summary>Горизонтальное объединение матриц.</summary>
		internal TNumber StackColumns (TMatrix[] values, int newColumnsAmt)
		{
			// Joins left to right in the same way: j runs on past this matrix's columns, so a 2x1
			// matrix plus a 2x2 with newColumnsAmt 3 gives a 2x3.
			int i, j, k, l;

			TMatrix mat =  new TMatrix (new TNumber[unit.GetLength (0), newColumnsAmt]);

			for(j = 0; j < unit.GetLength (1); ++j)
			{
				for(i = 0; i < unit.GetLength (0); ++i)
				{
					mat.unit [i, j] = unit [i, j];
				}
			}

			for(l = 0; l < values.Length; ++l)
			{
				for(k = 0; k < values [l].unit.GetLength (1); ++k)
				{
					for(i = 0; i < values [l].unit.GetLength (0); ++i)
					{
						mat.unit [i, j] = values [l].unit [i, k];
					}
					j++;
				}
			}

			return mat;
		}

		/// <summary>Подматрица матрицы.</summary>
		public TMatrix Submatrix(int startRow, int endRow, int startCol, int endCol)
		{
			// Bounds are zero-based and inclusive; all four must lie inside the matrix, with each
			// start no greater than its end. Submatrix(0,1,1,2) of a 3x3 matrix gives rows 0–1 and
			// columns 1–2 as a 2x2.
			if( (unit.GetLength (0) <= startRow) || (startRow < 0) ||  
				(unit.GetLength (1) <= startCol) || (startCol < 0) ||
				(unit.GetLength (0) <= endRow)   || (endRow < 0) ||   	
				(unit.GetLength (1) <= endCol)   || (endCol < 0) ||	
				(startRow > endRow) || (startCol > endCol) )
			{
				throw new EvaluationException(Errors.NoElementByIndex);
			}
			
            int rowIndex, colIndex, i, j;

			TMatrix mat = new TMatrix (new TNumber[endRow - startRow + 1, endCol - startCol + 1]);
			rowIndex = startRow;

			for(i = 0; i < mat.unit.GetLength (0); ++i)
			{
				colIndex = startCol;

				for(j = 0; j < mat.unit.GetLength (1); ++j)
				{
					mat.unit [i, j] = unit [rowIndex, colIndex];
					++colIndex;
				}
				++rowIndex;
			}
			return mat;
		}
		
		/// <summary>Длина матрицы.</summary>
		public double Length()
		{
			// Total element count, rows times columns, returned as a double.
			return unit.Length;
		}


		// --------------------------------------------------------------------//
		// Перегруженные функции-свойства класса TMatrix
		// --------------------------------------------------------------------//

		/// <summary>Перегруженная функция клонирования.</summary>
		public override BaseEntry Clone()
		{
			// Returns this same instance, so a clone shares unit with the original.
			return this;
		}
		
		public override double ToDouble()
		{
			// Only a 1x1 matrix has a numeric value; any other size gives NaN.
			if(unit.Length == 1)
			{
				return unit [0, 0].obj.ToDouble ();
			}

			return Double.NaN;
		}
		
		/// <summary>Перегруженная функция конвертации матрицы в термы.</summary>
		public override Term[] ToTerms(int decimalPlaces, 
									   int exponentialThreshold,
									   FractionsType fractionType)
		{
			// Element terms are collected row by row. The stack is then emptied from the top into
			// descending indices, which restores the original order.
			Stack stack = new Stack ();
			
			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					Term[] terms = unit [i, j].obj.ToTerms (decimalPlaces, exponentialThreshold, fractionType);
					
					for(int z = 0; z < terms.Length; ++z)
					{
						stack.Push (terms [z]);
					}
				}
			}
			
			Term[] result = new Term[stack.Count + 3];
			
			for(int i = stack.Count - 1; i >= 0; --i)
			{
				result [i] = (Term)stack.Pop ();
			}
			
			// Three terms follow the elements: the row count, the column count and the Mat
			// function term. Its argument count, unit.Length + 2, covers each element plus the two
			// sizes, so a 2x2 matrix gives 6.
			result [result.Length - 3] = new Term (unit.GetLength (0).ToString (), TermType.Operand, 0);
			result [result.Length - 2] = new Term (unit.GetLength (1).ToString (), TermType.Operand, 0);
			result [result.Length - 1] = new Term (Functions.Mat, TermType.Function, unit.Length + 2);

			return result;
		}
		
		/// <summary>Перегруженная функция конвертации матрицы в строку.</summary>
		public override string ToString(int decimalPlaces, 
										int exponentialThreshold,
										FractionsType fractionType)
		{
			// Writes Functions.Mat and an opening parenthesis, then the elements row by row, each
			// followed by the argument separator, then the row count, separator, column count and
			// closing parenthesis. [[1,2],[3,4]] gives the name followed by (1,2,3,4,2,2), with
			// the separator shown as a comma.
			string text = Functions.Mat + Brackets.LeftVisible;

			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					text = text + unit [i, j].obj.ToString (decimalPlaces, exponentialThreshold, fractionType) + 
								  GlobalParams.ArgumentsSeparator.ToString ();
				}
			}

			return text + unit.GetLength (0) + 
						  GlobalParams.ArgumentsSeparator.ToString () + 
						  unit.GetLength (1) + Brackets.RightVisible;
		}

		/// <summary>Текстовое представление матрицы по строкам.</summary>
		internal string ToMatrixText ()
		{
			// Joins each row's elements with Numbers.Space, trims the trailing space, and appends
			// Numbers.VerticalBar to end the row. Trailing newline characters are then trimmed
			// from the whole text.
			string text = string.Empty;

			for(int i = 0; i < unit.GetLength (0); ++i)
			{
				for(int j = 0; j < unit.GetLength (1); ++j)
				{
					text += unit [i, j].obj.ToString () + Numbers.Space;
				}

				text = text.TrimEnd (new char[]{' '}) + Numbers.VerticalBar;
			}

			return text.TrimEnd (new char[]{'\n'});
		}
	}
}
