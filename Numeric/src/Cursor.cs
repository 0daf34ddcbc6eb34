using System;
using System.Collections.Generic;

namespace TalviMex.Math.Numeric
{
	/// <summary>Ascending sort of matrix data for TMatrix.Sort, RSort and CSort.</summary>
	public static class Cursor
	{
		/// <summary>What is sorted: the rows of a column vector, the columns by one row, the rows by one column.</summary>
		public enum DataSource { SORT_DEFAULT, SORT_ROW, SORT_COLUMN }

		/// <summary>Sorts data in place by the values of row or column index (0-based), keeping rows or columns whole.</summary>
		public static void qsort(ref TNumber[,] data, DataSource mode, int index)
		{
			bool byRows = mode != DataSource.SORT_ROW;
			int count = data.GetLength(byRows ? 0 : 1), width = data.GetLength(byRows ? 1 : 0);
			TNumber[] keys = new TNumber[count];
			int[] order = new int[count];
			for (int i = 0; i < count; i++)
			{
				keys[i] = byRows ? data[i, index] : data[index, i];
				order[i] = i;
			}
			Array.Sort(keys, order, Comparer<TNumber>.Create((a, b) => a < b ? -1 : (b < a ? 1 : 0)));
			TNumber[,] sorted = new TNumber[data.GetLength(0), data.GetLength(1)];
			for (int i = 0; i < count; i++)
				for (int k = 0; k < width; k++)
					if (byRows) sorted[i, k] = data[order[i], k];
					else sorted[k, i] = data[k, order[i]];
			data = sorted;
		}
	}
}
