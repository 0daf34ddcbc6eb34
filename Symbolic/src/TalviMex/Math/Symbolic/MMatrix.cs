/*
 * Represents a matrix of symbolic MItem entries as a function term whose item list holds the
 * entries row by row, followed by the row and column counts. The operators combine matrices and
 * scalars either element by element or by row-by-column products. They fold each operand's
 * Negative flag into the result and invert any operand whose Inverse flag is set before
 * multiplying. Determinant, rank, minors and cofactors all go through mlMatrixMain, a
 * fraction-free Gaussian elimination that leaves its answers in instance fields the public
 * wrappers then read. GetInverse instead runs an LU factorization with partial pivoting (blocked
 * once both sides exceed eight), inverts the triangular factor and undoes the pivot swaps.
 */
using System;
using TalviMex.Manager;

namespace TalviMex.Math.Symbolic
{
    /// <summary>
    /// For an r×c matrix Items has r*c+2 slots; element (row, col) sits at col + row*c and the last
    /// two slots hold r and c, so every element loop below stops two short of Items.Length.
    /// </summary>
    public class MMatrix : MItem
    {

        // Fields
        MItem divisor = null;
        /// <summary>
        /// Results of the last mlMatrixMain call: determinant also carries minors and signed
        /// cofactors, and rank the rank count, while divisor above collects the elimination's
        /// scaling factors. Each call resets all three, so a value only means something right after
        /// the call that produced it.
        /// </summary>
        MItem determinant = null;
        int rank = 0;

        // Constructors
        public MMatrix(MItem value) : base(value) { }

        /// <summary>
        /// Allocates rows*cols element slots plus two trailing slots for the dimensions; the
        /// element slots start out null until filled.
        /// </summary>
        public MMatrix(bool negative, bool inverse, int rows, int cols)
            : this(new MItem[rows * cols + 2], negative, inverse)
        {
            Items[rows * cols] = rows;
            Items[rows * cols + 1] = cols;
        }

        /// <summary>
        /// The array must already end with the row and column counts, because Rows and Cols read
        /// them from its last two slots.
        /// </summary>
        public MMatrix(MItem[] items, bool negative, bool inverse)
            : base(items, Functions.Mat, TermType.Function, TermOrigin.Other, negative, inverse)
        { }

        // Properties
        public int Rows
        {
            get
            {
                return (int)base[this.Items.Length - 2].ToDouble();
            }
        }

        public int Cols
        {
            get
            {
                return (int)base[this.Items.Length - 1].ToDouble();
            }
        }

        public MItem this[int row, int col]
        {
            get
            {
                // Row-major mapping: in a matrix with 3 columns, [1, 2] reads flat slot 2 + 1*3 =
                // 5.
                return this[col + row * this.Cols];
            }
            set
            {
                this[col + row * this.Cols] = value;
            }
        }


        #region Math functions

        /// <summary>
        /// Adds two matrices of equal size element by element and throws DimensionsDifferent
        /// otherwise.
        /// </summary>
        public static MItem operator +(MMatrix c1, MMatrix c2)
        {
            if (c1.Rows == c2.Rows && c1.Cols == c2.Cols)
            {
                // The result is flagged negative only when both operands are; the loops below then
                // work on the raw entries, so -A + -B becomes -(A + B).
                MMatrix mat = new MMatrix(c1.Negative && c2.Negative, false, c1.Rows, c1.Cols);

                // With mixed signs the negated operand's entries are subtracted from the other's:
                // A + (-B) gives A - B and (-A) + B gives B - A, each with a non-negative result
                // flag.
                if (c1.Negative == c2.Negative)
                {
                    // Starting at Items.Length - 3 skips the two dimension slots; for a 2×2 matrix
                    // the loop visits flat slots 3 down to 0.
                    for (int i = c1.Items.Length - 3; i >= 0; i--)
                        mat[i] = c1[i] + c2[i];
                }
                else if (c2.Negative)
                {
                    for (int i = c1.Items.Length - 3; i >= 0; i--)
                        mat[i] = c1[i] - c2[i];
                }
                else if (c1.Negative)
                {
                    for (int i = c1.Items.Length - 3; i >= 0; i--)
                        mat[i] = c2[i] - c1[i];
                }

                return mat;
            }
            else throw new EvaluationException(Errors.DimensionsDifferent);
        }

        /// <summary>
        /// Adds a scalar to every entry, following the same sign scheme as the matrix sum: the
        /// result is flagged negative only when both sides are, and a sign mismatch turns the
        /// addition into a subtraction of the negated side.
        /// </summary>
        public static MItem operator +(MItem c1, MMatrix c2)
        {
            MMatrix mat = new MMatrix(c1.Negative && c2.Negative, false, c2.Rows, c2.Cols);

            if (c1.Negative == c2.Negative)
            {
                for (int i = c2.Items.Length - 3; i >= 0; i--)
                    mat[i] = c1.GetItemWithOptions(true, false) + c2[i];
            }
            else if (c2.Negative)
            {
                for (int i = c2.Items.Length - 3; i >= 0; i--)
                    mat[i] = c1 - c2[i];
            }
            else if (c1.Negative)
            {
                for (int i = c2.Items.Length - 3; i >= 0; i--)
                    mat[i] = c2[i] - c1.GetItemWithOptions(true, false);
            }

            return mat;
        }

        /// <summary>
        /// Mirror of the previous operator with the matrix on the left; when only the matrix is
        /// negated, its entries are subtracted from the scalar.
        /// </summary>
        public static MItem operator +(MMatrix c1, MItem c2)
        {
            MMatrix mat = new MMatrix(c1.Negative && c2.Negative, false, c1.Rows, c1.Cols);

            if (c1.Negative == c2.Negative)
            {
                for (int i = c1.Items.Length - 3; i >= 0; i--)
                    mat[i] = c1[i] + c2.GetItemWithOptions(true, false);
            }
            else if (c2.Negative)
            {
                for (int i = c1.Items.Length - 3; i >= 0; i--)
                    mat[i] = c1[i] - c2.GetItemWithOptions(true, false);
            }
            else if (c1.Negative)
            {
                for (int i = c1.Items.Length - 3; i >= 0; i--)
                    mat[i] = c2 - c1[i];
            }

            return mat;
        }

        /// <summary>
        /// Multiplies two matrices; an operand flagged Inverse is replaced by its inverse first, so
        /// such an operand must be square and invertible.
        /// </summary>
        public static MItem operator *(MMatrix c11, MMatrix c22)
        {
            MMatrix c1;
            if (c11.Inverse)
                c1 = c11.GetInverse();
            else
                c1 = c11;
            MMatrix c2;
            if (c22.Inverse)
                c2 = c22.GetInverse();
            else
                c2 = c22;
            // Two column vectors of the same length yield their dot product as a scalar rather
            // than a matrix; this check comes first, so two 1×1 matrices also give a scalar.
            if (c2.Cols == 1 && c1.Cols == 1 && c2.Rows == c1.Rows)
            {
                MItem result = Constants.Zero;
                for (int i = 0; i < c11.Rows; i++)
                    result += c1[i, 0] * c2[i, 0];

                // The product is negated when exactly one operand carried the Negative flag.
                return c1.Negative == c2.Negative ? result : -result;
            }
            // Ordinary product: an r×n matrix times an n×c one gives r×c, e.g. 2×3 times 3×4 gives
            // 2×4; any other shapes throw NumberOfRowsOrColumnsDoNotMatch.
            if (c1.Cols == c2.Rows)
            {
                MMatrix mat = new MMatrix(!(c1.Negative == c2.Negative), false, c1.Rows, c2.Cols);

                for (int col = 0; col < mat.Cols; col++)
                    for (int row = 0; row < mat.Rows; row++)
                    {
                        // Cells of a new matrix start out null, so each is seeded with zero before
                        // the sum over k of c1[row, k] * c2[k, col] is accumulated.
                        mat[row, col] = Constants.Zero;
                        for (int k = 0; k < c1.Cols; k++)
                            mat[row, col] = mat[row, col] + c1[row, k] * c2[k, col];
                    }

                return mat;
            }

            else throw new EvaluationException(Errors.NumberOfRowsOrColumnsDoNotMatch);
        }

        /// <summary>
        /// Scales every entry by the scalar; the result matrix is never flagged negative, so a
        /// negated matrix operand instead has the Negative flag of each product flipped.
        /// </summary>
        public static MItem operator *(MItem c1, MMatrix c22)
        {
            MMatrix c2;
            if (c22.Inverse)
                c2 = c22.GetInverse();
            else
                c2 = c22;

            MMatrix result = new MMatrix(false, false, c2.Rows, c2.Cols);

            for (int col = 0; col < result.Cols; col++)
                for (int row = 0; row < result.Rows; row++)
                {
                    result[row, col] = c1 * c2[row, col];
                    // The flip is applied to the item read back from the cell after the product
                    // has been stored.
                    if (c2.Negative)
                        result[row, col].Negative = !result[row, col].Negative;
                }

            return result;
        }

        /// <summary>
        /// Same as the previous operator with the scalar on the right.
        /// </summary>
        public static MItem operator *(MMatrix c11, MItem c2)
        {
            MMatrix c1;
            if (c11.Inverse)
                c1 = c11.GetInverse();
            else
                c1 = c11;

            MMatrix result = new MMatrix(false, false, c1.Rows, c1.Cols);

            for (int col = 0; col < result.Cols; col++)
                for (int row = 0; row < result.Rows; row++)
                {
                    result[row, col] = c1[row, col] * c2;
                    if (c1.Negative)
                        result[row, col].Negative = !result[row, col].Negative;
                }

            return result;
        }

        /// <summary>
        /// Raises a matrix to a real power by repeated multiplication; a non-real exponent throws
        /// ArgumentMustBeRealNumber.
        /// </summary>
        public static MItem operator ^(MMatrix c1, MItem c2)
        {
            if (!c2.IsDouble())
                throw new EvaluationException(Errors.ArgumentMustBeRealNumber);
            double dPow = c2.ToDouble();
            // Power zero gives a matrix of the same shape with ones where row equals column and
            // zeros elsewhere; the shape is not checked to be square.
            if (dPow == 0.0)
            {
                MMatrix matr = new MMatrix(false, false, c1.Rows, c1.Cols);
                for (int col = 0; col < c1.Cols; col++)
                    for (int row = 0; row < c1.Rows; row++)
                    {
                        if (col == row)
                            matr[col + row * c1.Cols] = Constants.One;
                        else
                            matr[col + row * c1.Cols] = Constants.Zero;
                    }
                return matr;
            }

            MMatrix temp;
            // A negative power starts from the inverse, so A^-2 is computed from inv(A) * inv(A);
            // result then starts from temp's entries with both flags cleared.
            if (dPow < 0)
                temp = c1.GetInverse();
            else
                temp = new MMatrix(c1.Items, false, false);

            MItem result = new MMatrix(temp.Items, false, false);
            // The loop multiplies |dPow| - 1 more times: for dPow = 3 it runs with i = 1 and 2,
            // giving temp^3. The cast makes both operands MItem, so C# picks the multiplication
            // operator declared for MItem rather than the MMatrix overloads in this class.
            for (double i = 1; i < System.Math.Abs(dPow); i++)
                result *= (MItem)temp;

            // (-A)^n equals -(A^n) for odd n and A^n for even n, so only odd powers copy the
            // original flag; for dPow = 1 no multiplication happens and this copy is the whole
            // sign handling.
            if (dPow % 2 != 0)
                result.Negative = c1.Negative;
            return result;
        }

        /// <summary>
        /// Cross product of two 3×1 column vectors; any other shapes throw
        /// CrossProductCanNotBeCalculated.
        /// </summary>
        public MMatrix VMultiplication(MMatrix value)
        {
            if (Rows == 3 && Cols == 1 && value.Rows == 3 && value.Cols == 1)
            {
                MMatrix result = new MMatrix(false, false, 3, 1);
                MMatrix m1;
                MMatrix m2;
                // Negation is handled by operand order instead of flags: when exactly one vector
                // is negated, a × (-b) equals b × a, so the operands are swapped; when both are,
                // the signs cancel. The result is never flagged negative.
                if (this.Negative != value.Negative)
                {
                    m2 = this;
                    m1 = value;
                }
                else
                {
                    m1 = this;
                    m2 = value;
                }
                // Component formula; for (1,0,0) × (0,1,0) only the third line is non-zero, giving
                // (0,0,1).
                result[0] = m1[1, 0] * m2[2, 0] - m1[2, 0] * m2[1, 0];
                result[1] = m1[2, 0] * m2[0, 0] - m1[0, 0] * m2[2, 0];
                result[2] = m1[0, 0] * m2[1, 0] - m1[1, 0] * m2[0, 0];

                return result;
            }
            else throw new EvaluationException(Errors.CrossProductCanNotBeCalculated);
        }

        /// <summary>
        /// Builds a cols×rows matrix keeping the Negative flag; entries that are themselves
        /// matrices are transposed too.
        /// </summary>
        public MMatrix Transpose()
        {
            int rows = Rows;
            int cols = Cols;
            MMatrix result = new MMatrix(Negative, false, cols, rows);

            // itemRow walks the source columns and index fills the result row by row: for a 2×3
            // source [a b c; d e f] it writes a, d, b, e, c, f, i.e. [a d; b e; c f].
            int itemRow = 0;
            int index = 0;
            while (itemRow < cols)
            {
                for (int i = 0; i < rows; i++)
                    result[index++] = this[itemRow + i * cols] is MMatrix ? ((MMatrix)this[itemRow + i * cols]).Transpose() : this[itemRow + i * cols];
                itemRow++;
            }

            return result;
        }

        /// <summary>
        /// Sums the diagonal of a square matrix and throws MatrixMustBeSquare otherwise, starting
        /// from MItem.Create applied to the first diagonal entry.
        /// </summary>
        public MItem Trace()
        {
            if (this.Rows == this.Cols)
            {
                MItem trace = MItem.Create(this[0, 0]);
                for (int i = 1; i < this.Rows; i++)
                    trace = trace + this[i, i];

                // -A has trace -tr(A), so the sum's flag is flipped for a negated matrix.
                if (this.Negative)
                    trace.Negative = !trace.Negative;
                return trace;
            }
            throw new EvaluationException(Errors.MatrixMustBeSquare);
        }

        public MItem Rank()
        {
            // The elimination pivots on [k, k] for every row k, so a matrix with more rows than
            // columns is transposed first; transposing keeps the rank.
            if (Rows > Cols)
            {
                return Transpose().Rank();
            }
            // The answer is read from the rank field this call sets.
            mlMatrixMain(Functions.Rank, 0, 0);
            return rank;
        }

        /// <summary>
        /// mlMatrixMain returns null for Det; the value is left in the determinant field.
        /// </summary>
        public MItem Determinant()
        {
            this.mlMatrixMain(Functions.Det, 0, 0);
            return determinant;
        }

        /// <summary>
        /// Vminor, row - 1 based, col - 1 based
        /// </summary>
        public MMatrix VMinor(int row, int col)
        {
            // Returns the (n-1)×(n-1) submatrix left after deleting the given row and column,
            // negated when this matrix is.
            return mlMatrixMain(Functions.Vminor, row, col);
        }

        /// <summary>
        /// The minor is the determinant of that submatrix: mlMatrixMain removes the row and column,
        /// then continues as Det.
        /// </summary>
        public MItem Minor(int row, int col)
        {
            this.mlMatrixMain(Functions.Minor, row, col);
            return this.determinant;
        }

        /// <summary>
        /// Same as Minor, but the determinant field is seeded with (-1)^(row+col) before the
        /// elimination multiplies in the pivots.
        /// </summary>
        public MItem Cofactor(int row, int col)
        {
            this.mlMatrixMain(Functions.Alg, row, col);
            return this.determinant;
        }

        /// <summary>
        /// Функция матричных вычислений
        /// asAction - Functions.Det, Functions.Invert, Functions.Rank, Functions.Vminor, Functions.Minor или Functions.Alg
        /// lRow/lCol - 1-based
        /// </summary>
        private MMatrix mlMatrixMain(string asAction, int lRow, int lCol)
        {
            // divisor accumulates every factor the elimination multiplies a row by, and -1 for
            // every row swap, so the determinant can be divided back by it at the end.
            divisor = Constants.One;
            determinant = Constants.One;
            rank = 1;

            // All actions except Rank require a square matrix.
            if (asAction == Functions.Det || asAction == Functions.Alg || asAction == Functions.Vminor || asAction == Functions.Minor || asAction == Functions.Invert)
            {
                if (this.Rows != this.Cols)
                    throw new EvaluationException(Errors.MatrixMustBeSquare);
            }

            int lRows = this.Rows;
            int lCols = this.Cols;

            // Inversion works on the augmented matrix [A | I], twice as wide.
            if (asAction == Functions.Invert)
                lCols *= 2;

            // Minor-based actions work on the matrix with one row and one column removed.
            if (asAction == Functions.Vminor || asAction == Functions.Minor || asAction == Functions.Alg)
            {
                lCols--;
                lRows--;
            }

            // ar is the working copy that receives each update; ar2 is a snapshot of the previous
            // state, used as the source for values ar overwrites mid-step, and is re-synchronized
            // after every row operation.
            MMatrix ar = new MMatrix(false, false, lRows, lCols);
            MMatrix ar2 = new MMatrix(false, false, lRows, lCols);
            MMatrix asResult = new MMatrix(false, false, 1, 1);

            if (asAction == Functions.Vminor || asAction == Functions.Minor || asAction == Functions.Alg)
            {
                // The row and column must lie inside the matrix, else NoElementByIndex.
                if (this.Rows < lRow || this.Cols < lCol || lRow < 1 || lCol < 1)
                    throw new EvaluationException(Errors.NoElementByIndex);
                // A 1×1 matrix has no minor and throws DimensionsDifferent.
                if (this.Rows < 2 && this.Cols < 2)
                    throw new EvaluationException(Errors.DimensionsDifferent);

                // Cofactor sign: for (1,1) the sum is 2 and the seed is +1, for (1,2) it is 3 and
                // the seed is -1.
                if (asAction == Functions.Alg)
                    determinant = ((lRow + lCol) % 2 == 0) ? Constants.One : -Constants.One;
                int cntrow = 0, cntcol = 0;
                // Copies each source entry outside the deleted row and column, compacting indices:
                // for a 3×3 matrix with 1-based row 1 and column 2 removed, 0-based rows 1,2 and
                // columns 0,2 fill the 2×2 result.
                for (int i = 0; i < lCols + 1; i++)
                {
                    cntrow = 0;
                    if (i != lCol - 1)
                    {
                        for (int j = 0; j < lRows + 1; j++)
                        {
                            if (j != lRow - 1)
                            {
                                ar[cntrow, cntcol] = ar2[cntrow, cntcol] = this[j, i];
                                cntrow++;
                            }
                        }
                        cntcol++;
                    }
                }

                if (asAction == Functions.Vminor)
                {
                    if (Negative)
                        ar.Negative = !ar.Negative;
                    return ar;
                }
                // From here Minor and Alg are computed as the determinant of the submatrix.
                asAction = Functions.Det;
            }
            else
                if (asAction == Functions.Rank)
                {
                    // Rank copies the matrix unchanged.
                    for (int i = 0; i < lCols; i++)
                        for (int j = 0; j < lRows; j++)
                            ar[j, i] = ar2[j, i] = this[j, i];
                }
                else
                {
                    // Det copies the matrix; Invert fills the left half with the matrix and the
                    // right half with the identity, whose one in row j sits at column lRows + j.
                    for (int i = 0; i < lCols; i++)
                        for (int j = 0; j < lRows; j++)
                            if (i < lRows)
                                ar[j, i] = ar2[j, i] = this[j, i];
                            else
                                if (i == lRows + j)
                                    ar[j, i] = ar2[j, i] = Constants.One;
                                else
                                    ar[j, i] = ar2[j, i] = Constants.Zero;
                }


            // Forward elimination to upper-triangular form. Zero tests compare each entry's
            // printed form with Constants.ZeroStr, so an entry counts as zero only if it prints
            // that way.
            for (int k = 0; k < lRows; k++)
                for (int i = k + 1; i < lRows; i++)
                    if (ar2[i, k].ToString() != Constants.ZeroStr)
                        if (ar[k, k].ToString() == Constants.ZeroStr)
                        {
                            // When the pivot is zero but an entry below it is not, the lowest row
                            // with a non-zero entry in column k is swapped into row k; such a row
                            // always exists because row i itself qualifies.
                            for (int j = 0; j < lRows - k; j++)
                                if (ar[lRows - 1 - j, k].ToString() != Constants.ZeroStr)
                                {
                                    for (int il = 0; il < lCols; il++)
                                    {
                                        // The swap reads from the snapshot ar2, so overwriting row
                                        // k in ar does not corrupt the values copied into the
                                        // other row.
                                        ar[k, il] = ar2[lRows - 1 - j, il];
                                        ar[lRows - 1 - j, il] = ar2[k, il];
                                    }
                                    // i is stepped back so the for loop revisits the same row
                                    // against the new pivot.
                                    i--;
                                    for (int il = 0; il < lCols; il++)
                                    {
                                        for (int j2 = 0; j2 < lRows; j2++)
                                            ar2[j2, il] = ar[j2, il];
                                    }
                                    // A row swap flips the determinant's sign; folding -1 into
                                    // divisor undoes it at the end.
                                    divisor *= -Constants.One;
                                    break;
                                }
                        }
                        else
                        {
                            // Otherwise row i is cleared below the pivot by the fraction-free step
                            // in mlEliminateRow.
                            ar = mlEliminateRow(ar, ar2, i, k, lCols, lRows, k);
                        }

            // The matrix is now triangular, so the determinant is the diagonal product divided by
            // the accumulated divisor. For [[2,1],[4,3]], row 1 becomes 2*[4,3] - 4*[2,1] = [0,2]
            // with divisor 2, so 2*2/2 = 2.
            for (int i = 0; i < lRows; i++)
                determinant *= ar[i, i];
            determinant /= divisor;
            // det(-A) = (-1)^n det(A), so a negated matrix flips the sign only for odd n; for
            // minors n is the reduced size.
            if (Negative && lRows % 2 != 0)
                determinant = -determinant;
            // Det, and with it Minor and Alg, ends here; callers read the determinant field.
            if (asAction == Functions.Det)
                return null;

            if (asAction == Functions.Invert || asAction == Functions.Rank)
            {
                // Inversion needs a determinant that does not print as zero; otherwise
                // MatrixNoninvertible.
                if (determinant.ToString() == Constants.ZeroStr && asAction == Functions.Invert)
                    throw new EvaluationException(Errors.MatrixNoninvertible);

                // Backward elimination clears entries above each non-zero pivot, from the last row
                // upward, over whole rows this time (lFrom 0). divisor keeps changing here, but
                // the determinant has already been taken.
                for (int k = lRows - 1; k >= 0; k--)
                    for (int i = k - 1; i >= 0; i--)
                        if (ar2[i, k].ToString() != Constants.ZeroStr && ar[k, k].ToString() != Constants.ZeroStr)
                        {
                            mlEliminateRow(ar, ar2, i, k, lCols, lRows, 0);
                        }

                // Each row is divided by its pivot. The divisor is read from ar2 because ar[i, i]
                // becomes one as soon as the first column of the loop is divided. Rows whose pivot
                // prints as Constants.Unity or as zero are left alone.
                for (int i = lRows - 1; i >= 0; i--)
                    if (ar[i, i].ToString() != Constants.Unity && ar2[i, i].ToString() != Constants.Unity && ar2[i, i].ToString() != Constants.ZeroStr)
                        for (int ci = i; ci < lCols; ci++)
                            ar[i, ci] = ar[i, ci] / ar2[i, i];

                if (asAction == Functions.Invert)
                {
                    // For inversion the right half of the reduced matrix is copied out; a 2×2
                    // input has lCols 4, and columns 2 and 3 become the result's columns 0 and 1.
                    asResult = new MMatrix(false, false, lRows, lCols / 2);
                    for (int i = 0; i < lCols; i++)
                        for (int j = 0; j < lRows; j++)
                            if (i >= lCols / 2)
                                asResult[j, i - lCols / 2] = ar[j, i];
                }
                else if (asAction == Functions.Rank)
                {
                    // Rank is the number of rows still holding at least one non-zero entry after
                    // elimination.
                    this.rank = 0;
                    for (int i = 0; i < lRows; i++)
                        for (int j = 0; j < lCols; j++)
                            if (ar[i, j].ToString() != Constants.ZeroStr)
                            {
                                rank++;
                                break;
                            }
                    return null;
                }

            }
            else
            {
                asResult = ar;
            }

            // inv(-A) = -inv(A), so a negated matrix flips the result's flag.
            if (Negative)
                asResult.Negative = !asResult.Negative;

            return asResult;
        }

        /// <summary>
        /// One fraction-free elimination step: row lRow1 becomes pivot * row lRow1 - (its entry in
        /// the pivot column) * row lRow2, for columns from lFrom on, which zeroes the pivot-column
        /// entry without dividing.
        /// </summary>
        private MMatrix mlEliminateRow(MMatrix ar, MMatrix ar2, int lRow1, int lRow2, int lCol, int lRow, int lFrom)
        {
            // Both factors for row lRow1 come from ar2, because ar[lRow1, lRow2] is overwritten to
            // zero when i reaches lRow2; row lRow2 is not touched, so reading it from ar is
            // stable.
            for (int i = lFrom; i < lCol; i++)
                ar[lRow1, i] = ar[lRow2, lRow2] * ar2[lRow1, i] - ar2[lRow1, lRow2] * ar[lRow2, i];

            // Row lRow1 was scaled by the pivot, which scales the determinant the same way;
            // divisor records the factor so it can be divided out.
            divisor *= ar[lRow2, lRow2];

            // Re-syncs the snapshot with the updated rows before the next step.
            for (int i = 0; i < lCol; i++)
            {
                for (int j = 0; j < lRow; j++)
                    ar2[j, i] = ar[j, i];
            }
            return ar;
        }

        #endregion

        #region Inverting

        /// <summary>
        /// Turns an LU factorization held in a, with unit lower L below the diagonal and U on and
        /// above it, plus the row pivots ipiv, into the inverse of the factored matrix in place.
        /// Returns false when U has a zero diagonal entry.
        /// </summary>
        private bool mlInv(ref MMatrix a, ref int[] ipiv, int n)
        {
            bool Result = false;
            MItem[] work = new MItem[0];
            int i = 0;
            int j = 0;
            int k = 0;
            MItem temp = Constants.Zero;
            int nm1 = 0;
            Result = true;
            // An empty matrix is trivially inverted.
            if (n == 0)
            {
                return Result;
            }
            // work receives one column of L at a time and later serves as the buffer for column
            // swaps; the call that follows replaces U by inv(U) and stops on a zero pivot.
            work = new MItem[n - 1 + 1];
            //
            // Form inv(U)
            // 
            if (!mlMatrixInv(ref a, n, true, false))
            {
                Result = false;
                return Result;
            }
            //
            // Solve the system inv(A)*L = inv(U) for inv(A)
            //
            j = n - 1;
            // Solves X*L = inv(U) one column at a time from the right: column j's multipliers from
            // L move to work and are zeroed, then column j of X is reduced by X's later columns,
            // already final, weighted by those multipliers. The last column needs no update
            // because L has ones on its diagonal.
            while (j >= 0)
            {
                //
                // Copy current column of L to WORK and replace with zeros.
                //
                k = j + 1;
                while (k <= n - 1)
                {
                    work[k] = a[k, j];
                    a[k, j] = Constants.Zero;
                    k = k + 1;
                }

                //
                // Compute current column of inv(A).
                //
                if (j < n - 1)
                {
                    k = 0;
                    while (k <= n - 1)
                    {
                        temp = Constants.Zero;
                        i = j + 1;
                        while (i <= n - 1)
                        {
                            temp += a[k, i] * work[i];
                            i = i + 1;
                        }
                        a[k, j] = a[k, j] - temp;
                        k = k + 1;
                    }
                }
                j = j - 1;
            }
            // The factorization swapped rows, so the inverse needs the matching columns swapped,
            // applied in reverse order. The last pivot is skipped because for a square matrix it
            // can only point to itself.
            j = n - 2;
            while (j >= 0)
            {
                nm1 = ipiv[j];
                if (nm1 != j)
                {
                    //
                    // Swap columns J and NM1
                    //
                    k = 0;
                    while (k <= n - 1)
                    {
                        work[k] = a[k, j];
                        k = k + 1;
                    }
                    k = 0;
                    while (k <= n - 1)
                    {
                        a[k, j] = a[k, nm1];
                        k = k + 1;
                    }
                    k = 0;
                    while (k <= n - 1)
                    {
                        a[k, nm1] = work[k];
                        k = k + 1;
                    }
                }
                j = j - 1;
            }

            return Result;
        }

        /// <summary>
        /// Inverts a triangular matrix in place, column by column, returning false when a non-unit
        /// diagonal entry equals Constants.Zero. UnitTri treats the diagonal as ones without
        /// reading it.
        /// </summary>
        private bool mlMatrixInv(ref MMatrix a, int n, bool IsUpper, bool UnitTri)
        {
            bool Result = false;
            bool NonUnit = false;
            int i = 0;
            int j = 0;
            MItem AJJ = Constants.Zero;
            MItem Temp = Constants.Zero;
            MItem[] tmp = new MItem[0];
            int k = 0;
            Result = true;
            tmp = new MItem[n - 1 + 1];
            NonUnit = !UnitTri;
            if (IsUpper)
            {
                // Columns go left to right, so when column j is reached the leading j×j block
                // already holds its inverse; the new column becomes -inv(U11) * u / u_jj.
                for (j = 0; j < n; j++)
                {
                    if (NonUnit)
                    {
                        if (a[j, j] == Constants.Zero)
                        {
                            Result = false;
                            return Result;
                        }
                        // The diagonal becomes its reciprocal, and AJJ its negation, the factor
                        // later applied to the column above.
                        a[j, j] = Constants.One / a[j, j];
                        AJJ = Constants.Zero - a[j, j];
                    }
                    else
                    {
                        AJJ = -Constants.One;
                    }

                    // Example: for U = [[2,1],[0,4]], column 0 becomes 1/2; for column 1, a[1,1] =
                    // 1/4 and a[0,1] = -1/4 * (1/2 * 1) = -1/8, giving [[1/2,-1/8],[0,1/4]].
                    if (j > 0)
                    {
                        //
                        // Compute elements 1:j-1 of j-th column.
                        //
                        k = 0;
                        while (k <= j - 1)
                        {
                            tmp[k] = a[k, j];
                            k = k + 1;
                        }
                        // tmp keeps the original column, so each a[i, j] is formed from unmodified
                        // entries while earlier ones are overwritten; the product uses row i of
                        // the already inverted leading block.
                        for (i = 0; i < j; i++)
                        {
                            if (i < j - 1)
                            {
                                Temp = Constants.Zero;
                                k = i + 1;
                                while (k <= j - 1)
                                {
                                    Temp += a[i, k] * tmp[k];
                                    k = k + 1;
                                }
                            }
                            else
                            {
                                Temp = Constants.Zero;
                            }
                            if (NonUnit)
                            {
                                a[i, j] = Temp + a[i, i] * tmp[i];
                            }
                            else
                            {
                                a[i, j] = Temp + tmp[i];
                            }
                        }
                        k = 0;
                        while (k <= (j - 1))
                        {
                            a[k, j] = AJJ * a[k, j];
                            k = k + 1;
                        }
                    }
                }
            }
            else
            {
                for (j = n - 1; j >= 0; j--)
                {
                    if (NonUnit)
                    {
                        if (a[j, j] == Constants.Zero)
                        {
                            Result = false;
                            return Result;
                        }
                        a[j, j] = Constants.One / a[j, j];
                        AJJ = Constants.Zero - a[j, j];
                    }
                    else
                    {
                        AJJ = -Constants.One;
                    }
                    if (j < n - 1)
                    {
                        //
                        // Form elements j+1:n of j-th column
                        //
                        k = j + 1;
                        while (k <= n - 1)
                        {
                            tmp[k] = a[k, j];
                            k = k + 1;
                        }
                        for (i = j + 1; i < n; i++)
                        {
                            if (i > j + 1)
                            {
                                Temp = Constants.Zero;
                                k = j + 1;
                                while (k <= i - 1)
                                {
                                    Temp += a[i, k] * tmp[k];
                                    k = k + 1;
                                }
                            }
                            else
                            {
                                Temp = Constants.Zero;
                            }
                            if (NonUnit)
                            {
                                a[i, j] = Temp + a[i, i] * tmp[i];
                            }
                            else
                            {
                                a[i, j] = Temp + tmp[i];
                            }
                        }
                        k = j + 1;
                        while (k <= n - 1)
                        {
                            a[k, j] = AJJ * a[k, j];
                            k = k + 1;
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Requires a square matrix (MatrixMustBeSquare). It factorizes and inverts inv, a new
        /// MMatrix built from this item, and throws MatrixNoninvertible when U has a zero pivot.
        /// This method reads neither the Negative nor the Inverse flag.
        /// </summary>
        public MMatrix GetInverse()
        {
            if (Rows != Cols)
                throw new EvaluationException(Errors.MatrixMustBeSquare);

            MMatrix inv = new MMatrix(this);
            int cols = Rows;
            int[] vpiv = new int[0];
            // mlMatrixMainTrf assigns a new pivot array through the ref parameter, which mlInv
            // then reads.
            this.mlMatrixMainTrf(ref inv, cols, cols, ref vpiv);

            if (!mlInv(ref inv, ref vpiv, cols))
                throw new EvaluationException(Errors.MatrixNoninvertible);

            return inv;
        }

        /// <summary>
        /// LU factorization with partial pivoting of an m×n matrix, in place. L's multipliers go
        /// below the diagonal and U on and above it, and pivots records the row each step swapped
        /// in.
        /// </summary>
        private void mlMatrixMainTrf(ref MMatrix a, int m, int n, ref int[] pivots)
        {
            MMatrix panel = new MMatrix(false, false, 0, 0);
            MItem[] work = new MItem[0];
            int[] d = new int[0];
            //
            // Some buffers
            //

            int i1 = 0;
            int i2 = 0;
            int i32 = 0;
            int i6 = 0;
            int bs = 0;
            int j = 0;
            MItem v = Constants.Zero;
            int k = 0;
            int minmn = 0;
            int oldjb = 0;
            int jb = 0;
            int newjb = 0;
            int i = 0;


            bs = 8;
            // Block size 8: matrices with either side 8 or less, or with a single column, go
            // straight to the unblocked routine.
            if (n <= 1 || System.Math.Min(m, n) <= bs || bs == 1)
            {
                this.mlMatrixMainTrfUnblocked(ref a, m, n, ref pivots);
                return;
            }

            // Scratch panel holding one column block of up to bs columns for all rows.
            panel = new MMatrix(false, false, m - 1 + 1, bs - 1 + 1);
            work = new MItem[n - 1 + 1];
            pivots = new int[System.Math.Min(m, n) - 1 + 1];

            minmn = System.Math.Min(m, n);
            oldjb = 0;
            newjb = System.Math.Min(minmn, bs) - 1;
            // Processes columns in blocks oldjb..newjb: for n = 20 the blocks are 0–7, 8–15 and
            // 16–19.
            while (oldjb < minmn)
            {
                jb = newjb - oldjb + 1;

                //
                // Load panel into WRKBUF
                //  
                i2 = oldjb;
                // Copies the block's columns, from row oldjb down, into the panel, factors them
                // there, then copies them back.
                while (i2 <= m - 1)
                {
                    k = oldjb;
                    j = 0;
                    while (j <= jb - 1)
                    {
                        panel[i2 - oldjb, j] = a[i2, j + k];
                        j = j + 1;
                    }
                    i2 = i2 + 1;
                }

                //
                // Factorize panel
                //
                this.mlMatrixMainTrfUnblocked(ref panel, m - oldjb, jb, ref d);

                //
                // Unload panel from WRKBUF
                //

                i2 = oldjb;
                while (i2 <= m - 1)
                {
                    k = -oldjb;
                    j = oldjb;
                    while (j <= newjb)
                    {
                        a[i2, j] = panel[i2 - oldjb, j + k];
                        j = j + 1;
                    }
                    i2 = i2 + 1;
                }
                //
                // Sequential pivots
                //
                i2 = 0;
                // Panel pivots are relative to the panel's first row, so oldjb is added to store
                // them as whole-matrix rows. The same row swaps are then applied to the columns
                // left and right of the block, which the panel factorization did not see.
                while (i2 <= jb - 1)
                {
                    i32 = d[i2];
                    pivots[oldjb + i2] = oldjb + i32;
                    if (d[i2] != i2)
                    {
                        if (oldjb != 0)
                        {
                            j = 0;
                            while (j <= oldjb - 1)
                            {
                                work[j] = a[oldjb + i2, j];
                                j = j + 1;
                            }
                            j = 0;
                            while (j <= oldjb - 1)
                            {
                                a[oldjb + i2, j] = a[oldjb + i32, j];
                                j = j + 1;
                            }
                            j = 0;
                            while (j <= oldjb - 1)
                            {
                                a[oldjb + i32, j] = work[j];
                                j = j + 1;
                            }
                        }
                        if (newjb < n - 1)
                        {
                            j = newjb + 1;
                            while (j <= n - 1)
                            {
                                work[j] = a[oldjb + i2, j];
                                j = j + 1;
                            }
                            j = newjb + 1;
                            while (j <= n - 1)
                            {
                                a[oldjb + i2, j] = a[oldjb + i32, j];
                                j = j + 1;
                            }
                            j = newjb + 1;
                            while (j <= n - 1)
                            {
                                a[oldjb + i32, j] = work[j];
                                j = j + 1;
                            }
                        }
                    }
                    i2 = i2 + 1;
                }

                //
                // Update the rest of the matrix
                //
                if (newjb < n - 1)
                {
                    //
                    // Solve A12 = inv(L11) * A12
                    //
                    i = oldjb + 1;
                    // Forward substitution with the block's unit lower triangle: in the columns
                    // right of the block, rows oldjb+1..newjb lose earlier rows' contributions,
                    // giving the U part of that strip.
                    while (i <= newjb)
                    {
                        i6 = oldjb;
                        while (i6 <= i - 1)
                        {
                            v = a[i, i6];
                            j = newjb + 1;
                            while (j <= n - 1)
                            {
                                a[i, j] = a[i, j] - v * a[i6, j];
                                j = j + 1;
                            }
                            i6 = i6 + 1;
                        }
                        i = i + 1;
                    }

                }

                //
                // Update A22 = A22 - A21 * A12
                //
                if (newjb < n - 1)
                {
                    // Schur complement: each row below the block has its right-hand columns
                    // reduced by its L multipliers times the U strip just computed.
                    i1 = newjb + 1;
                    while (i1 <= m - 1)
                    {
                        i32 = oldjb;
                        while (i32 <= newjb)
                        {
                            v = a[i1, i32];
                            k = newjb + 1;
                            while (k <= n - 1)
                            {
                                a[i1, k] = a[i1, k] - v * a[i32, k];
                                k = k + 1;
                            }
                            i32 = i32 + 1;
                        }
                        i1 = i1 + 1;
                    }

                }
                //
                // Increase M0, advance newjb
                //
                oldjb = newjb + 1;
                // The next block starts after this one and spans at most bs columns.
                newjb = System.Math.Min(minmn, oldjb + bs) - 1;

            }
        }

        /// <summary>
        /// Column-by-column LU with partial pivoting of the top-left m×n part of a.
        /// </summary>
        private void mlMatrixMainTrfUnblocked(ref MMatrix a, int m, int n, ref int[] pivots)
        {
            //
            // Temporaries
            //
            int _i = 0;
            int i2 = 0;
            int j = 0;
            int pivotj = 0;
            int pivotjp = 0;
            MItem[] work = new MItem[0];
            MItem c = Constants.Zero;



            // The pivot array is sized min(m, n) and is allocated even for an empty matrix.
            pivots = new int[System.Math.Min(m - 1, n - 1) + 1];
            work = new MItem[System.Math.Max(m - 1, n - 1) + 1];

            if (m == 0 || n == 0)
            {
                return;
            }

            j = 0;
            // For each column j the pivot row is chosen among rows j..m-1. Between numeric entries
            // the larger absolute value wins; a symbolic entry always displaces the current
            // candidate, and a numeric one never displaces a symbolic candidate. For column (3, x,
            // 5), row 1 holding x is chosen.
            while (j <= System.Math.Min(m - 1, n - 1))
            {

                //
                // Find pivot, swap columns
                //
                pivotjp = j;
                i2 = j + 1;
                while (i2 <= m - 1)
                {
                    if (a[i2, j].IsDouble() && a[pivotjp, j].IsDouble())
                    {
                        if (System.Math.Abs(a[i2, j].ToDouble()) > System.Math.Abs(a[pivotjp, j].ToDouble()))
                            pivotjp = i2;
                    }
                    else
                        if (!a[i2, j].IsDouble())
                            pivotjp = i2;
                    i2 = i2 + 1;
                }
                pivots[j] = pivotjp;
                // Only a pivot that does not equal Constants.Zero triggers the row swap and the
                // scaling of the entries below it by 1/pivot, which become L's multipliers.
                if (a[pivotjp, j] != Constants.Zero)
                {
                    //
                    // Row interchange
                    //
                    if (pivotjp != j)
                    {
                        // Swaps the whole rows j and pivotjp through work.
                        i2 = 0;
                        while (i2 <= n - 1)
                        {
                            work[i2] = a[j, i2];
                            i2 = i2 + 1;
                        }
                        i2 = 0;
                        while (i2 <= n - 1)
                        {
                            a[j, i2] = a[pivotjp, i2];
                            i2 = i2 + 1;
                        }
                        i2 = 0;
                        while (i2 <= n - 1)
                        {
                            a[pivotjp, i2] = work[i2];
                            i2 = i2 + 1;
                        }
                    }
                    //
                    // Calculate elements
                    //
                    if (j < m)
                    {
                        pivotj = j + 1;
                        c = Constants.One / a[j, j];
                        i2 = pivotj;
                        while (i2 <= m - 1)
                        {
                            a[i2, j] = c * a[i2, j];
                            i2 = i2 + 1;
                        }
                    }
                }

                //
                // Update trailing submatrix
                //
                if (j < System.Math.Min(m, n) - 1)
                {
                    // Subtracts multiplier times row j from each lower row, in columns right of j;
                    // the last column needs no update. Example: [[1,2],[3,4]] swaps to
                    // [[3,4],[1,2]], the multiplier is 1/3, and the entry becomes 2 - 1/3*4 = 2/3,
                    // with pivots [1, 1].
                    pivotj = j + 1;
                    i2 = j + 1;
                    while (i2 <= m - 1)
                    {
                        c = a[i2, j];
                        _i = pivotj;
                        while (_i <= n - 1)
                        {
                            a[i2, _i] = a[i2, _i] - c * a[j, _i];
                            _i = _i + 1;
                        }
                        i2 = i2 + 1;
                    }
                }

                j = j + 1;
            }
        }

        #endregion
    }
}
