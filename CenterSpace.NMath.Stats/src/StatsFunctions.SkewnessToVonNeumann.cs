using System;
using System.Collections;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
	/// <summary>
	/// Provides static functions for performing matrix and vector operations, such as addition, subtraction, multiplication, division, etc.
	/// </summary>
	public partial class StatsFunctions : NMathFunctions
	{
		/// <summary>
		/// Skewness of a vector with missing values.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double NaNSkewness(IDFColumn data, BiasType type)
		{
			// ss and cs accumulate powers of the deviations from the mean, not of the raw values,
			// so the mean must be known before the second pass over the data.
			double ss = 0.0;  // sum of squares
			double cs = 0.0;  // sum of cubes
			// Holds the indices of non-missing entries as boxed ints, in ascending order, so each
			// later pass reads only those entries and casts each index back with (int).
			ArrayList nonmis = new ArrayList();

			// identify which indices are not missing
			for (int i = 0; i < data.Count; i++)
			{
				if (!(data.IsMissing(i))) {
					nonmis.Add(i);
				}
			}

			// At least three values are required because the unbiased branch below divides by
			// (n-1)*(n-2), which is zero for n = 2.
			if (nonmis.Count < 3) {
				throw new InvalidArgumentException("NaNSkewness requires at least three elements.");
			}

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				// A numeric column is read through its typed indexer, which avoids a per-element
				// conversion.
				DFNumericColumn val = (DFNumericColumn)data;
				double sum = 0.0;
				for (int i = 0; i < nonmis.Count; i++)
				{
					sum += val[(int)nonmis[i]];
				}
				// The mean is taken over the non-missing count, not data.Count, so missing entries
				// neither add to the sum nor enlarge the divisor.
				double mean = sum / nonmis.Count;

				for (int i = 0; i < nonmis.Count; i++)
				{
					double df = val[(int)nonmis[i]] - mean;
					ss += df * df;
					// Cubing keeps the sign of each deviation, so values above the mean push cs up
					// and values below pull it down.
					cs += Math.Pow(df, 3.0);
				}
			}
			else if (data is DFIntColumn)
			{
				// An int column takes the same two passes as the numeric one. Each int is widened
				// to double when added, so the sum does not accumulate in integer arithmetic.
				DFIntColumn val = (DFIntColumn)data;

				double sum = 0.0;
				for (int i = 0; i < nonmis.Count; i++)
				{
					sum += val[(int)(nonmis[i])];
				}
				double mean = sum / nonmis.Count;

				for (int i = 0; i < nonmis.Count; i++)
				{
					double df = val[(int)(nonmis[i])] - mean;
					ss += df * df;
					cs += Math.Pow(df, 3.0);
				}
			}
			else
			{
				// Any other column type goes through ConvertToDouble on every access. A value that
				// cannot be parsed raises FormatException, which is rethrown below under this
				// method's name.
				try
				{
					double sum = 0.0;
					for (int i = 0; i < nonmis.Count; i++)
					{
						sum += ConvertToDouble(data[(int)(nonmis[i])]);
					}
					double mean = sum / nonmis.Count;

					for (int i = 0; i < nonmis.Count; i++)
					{
						double df = ConvertToDouble(data[(int)(nonmis[i])]) - mean;
						ss += df*df;
						cs += Math.Pow(df, 3.0);
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("NaNSkewness", DOUBLE, e);
				}
			}

			// calculate variance
			double svar = 0.0;
			double n = nonmis.Count;
			// Natural divides by n and any other bias divides by n-1. The standard deviation used
			// for scaling follows from this choice.
			if (type == BiasType.Natural) {
				svar = ss/n;
			} else {
				svar = ss/(n-1);
			}

			// calculate skewness
			double m3 = cs / Math.Pow(Math.Sqrt(svar),3);

			// calculate unbiased skewness, define in terms of M3, if necessary
			double skew;
			// Worked example for 1, 2, 6: mean 3, deviations -2, -1, 3, ss = 14, cs = 18.
			// Unbiased: svar = 7, sd^3 ≈ 18.52, m3 ≈ 0.972, skew = 3/(2*1)*0.972 ≈ 1.458. Natural:
			// svar ≈ 4.667, sd^3 ≈ 10.08, m3 ≈ 1.786, skew = m3/3 ≈ 0.595.
			if (type == BiasType.Unbiased) {
				skew = (n/((n-1)*(n-2)))*m3;
			} else {
				skew = m3/n;
			}

			return skew;
		}

    /// <summary>
    /// Sorts a vector.
    /// </summary>
    /// <param name="data">An N element vector.</param>
    /// <param name="order">Ascending or Descending</param>
    /// <returns>An N element sorted vector.</returns>
		public static DoubleVector Sort(DoubleVector data, SortingType order)
		{
      // ToArray gives a separate array, so the in-place sort leaves the vector untouched.
      return new DoubleVector(SortNoClone(data.ToArray(), order));
		}

    /// <summary>
    /// Sorts a <c>double</c> array.
    /// </summary>
    /// <param name="data">An N element array.</param>
    /// <param name="order">Ascending or Descending</param>
    /// <returns>An N element sorted array.</returns>
		public static double[] Sort(double[] data, SortingType order)
		{		
      // The clone is what keeps the caller's array unchanged, because SortNoClone sorts in place.
      return SortNoClone((double[]) data.Clone(), order);
		}

		/// <summary>
		/// Sorts the array it is given in place and returns that same array. Callers must pass a
		/// copy if the input has to survive.
		/// </summary>
		private static double[] SortNoClone(double[] data, SortingType order)
		{
			// Array.Sort orders double.NaN before every number, so NaNs come first in ascending
			// order and last in descending order.
			Array.Sort(data);
			if (order == SortingType.Descending){
				// Descending order is produced by reversing the ascending result, so equal values
				// keep their reversed relative order.
				Array.Reverse(data);
			}

			return data;
		}
  
    /// <summary>
    /// Sorts an <c>int</c> array.
    /// </summary>
    /// <param name="data">An N element array.</param>
    /// <param name="order">Ascending or Descending</param>
    /// <returns>An N element sorted array.</returns>
		public static int[] Sort(int[] data, SortingType order)
		{
      // The clone keeps the caller's int array unchanged, because SortNoClone sorts in place.
      return SortNoClone((int[]) data.Clone(), order);
		}

		/// <summary>
		/// This is the int counterpart of the in-place double sort above, with the same rule that
		/// the argument itself is reordered.
		/// </summary>
		private static int[] SortNoClone(int[] data, SortingType order)
		{
			Array.Sort(data);
			if (order == SortingType.Descending){
				Array.Reverse(data);
			}

			return data;
		}	

    /// <summary>
    /// Sorts a column of a data frame.
    /// </summary>
    /// <param name="data">An N element column.</param>
    /// <param name="order">Ascending or Descending</param>
    /// <returns>An N element sorted column the same size and type as data.</returns>
		public static IDFColumn Sort(IDFColumn data, SortingType order)
		{
			// because data might have many forms, we have to figure out the type
			// to return an equivalent instance
			if (data is DFNumericColumn)
			{
				// The result is a new column of the same concrete type, and it keeps the original
				// column's name.
				return new DFNumericColumn(data.Name, 
          SortNoClone(data.ToDoubleArray(), order));
			}
			else if (data is DFIntColumn)
			{
        return new DFIntColumn(data.Name, 
          SortNoClone(data.ToIntArray(), order));
			}
			else
			{
        // sorting other types requires use of a temporary DataFrame
        DataFrame temp = new DataFrame();
        // The column is cloned before it is added, so sorting the temporary frame's rows does not
        // reorder the caller's column.
        temp.AddColumn((IDFColumn) data.Clone());
        // The frame is sorted on its only column, index 0, in the requested order. The sorted
        // column is then read back from that position.
        temp.SortRows(new int[] { 0 }, new SortingType[] { order });
				return temp[0];
			}
		}


		/// <summary>
		/// Sorts a <c>double</c> array using the library defined sort option (see <see cref="StatsSettings.Sorting" />).
		/// </summary>
		/// <remarks>The default sorting option is ascending.</remarks>
		/// <param name="data">
		/// A <c>double</c> array contained the values to be sorted.
		/// Unchanged on exit.
		/// </param>
		/// <returns>
		/// A sorted <c>double</c> array.
		/// </returns>
		public static double[] Sort(double[] data)
		{
			// The order comes from the library-wide StatsSettings.Sorting, so changing that
			// setting changes the result of every call that leaves the order out.
			return Sort(data, StatsSettings.Sorting);
		}

		/// <summary>
		/// Sorts an <c>int</c> array using the library defined sort option (see <see cref="StatsSettings.Sorting" />).
		/// </summary>
		/// <remarks>The default sorting option is ascending.</remarks>
		/// <param name="data">
		/// An <c>int</c> array contained the values to be sorted.
		/// Unchanged on exit.
		/// </param>
		/// <returns>
		/// A sorted <c>int</c> array.
		/// </returns>
		public static int[] Sort(int[] data)
		{
			// Uses the same library-wide sort order as the double overload.
			return Sort(data, StatsSettings.Sorting );
		}

		/// <summary>
		/// Sorts a data frame column using the library defined sort option (see <see cref="StatsSettings.Sorting" />).
		/// </summary>
		/// <remarks>The default sorting option is ascending.</remarks>
		/// <param name="data">
		/// Column to be sorted.
		/// Unchanged on exit.
		/// </param>
		/// <returns>
		/// A sorted <see cref="IDFColumn" />.
		/// </returns>
		public static IDFColumn Sort(IDFColumn data)
		{
			// Uses the same library-wide sort order as the other overloads without an order
			// argument.
			return Sort(data, StatsSettings.Sorting );
		}

		/// <summary>
		/// Spearman's rank correlation coefficient.
		/// </summary>
		/// <param name="data1"></param>
		/// <param name="data2"></param>
		/// <returns></returns>
		public static double Spearmans(DoubleVector data1, DoubleVector data2)
		{
			// Spearman's coefficient is computed here as the ordinary correlation of the two rank
			// vectors. Both inputs are ranked independently before they are compared.
			return Correlation(Ranks(data1), Ranks(data2));
		}

		/// <summary>
		/// Spearman's rank correlation coefficient.
		/// </summary>
		/// <param name="data1"></param>
		/// <param name="data2"></param>
		/// <returns></returns>
		public static double Spearmans(double[] data1, double[] data2)
		{
			return Correlation(Ranks(data1), Ranks(data2));
		}

		/// <summary>
		/// Spearman's rank correlation coefficient.
		/// </summary>
		/// <param name="data1"></param>
		/// <param name="data2"></param>
		/// <returns></returns>
		public static double Spearmans(int[] data1, int[] data2)
		{
			return Correlation(Ranks(data1), Ranks(data2));
		}

		/// <summary>
		/// Spearman's rank correlation coefficient.
		/// </summary>
		/// <param name="data1"></param>
		/// <param name="data2"></param>
		/// <returns></returns>
		public static double Spearmans(IDFColumn data1, IDFColumn data2)
		{
			return Correlation(Ranks(data1), Ranks(data2));
		}

		/// <summary>
		/// Standard deviation of the vector.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double StandardDeviation(DoubleVector data)
		{	
			// The bias setting is not passed here, so the choice is left to
			// NMathFunctions.Variance for vectors.
			return Math.Sqrt(NMathFunctions.Variance(data));
		}

		/// <summary>
		/// Standard deviation of the vector.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double StandardDeviation(double[] data)
		{
			// Uses the library-wide bias from StatsSettings.Bias through Variance(double[]).
			return Math.Sqrt(Variance(data));
		}

		/// <summary>
		/// Standard deviation of the vector.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double StandardDeviation(int[] data)
		{
			return Math.Sqrt(Variance(data));
		}

		/// <summary>
		/// Standard deviation of the column.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double StandardDeviation(IDFColumn data)
		{
			return Math.Sqrt(Variance(data));
		}

		/// <summary>
		/// Standard deviation with missing values assumed to be <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNStandardDeviation(DoubleVector data)
		{	
      // Missing values are recognised here only as double.NaN.
      return Math.Sqrt(NMathFunctions.NaNVariance(data));
		}

		/// <summary>
		/// Standard deviation with missing values assumed to be <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNStandardDeviation(double[] data)
		{
			return Math.Sqrt(NaNVariance(data));
		}

		/// <summary>
		/// Standard deviation with missing values removed.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNStandardDeviation(IDFColumn data)
		{
			// For columns, missingness comes from IsMissing, not from a NaN test.
			return Math.Sqrt(NaNVariance(data));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double StandardDeviation(DoubleVector data, BiasType type)
		{
			return Math.Sqrt(Variance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double StandardDeviation(double[] data, BiasType type)
		{
			return Math.Sqrt(Variance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		public static double StandardDeviation(int[] data, BiasType type)
		{
			return Math.Sqrt(Variance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		public static double StandardDeviation(IDFColumn data, BiasType type)
		{
			return Math.Sqrt(Variance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		public static double NaNStandardDeviation(DoubleVector data, BiasType type)
		{
			return Math.Sqrt(NaNVariance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double NaNStandardDeviation(double[] data, BiasType type)
		{
			return Math.Sqrt(NaNVariance(data, type));
		}

		/// <summary>
		/// Standard deviation for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		public static double NaNStandardDeviation(IDFColumn data, BiasType type)
		{
			return Math.Sqrt(NaNVariance(data, type));
		}

		/// <summary>
		/// Sum of the elements of a vector.
		/// </summary>
		/// <param name="data">Input array.</param>
		/// <returns>Sum of the elements of the vector.</returns>
		public static double Sum(double[] data)
		{
			// Values are added in index order, and any NaN element makes the total NaN.
			double sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += data[i];
			}

			return sum;
		}

		/// <summary>
		/// Sum of the elements of a vector.
		/// </summary>
		/// <param name="data">Input array.</param>
		/// <returns>Sum of the elements of the vector.</returns>
		public static int Sum(int[] data)
		{
			// The total accumulates in int. In the default unchecked context, a total past
			// int.MaxValue wraps around instead of throwing.
			int sum = 0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += data[i];
			}

			return sum;
		}

		/// <summary>
		/// Sum of the elements of the column.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double Sum(IDFColumn data)
		{
			double sum = 0.0;
      
			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					// Missing entries are not skipped here, so whatever value the column stores
					// for them is added to the sum.
					sum += val[i];
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					sum += val[i];
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						// Each element is converted on access, and a FormatException is reported
						// as a conversion failure for Sum.
						sum += ConvertToDouble(data[i]);
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("Sum", DOUBLE, e);
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of the elements of the vector excluding missing values.
		/// </summary>
		/// <param name="data">Input array.</param>
		public static double NaNSum(double[] data)
		{
			// An empty array or an all-NaN array returns 0.0, not NaN.
			double sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += data[i];
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of the elements of the column excluding missing values.
		/// </summary>
		/// <param name="data">Input array.</param>
		public static double NaNSum(IDFColumn data)
		{
			double sum = 0.0;
      
			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					// Uses the column's own notion of missing rather than a NaN test, so it also
					// works for int and other column types.
					if (!(val.IsMissing(i)))
					{
						sum += val[i];
					}
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += val[i];
					}
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						if (!data.IsMissing(i))
						{
							sum += ConvertToDouble(data[i]);
						}
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("NaNSum", DOUBLE, e);
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean.
		/// </summary>
		public static double SumOfSquaredErrors(DoubleVector data)
		{
			return NMathFunctions.SumOfSquares(data);
		}

		/// <summary>
		/// Sum of squared differences from the sample mean.
		/// </summary>
    /// <param name="data"></param>    
		public static double SumOfSquaredErrors(double[] data)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += data[i];
			}

			// An empty array gives 0/0 = NaN for the mean, and the method then returns 0.0,
			// because the second loop never runs.
			double mean = sum / data.Length;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				// Each deviation is measured from the mean of this same data, so the first pass
				// has to finish before this loop starts.
				sum += Math.Pow(data[i] - mean, 2.0);
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean.
		/// </summary>
    /// <param name="data"></param>
		public static double SumOfSquaredErrors(int[] data)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += data[i];
			}

			double mean = sum / data.Length;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += Math.Pow(data[i] - mean, 2.0);
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean.
		/// </summary>
    /// <param name="data"></param>
		public static double SumOfSquaredErrors(IDFColumn data)
		{
			// sum up data
			double sum = 0.0;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					sum += val[i];
				}

				// compute the mean of the vector.
				double mean = sum / val.Count;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					sum += Math.Pow(val[i] - mean, 2.0);
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					sum += val[i];
				}

				// compute the mean of the vector.
				double mean = sum / val.Count;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					sum += Math.Pow(val[i] - mean, 2.0);
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						sum += ConvertToDouble(data[i]);
					}

					// compute the mean of the vector.
					double mean = sum / data.Count;

					// compute the sum of squared errors-- the differences of the data
					// from the mean.  The variance is this quantity divided by n or 
					// n-1 for unbiased estimate.
					sum = 0.0;
					for (int i = 0; i < data.Count; i++)
					{
						sum += Math.Pow(ConvertToDouble(data[i]) - mean, 2.0);
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("SumOfSquaredErrors", DOUBLE, e);
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean, missing values are <c>double.NaN</c>.
		/// </summary>
    /// <param name="data"></param>
		public static double NaNSumOfSquaredErrors(DoubleVector data)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			int n = 0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += data[i];
					n++;
				}
			}

			// n counts only the non-NaN entries. If there are none, the mean is 0/0 = NaN and the
			// method returns 0.0.
			double mean = sum / n;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				// The NaN test has to be repeated in this pass, because a single NaN deviation
				// would make the whole sum NaN.
				if (!double.IsNaN(data[i]))
				{
					sum += Math.Pow(data[i] - mean, 2.0);
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean, missing values are <c>double.NaN</c>.
		/// </summary>
    /// <param name="data"></param>
		public static double NaNSumOfSquaredErrors(double[] data)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			int n = 0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += data[i];
					n++;
				}
			}

			double mean = sum / n;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += Math.Pow(data[i] - mean, 2.0);
				}
			}

			return sum;
		}

		/// <summary>
		/// Sum of squared differences from the sample mean, missing values are <c>double.NaN</c>.
		/// </summary>
    /// <param name="data"></param>
		public static double NaNSumOfSquaredErrors(IDFColumn data)
		{

			// compute the mean of the vector.
			double sum = 0.0;
			int n = 0;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					// Rows are skipped by IsMissing in both passes, so the count and the squared
					// deviations cover the same rows.
					if (!val.IsMissing(i))
					{
						sum += val[i];
						n++;
					}
				}

				double mean = sum / n;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += Math.Pow(val[i] - mean, 2.0);
					}
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += val[i];
						n++;
					}
				}

				double mean = sum / n;
        
				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += Math.Pow(val[i] - mean, 2.0);
					}
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						if (!data.IsMissing(i))
						{
							sum += ConvertToDouble(data[i]);
							n++;
						}
					}

					double mean = sum / n;
         
					// compute the sum of squared errors-- the differences of the data
					// from the mean.  The variance is this quantity divided by n or 
					// n-1 for unbiased estimate.
					sum = 0.0;
					for (int i = 0; i < data.Count; i++)
					{
						if (!data.IsMissing(i))
						{
							sum += Math.Pow(ConvertToDouble(data[i]) - mean, 2.0);
						}
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("NaNSumOfSquaredErrors", DOUBLE, e);
				}
			}

			return sum;
		}

    /// <summary>
    /// Computes the mean of a vector avoiding outlying values.
    /// </summary>
    /// <param name="data">
    /// Vector of data where the mean is to be computed.
    /// </param>
    /// <param name="trim">
    /// Trim percentage between 0.0 and 1.0, inclusive.
    /// </param>
    /// <returns>
    /// A <c>double</c> value representing the mean of the data avoiding
    /// outlying points, a fraction equal to <c>trim</c> is removed from
    /// each end of the sorted data.
    /// </returns>
		public static double TrimmedMean(DoubleVector data, double trim)
		{
			// k is the number of values dropped from each end: floor(trim*n/2). Example: n = 10
			// and trim = 0.4 give k = 2, so the mean covers the 6 middle sorted values.
			int k = (int)Math.Floor((trim*data.Length)/2);

			// When trim*n is below 2, nothing is dropped and the plain mean is returned. This
			// covers trim = 0 and very short inputs.
			if (k  == 0)
			{
				return NMathFunctions.Mean(data);
			}
			else if (2*k >= data.Length)
			{
				return NMathFunctions.Median(data);
			}

			DoubleVector sorted = NMathFunctions.Sort(data);
			// Only the middle block of the sorted copy is averaged, from position k to Length-k-1.
			return NMathFunctions.Mean(sorted[new Range(k, sorted.Length - k - 1)]);
		}

    /// <summary>
    /// Computes the mean of a vector avoiding outlying values.
    /// </summary>
    /// <param name="data">
    /// Vector of data where the mean is to be computed.
    /// </param>
    /// <param name="trim">
    /// Trim percentage between 0.0 and 1.0, inclusive.
    /// </param>
    /// <returns>
    /// A <c>double</c> value representing the mean of the data avoiding
    /// outlying points, a fraction equal to <c>trim</c> is removed from
    /// each end of the sorted data.
    /// </returns>
		public static double TrimmedMean(double[] data, double trim)
		{
			int k = (int)Math.Floor((trim*data.Length)/2);

			if (k  == 0)
			{
				return Mean(data);
			}
			else if (2*k >= data.Length)
			{
				return Median(data);
			}

			// Sort returns a copy, so the caller's array keeps its original order.
			double[] A = Sort(data);

			double t = 0.0;
			int n = 0;
			// This keeps positions k through Length-k-1, which is Length-2k values. Example: 10
			// values with k = 2 average A[2] through A[7].
			for (int i=k; i<A.Length-k; i++)
			{
				t += A[i];
				n++;
			}

			// n equals Length-2k, the number of values left after trimming.
			return t/n;
		}

    /// <summary>
    /// Computes the mean of a vector avoiding outlying values.
    /// </summary>
    /// <param name="data">
    /// Vector of data where the mean is to be computed.
    /// </param>
    /// <param name="trim">
    /// Trim percentage between 0.0 and 1.0, inclusive.
    /// </param>
    /// <returns>
    /// A <c>double</c> value representing the mean of the data avoiding
    /// outlying points, a fraction equal to <c>trim</c> is removed from
    /// each end of the sorted data.
    /// </returns>
		public static double TrimmedMean(int[] data, double trim)
		{
			int k = (int)Math.Floor((trim*data.Length)/2);

			if (k  == 0)
			{
				return Mean(data);
			}
			else if (2*k >= data.Length)
			{
				return Median(data);
			}

			int[] A = Sort(data);

			double t = 0.0;
			int n = 0;
			for (int i=k; i<A.Length-k; i++)
			{
				t += A[i];
				n++;
			}

			return t/n;
		}

    /// <summary>
    /// Computes the mean of a column avoiding outlying values.
    /// </summary>
    /// <param name="data">
    /// Column of data where the mean is to be computed.
    /// </param>
    /// <param name="trim">
    /// Trim percentage between 0.0 and 1.0, inclusive.
    /// </param>
    /// <returns>
    /// A <c>double</c> value representing the mean of the data avoiding
    /// outlying points, a fraction equal to <c>trim</c> is removed from
    /// each end of the sorted data.
    /// </returns>
		public static double TrimmedMean(IDFColumn data, double trim)
		{
			int k = (int)Math.Floor((trim*data.Count)/2);

			if (k  == 0)
			{
				return Mean(data);
			}
			else if (2*k >= data.Count)
			{
				return Median(data);
			}

			double t = 0.0;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				// Sort(data) uses the library-wide sort order. With k trimmed from each end, the
				// same middle values remain in either order.
				DFNumericColumn val = (DFNumericColumn) Sort(data);
	
				for (int i=k; i<val.Count-k; i++)
				{
					t += val[i];
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)Sort(data);
	
				for (int i=k; i<val.Count-k; i++)
				{
					t += val[i];
				}
			}
			else
			{
				try 
				{
					// Every value is converted before sorting, so a value that cannot be converted
					// fails the whole call with a FormatException.
					double[] vals = new double[data.Count];
					for (int i = 0; i < vals.Length; i++)
					{
						vals[i] = ConvertToDouble(data[i]);
					}
					double[] A = Sort(vals);
	
					for (int i=k; i<A.Length-k; i++)
					{
						t += A[i];
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("TrimmedMean", DOUBLE, e);
				}
			}

			// The divisor Count-2*k equals the number of values added in whichever branch ran.
			return t/(data.Count-2*k);
		}

		/// <summary>
		/// Variance of the vector using the library defined bias (see <see cref="StatsSettings.Bias" />).
		/// </summary>
		/// <param name="data"></param>
		/// <returns>The variance of the data.</returns>
		public static double Variance(double[] data)
		{
			// The bias comes from StatsSettings.Bias, so every overload that leaves out the bias
			// type follows that setting.
			return Variance(data, StatsSettings.Bias);
		}

		/// <summary>
		/// Variance of the vector using the library defined bias (see <see cref="StatsSettings.Bias" />).
		/// </summary>
		/// <param name="data"></param>
		/// <returns>The variance of the data.</returns>
		public static double Variance(int[] data)
		{
			return Variance(data, StatsSettings.Bias);
		}

		/// <summary>
		/// Variance of the column using the library defined bias (see <see cref="StatsSettings.Bias" />).
		/// </summary>
		/// <param name="data"></param>
		/// <returns>The variance of the data.</returns>
		public static double Variance(IDFColumn data)
		{
			return Variance(data, StatsSettings.Bias);
		}

		/// <summary>
		/// Variance with missing values assumed to be <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <returns>The variance of the data.</returns>
		public static double NaNVariance(double[] data)
		{
			return NaNVariance(data, StatsSettings.Bias);
		}

		/// <summary>
		/// Variance with missing values removed.
		/// </summary>
		/// <param name="data"></param>
		/// <returns>The variance of the data.</returns>
		public static double NaNVariance(IDFColumn data)
		{
			return NaNVariance(data, StatsSettings.Bias);
		}

		/// <summary>
		/// Variance of a <see cref="FloatVector" />.
		/// </summary>
		/// <param name="data">A <see cref="FloatVector" />.</param>
		/// <param name="type">Type of bias.</param>
		/// <returns></returns>
		public static float Variance(FloatVector data, BiasType type)
		{
			float ss = CenterSpace.NMath.Kernel.DotNetBlas.SumOfSquares(data.Length, data.DataBlock, data.Stride);

			// calculate variance
			float svar;
			if (type == BiasType.Natural) {
				// Natural divides by n. Any other bias divides by n-1.
				svar = (ss/data.Length);
			} else {
				svar = (ss/(data.Length - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double Variance(DoubleVector data, BiasType type)
		{
			double ss = CenterSpace.NMath.Kernel.DotNetBlas.SumOfSquares(data.Length, data.DataBlock, data.Stride);

			// calculate variance
			double svar;
			if (type == BiasType.Natural) {
				svar = (ss/data.Length);
			} else {
				svar = (ss/(data.Length - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double Variance(double[] data, BiasType type)
		{
			double ss = CenterSpace.NMath.Kernel.DotNetBlas.SumOfSquares(data);

			// calculate variance
			double svar;
			if (type == BiasType.Natural) {
				svar = (ss/data.Length);
			} else {
				svar = (ss/(data.Length - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double Variance(int[] data, BiasType type)
		{	
			// compute the mean of the vector.
			double sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += data[i];
			}

			// The sum is held as a double, so the mean is a real division. For example, 1 and 2
			// give 1.5, not 1.
			double mean = sum / data.Length;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				sum += Math.Pow(data[i] - mean, 2.0);
			}

			double svar;
			// Example for 1, 2, 3: the squared deviations total 2. Natural gives 2/3 ≈ 0.667, and
			// the n-1 form gives 2/2 = 1.
			if (type == BiasType.Natural) {
				svar = (sum/data.Length);
			} else {
				svar = (sum/(data.Length - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>).
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double Variance(IDFColumn data, BiasType type)
		{
			// sum up data
			double sum = 0.0;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
      
				for (int i = 0; i < val.Count; i++)
				{
					sum += val[i];
				}

				// compute the mean of the vector.
				double mean = sum / val.Count;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					sum += Math.Pow(val[i] - mean, 2.0);
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
      
				for (int i = 0; i < val.Count; i++)
				{
					sum += val[i];
				}

				// compute the mean of the vector.
				double mean = sum / val.Count;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					sum += Math.Pow(val[i] - mean, 2.0);
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						sum += ConvertToDouble(data[i]);
					}

					// compute the mean of the vector.
					double mean = sum / data.Count;

					// compute the sum of squared errors-- the differences of the data
					// from the mean.  The variance is this quantity divided by n or 
					// n-1 for unbiased estimate.
					sum = 0.0;
					for (int i = 0; i < data.Count; i++)
					{
						sum += Math.Pow(ConvertToDouble(data[i]) - mean, 2.0);
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("Variance", DOUBLE, e);
				}
			}

			double svar;
			if (type == BiasType.Natural) {
				// data.Count includes every row, matching the rows summed above.
				svar = (sum/data.Count);
			} else {
				svar = (sum/(data.Count - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>),
		/// missing values are <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double NaNVariance(DoubleVector data, BiasType type)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			int n = 0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += data[i];
					n++;
				}
			}

			// Only non-NaN entries are counted. With none, the mean and the result are NaN.
			double mean = sum / n;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += Math.Pow(data[i] - mean, 2.0);
				}
			}

			double svar;
			if (type == BiasType.Natural) {
				svar = (sum/n);
			} else {
				// With exactly one non-NaN value, this is 0/0, and the result is NaN.
				svar = (sum/(n - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>),
		/// missing values are <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double NaNVariance(double[] data, BiasType type)
		{
			// compute the mean of the vector.
			double sum = 0.0;
			int n = 0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += data[i];
					n++;
				}
			}

			double mean = sum / n;

			// compute the sum of squared errors-- the differences of the data
			// from the mean.  The variance is this quantity divided by n or 
			// n-1 for unbiased estimate.
			sum = 0.0;
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i]))
				{
					sum += Math.Pow(data[i] - mean, 2.0);
				}
			}

			double svar;
			if (type == BiasType.Natural) {
				svar = (sum/n);
			} else {
				svar = (sum/(n - 1));
			}

			return svar;
		}

		/// <summary>
		/// Variance for a specified bias-type (<see cref="BiasType"/>),
		/// missing values are <c>double.NaN</c>.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public static double NaNVariance(IDFColumn data, BiasType type)
		{
			// sum up data
			double sum = 0.0;
			int n = 0;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;
      
				for (int i = 0; i < val.Count; i++)
				{
					if (!(val.IsMissing(i)))
					{
						sum += val[i];
						n++;
					}
				}

				// The missing-row count is excluded from n, so the divisor matches the rows
				// actually summed.
				double mean = sum / n;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += Math.Pow(val[i] - mean, 2.0);
					}
				}
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;
      
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += val[i];
						n++;
					}
				}

				double mean = sum / n;

				// compute the sum of squared errors-- the differences of the data
				// from the mean.  The variance is this quantity divided by n or 
				// n-1 for unbiased estimate.
				sum = 0.0;
				for (int i = 0; i < val.Count; i++)
				{
					if (!val.IsMissing(i))
					{
						sum += Math.Pow(val[i] - mean, 2.0);
					}
				}
			}
			else
			{
				try 
				{
					for (int i = 0; i < data.Count; i++)
					{
						if (!data.IsMissing(i))
						{
							sum += ConvertToDouble(data[i]);
							n++;
						}
					}

					double mean = sum / n;

					// compute the sum of squared errors-- the differences of the data
					// from the mean.  The variance is this quantity divided by n or 
					// n-1 for unbiased estimate.
					sum = 0.0;
					for (int i = 0; i < data.Count; i++)
					{
						if (!data.IsMissing(i))
						{
							sum += Math.Pow(ConvertToDouble(data[i]) - mean, 2.0);
						}
					}
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("NaNVariance", DOUBLE, e);
				}
			}

			double svar;
			if (type == BiasType.Natural) {
				// n is the count of non-missing rows, set in whichever branch ran.
				svar = (sum/n);
			} else {
				svar = (sum/(n - 1));
			}

			return svar;
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double VonNeumannRatio(DoubleVector data)
		{
			// At least two values are needed, because the ratio uses first differences and the
			// factor n/(n-1).
			if (data.Length < 2) {
				throw new InvalidArgumentException("Data must have at least two elements.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = data[0];

			for (int i = 1; i < data.Length; i++)
			{
				// Successive differences are taken in the original order, so reordering the data
				// changes the ratio even though the mean and ss stay the same.
				double df = data[i] - data[i-1];
				ssfd += df * df;
				// The mean is built in the same pass. It starts from data[0] because the loop
				// begins at index 1.
				mean += data[i];
			}

			// finish mean calculation
			mean = mean / data.Length;

			// compute sum of squares of data
			double ss = 0.0;

			for (int i = 0; i < data.Length; i++)
			{
				double df = data[i] - mean;
				ss += df * df;
			}

			// compute vnr
			int n = data.Length;

			// The ratio is (sum of squared successive differences / sum of squared deviations) *
			// n/(n-1). Example for 1, 3, 2: ssfd = 4+1 = 5, mean = 2, ss = 2, ratio = 5/2 * 3/2 =
			// 3.75. For constant data ss is 0, and 0/0 gives NaN.
			return ((ssfd / ss) * (n / (n-1.0)));
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double VonNeumannRatio(double[] data)
		{
			if (data.Length < 2) {
				throw new InvalidArgumentException("Data must have at least two elements.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = data[0];

			for (int i = 1; i < data.Length; i++)
			{
				double df = data[i] - data[i-1];
				ssfd += df * df;
				mean += data[i];
			}

			// finish mean calculation
			mean = mean / data.Length;

			// compute sum of squares of data
			double ss = 0.0;

			for (int i = 0; i < data.Length; i++)
			{
				double df = data[i] - mean;
				ss += df * df;
			}

			// compute vnr
			int n = data.Length;

			return ((ssfd / ss) * (n / (n-1.0)));
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double VonNeumannRatio(int[] data)
		{
			if (data.Length < 2) {
				throw new InvalidArgumentException("Data must have at least two elements.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = data[0];

			for (int i = 1; i < data.Length; i++)
			{
				// The difference of two ints is taken in int before it is widened, so it follows
				// int arithmetic.
				double df = data[i] - data[i-1];
				ssfd += df * df;
				mean += data[i];
			}

			// finish mean calculation
			mean = mean / data.Length;

			// compute sum of squares of data
			double ss = 0.0;

			for (int i = 0; i < data.Length; i++)
			{
				double df = data[i] - mean;
				ss += df * df;
			}

			// compute vnr
			int n = data.Length;

			return ((ssfd / ss) * (n / (n-1.0)));
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double VonNeumannRatio(IDFColumn data)
		{
			if (data.Count < 2) {
				throw new InvalidArgumentException("Data must have at least two elements.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = 0.0;

			double df;

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;

				mean = val[0];

				for (int i = 1; i < val.Count; i++)
				{
					df = val[i] - val[i-1];
					ssfd += df * df;
					mean += val[i];
				}

				// finish mean calculation
				mean = mean / val.Count;

				// compute sum of squares of data
				double ss = 0.0;

				for (int i = 0; i < val.Count; i++)
				{
					df = val[i] - mean;
					ss += df * df;
				}

				// compute vnr
				int n = val.Count;

				return ((ssfd / ss) * (n / (n-1.0)));
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;

				mean = val[0];

				for (int i = 1; i < val.Count; i++)
				{
					df = val[i] - val[i-1];
					ssfd += df * df;
					mean += val[i];
				}

				// finish mean calculation
				mean = mean / val.Count;

				// compute sum of squares of data
				double ss = 0.0;

				for (int i = 0; i < val.Count; i++)
				{
					df = val[i] - mean;
					ss += df * df;
				}

				// compute vnr
				int n = val.Count;

				return ((ssfd / ss) * (n / (n-1.0)));
			}
			else
			{
				try 
				{
					double val = ConvertToDouble(data[0]);
					double last = val;

					mean = val;

					for (int i = 1; i < data.Count; i++)
					{
						val = ConvertToDouble(data[i]);
						// The previous element is converted again on each step rather than reused
						// from the last iteration.
						last = ConvertToDouble(data[i-1]);
						df = val - last;
						ssfd += df * df;
						mean += val;
					}

					// finish mean calculation
					mean = mean / data.Count;

					// compute sum of squares of data
					double ss = 0.0;

					for (int i = 0; i < data.Count; i++)
					{
						val = ConvertToDouble(data[i]);
						df = val - mean;
						ss += df * df;
					}

					// compute vnr
					int n = data.Count;

					return ((ssfd / ss) * (n / (n-1.0)));
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("VonNeumannRatio", DOUBLE, e);
				}
			}
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNVonNeumannRatio(DoubleVector data)
		{
			// Non-NaN indices are collected in ascending order, so differences are taken between
			// consecutive present values across any gaps. Example: 1, NaN, 4 contributes one
			// difference, 3.
			ArrayList nonmis = new ArrayList();

			// identify which indices are not missing
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i])) {
					nonmis.Add(i);
				}
			}

			// At least two present values are needed for one difference and for the n/(n-1)
			// factor.
			if (nonmis.Count < 2) {
				throw new InvalidArgumentException("Data in NaNVonNeumannRatio must have at least two non-NaN values.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = data[(int)nonmis[0]];

			double df;

			for (int i = 1; i < nonmis.Count; i++)
			{
				df = data[(int)nonmis[i]] - data[(int)nonmis[i-1]];
				ssfd += df * df;
				mean += data[(int)nonmis[i]];
			}

			// finish mean calculation
			mean = mean / nonmis.Count;

			// compute sum of squares of data
			double ss = 0.0;
			double val;

			for (int i = 0; i < nonmis.Count; i++)
			{
				val = data[(int)nonmis[i]];
				df = val - mean;
				ss += df * df;
			}

			// compute vnr
			val = nonmis.Count;

			return ((ssfd / ss) * (val / (val-1.0)));
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNVonNeumannRatio(double[] data)
		{
			ArrayList nonmis = new ArrayList();

			// identify which indices are not missing
			for (int i = 0; i < data.Length; i++)
			{
				if (!double.IsNaN(data[i])) {
					nonmis.Add(i);
				}
			}

			if (nonmis.Count < 2) {
				throw new InvalidArgumentException("Data in NaNVonNeumannRatio must have at least two non-NaN values.");
			}

			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = data[(int)nonmis[0]];

			double df;

			for (int i = 1; i < nonmis.Count; i++)
			{
				df = data[(int)nonmis[i]] - data[(int)nonmis[i-1]];
				ssfd += df * df;
				mean += data[(int)nonmis[i]];
			}

			// finish mean calculation
			mean = mean / nonmis.Count;

			// compute sum of squares of data
			double ss = 0.0;
			double val;

			for (int i = 0; i < nonmis.Count; i++)
			{
				val = data[(int)nonmis[i]];
				df = val - mean;
				ss += df * df;
			}

			// compute vnr
			val = nonmis.Count;

			return ((ssfd / ss) * (val / (val-1.0)));
		}

		/// <summary>
		/// Returns the von Neumann Ratio which is important in the testing of 
		/// serial correlation of the data.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public static double NaNVonNeumannRatio(IDFColumn data)
		{
			// sum of squared first differences of the data
			double ssfd = 0.0;

			// start mean calculation
			double mean = 0.0;

			double df;

			ArrayList nonmis = new ArrayList();
			
			// identify which indices are not missing
			for (int i = 0; i < data.Count; i++)
			{
				// Missingness is decided by the column's IsMissing, so this works for non-double
				// columns as well.
				if (!data.IsMissing(i)) {
					nonmis.Add(i);
				}
			}

			// This check runs before any type branch, so every column type gets the same error
			// when fewer than two values are present.
			if (nonmis.Count < 2) {
				throw new InvalidArgumentException("Data in NaNVonNeumannRatio must have at least two non-NaN values.");
			}

			// because data might have many forms, we have to treat each case separately
			if (data is DFNumericColumn)
			{
				DFNumericColumn val = (DFNumericColumn)data;

				mean = val[(int)nonmis[0]];

				for (int i = 1; i < nonmis.Count; i++)
				{
					df = val[(int)nonmis[i]] - val[(int)nonmis[i-1]];
					ssfd += df * df;
					mean += val[(int)nonmis[i]];
				}

				// finish mean calculation
				mean = mean / nonmis.Count;

				// compute sum of squares of data
				double ss = 0.0;

				for (int i = 0; i < nonmis.Count; i++)
				{
					df = val[(int)nonmis[i]] - mean;
					ss += df * df;
				}

				// compute vnr
				int n = nonmis.Count;

				return ((ssfd / ss) * (n / (n-1.0)));
			}
			else if (data is DFIntColumn)
			{
				DFIntColumn val = (DFIntColumn)data;

				mean = val[(int)nonmis[0]];

				for (int i = 1; i < nonmis.Count; i++)
				{
					df = val[(int)nonmis[i]] - val[(int)nonmis[i-1]];
					ssfd += df * df;
					mean += val[(int)nonmis[i]];
				}

				// finish mean calculation
				mean = mean / nonmis.Count;

				// compute sum of squares of data
				double ss = 0.0;

				for (int i = 0; i < nonmis.Count; i++)
				{
					df = val[(int)nonmis[i]] - mean;
					ss += df * df;
				}

				// compute vnr
				int n = nonmis.Count;

				return ((ssfd / ss) * (n / (n-1.0)));
			}
			else
			{
				try 
				{
					double val = ConvertToDouble(data[(int)nonmis[0]]);
					double last = val;

					mean = val;

					for (int i = 1; i < nonmis.Count; i++)
					{
						val = ConvertToDouble(data[(int)nonmis[i]]);
						// The earlier present value is reread and converted on each step, with no
						// cached copy.
						last = ConvertToDouble(data[(int)nonmis[i-1]]);
						df = val - last;
						ssfd += df * df;
						mean += val;
					}

					// finish mean calculation
					mean = mean / nonmis.Count;

					// compute sum of squares of data
					double ss = 0.0;

					for (int i = 0; i < nonmis.Count; i++)
					{
						val = ConvertToDouble(data[(int)nonmis[i]]);
						df = val - mean;
						ss += df * df;
					}

					// compute vnr
					int n = nonmis.Count;

					return ((ssfd / ss) * (n / (n-1.0)));
				}
				catch (System.FormatException e)
				{
					throw new NMathFormatConvertException("NaNDurbinWatson", DOUBLE, e);
				}
			}
		}
	}
}
