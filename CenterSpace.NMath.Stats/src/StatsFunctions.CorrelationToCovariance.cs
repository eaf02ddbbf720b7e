using System;
using System.Collections;
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Stats;

namespace CenterSpace.NMath.Stats {
  // Some statistical analysis functions

  public partial class StatsFunctions : NMathFunctions {

    #region The correlation Function

      /// <summary>
      /// Linear correlation of <see cref="IDFColumn"/> paired data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns>
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>. The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para>
      /// <para>The columns must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     <paramref name="data1"/> and <paramref name="data2"/> have length
      ///     1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      /// <exception cref="MismatchedSizeException">
      ///  The columns don't have the same length.
      /// </exception>
      static public double Correlation(IDFColumn data1, IDFColumn data2) {

        // The length check comes first, so columns of unequal length are rejected even when one of
        // them is empty.
        if (data1.Count != data2.Count) {
          throw new MismatchedSizeException("Correlation",
            data1.Count, data2.Count);
        }

        if (data1.Count == 0) {
          throw new InvalidArgumentException(
            "Data in correlation method has zero length.");
        }

        // A single point would give zero deviations and a zero standard deviation, so it is
        // rejected with a clearer message.
        if (data1.Count == 1) {
          throw new InvalidArgumentException(
            "Single data point is insufficient for correlation." );
        }


        double result;

        int length = data1.Count;
    
        double sum1 = 0;
        double sum2 = 0;

        double stddev1;
        double stddev2;
        double mean1; 
        double mean2;

        double covariance = 0;

        // The column types are tested so that numeric and int columns are read through their typed
        // indexers. Any other column type goes through ConvertToDouble per element, and a
        // FormatException from that path is rewrapped as NMathFormatConvertException.
        if (data1 is DFNumericColumn) {
          DFNumericColumn col1 = (DFNumericColumn) data1;
          if (data2 is DFNumericColumn) {
            DFNumericColumn col2 = (DFNumericColumn) data2;
            // Three passes are made: the sums for the means, then the cross products of
            // deviations, then the squared deviations. The means must be final before the second
            // pass, so the passes cannot be merged without changing the formula.
            for (int i = 0; i < length; i++) {
              sum1 += col1[i];
              sum2 += col2[i];
            }
            mean1 = sum1 / length;
            mean2 = sum2 / length;
            for (int i = 0; i < length; i++) {
              covariance += (col1[i] - mean1) * (col2[i] - mean2);   
            }
            // sum1 and sum2 are reused to hold the sums of squared deviations, and the code after
            // the branches reads them with that meaning.
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < length; i++) {
              sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
              sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
            }
          }
          else if (data2 is DFIntColumn) {
            DFIntColumn col2 = (DFIntColumn) data2;
            for (int i = 0; i < length; i++) {
              sum1 += col1[i];
              sum2 += col2[i];
            }
            mean1 = sum1 / length;
            mean2 = sum2 / length;
            for (int i = 0; i < length; i++) {
              covariance += (col1[i] - mean1) * (col2[i] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < length; i++) {
              sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
              sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
            }
          }
          else {
            // ConvertToDouble is called again on every pass, so a non-convertible cell throws in
            // whichever pass first reaches it. No partial result is returned.
            try {
              for (int i = 0; i < length; i++) {
                sum1 += col1[i];
                sum2 += ConvertToDouble(data2[i]);
              }
              mean1 = sum1 / length;
              mean2 = sum2 / length;
              for (int i = 0; i < length; i++) {
                covariance += (col1[i] - mean1) 
                              * (ConvertToDouble(data2[i]) - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < length; i++) {
                sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
                sum2 += (ConvertToDouble(data2[i]) - mean2) 
                      * (ConvertToDouble(data2[i]) - mean2);   
              }
            }
            catch (FormatException preserve) {
              throw new NMathFormatConvertException("Correlation", DOUBLE,
                preserve);
            }
          }
        }
        else if (data1 is DFIntColumn) {
          DFIntColumn col1 = (DFIntColumn) data1;
          if (data2 is DFNumericColumn) {
            DFNumericColumn col2 = (DFNumericColumn) data2;
            for (int i = 0; i < length; i++) {
              sum1 += col1[i];
              sum2 += col2[i];
            }
            mean1 = sum1 / length;
            mean2 = sum2 / length;
            for (int i = 0; i < length; i++) {
              covariance += (col1[i] - mean1) * (col2[i] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < length; i++) {
              sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
              sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
            }
          }
          else if (data2 is DFIntColumn) {
            DFIntColumn col2 = (DFIntColumn) data2;
            for (int i = 0; i < length; i++) {
              sum1 += col1[i];
              sum2 += col2[i];
            }
            mean1 = sum1 / length;
            mean2 = sum2 / length;
            for (int i = 0; i < length; i++) {
              covariance += (col1[i] - mean1) * (col2[i] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < length; i++) {
              sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
              sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
            }
          }
          else {
            try {
              for (int i = 0; i < length; i++) {
                sum1 += col1[i];
                sum2 += ConvertToDouble(data2[i]);
              }
              mean1 = sum1 / length;
              mean2 = sum2 / length;
              for (int i = 0; i < length; i++) {
                covariance += (col1[i] - mean1) * (ConvertToDouble(data2[i]) - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < length; i++) {
                sum1 += (col1[i] - mean1) * (col1[i] - mean1);   
                sum2 += (ConvertToDouble(data2[i]) - mean2) 
                  * (ConvertToDouble(data2[i]) - mean2);   
              }
            }
            catch (FormatException preserve) {
              throw new NMathFormatConvertException("Correlation", DOUBLE,
                preserve);
            }
          }
        }
        else {
          // A single try covers all three data2 cases, because data1 is converted element by
          // element in each of them.
          try {
            if (data2 is DFNumericColumn) {
              DFNumericColumn col2 = (DFNumericColumn) data2;
              for (int i = 0; i < length; i++) {
                sum1 += ConvertToDouble(data1[i]);
                sum2 += col2[i];
              }
              mean1 = sum1 / length;
              mean2 = sum2 / length;
              for (int i = 0; i < length; i++) {
                covariance += (ConvertToDouble(data1[i]) - mean1) 
                            * (col2[i] - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < length; i++) {
                sum1 += (ConvertToDouble(data1[i]) - mean1) 
                      * (ConvertToDouble(data1[i]) - mean1);   
                sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
              }
            }
            else if (data2 is DFIntColumn) {
              DFIntColumn col2 = (DFIntColumn) data2;
              for (int i = 0; i < length; i++) {
                sum1 += ConvertToDouble(data1[i]);
                sum2 += col2[i];
              }
              mean1 = sum1 / length;
              mean2 = sum2 / length;
              for (int i = 0; i < length; i++) {
                covariance += (ConvertToDouble(data1[i]) - mean1)
                            * (col2[i] - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < length; i++) {
                sum1 += (ConvertToDouble(data1[i]) - mean1)
                      * (ConvertToDouble(data1[i]) - mean1);   
                sum2 += (col2[i] - mean2) * (col2[i] - mean2);   
              }
            }
            else {
              for (int i = 0; i < length; i++) {
                sum1 += ConvertToDouble(data1[i]);
                sum2 += ConvertToDouble(data2[i]);
              }
              mean1 = sum1 / length;
              mean2 = sum2 / length;
              for (int i = 0; i < length; i++) {
                covariance += ((ConvertToDouble(data1[i]) - mean1) 
                               * (ConvertToDouble(data2[i]) - mean2));   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < length; i++) {
                sum1 += (ConvertToDouble(data1[i]) - mean1) 
                      * (ConvertToDouble(data1[i]) - mean1);   
                sum2 += (ConvertToDouble(data2[i]) - mean2) 
                      * (ConvertToDouble(data2[i]) - mean2);   
              }
            }
          }
          catch (FormatException preserve) {
            throw new NMathFormatConvertException("Correlation", DOUBLE,
              preserve);
          }
        }

        // All three quantities divide by N (the biased form), whatever StatsSettings.Bias says, so
        // the N's cancel in the ratio. Example: {1, 2, 3} with {2, 4, 6} gives covariance 4/3,
        // each stddev sqrt(2/3) and sqrt(8/3), and a result of 1.
        covariance /= length;
        stddev1 = Math.Sqrt(sum1 / length);
        stddev2 = Math.Sqrt(sum2 / length);

        // If either spread is zero, the product is zero and the division below would give NaN or
        // infinity, so it is rejected here. This covers constant columns such as {5, 5, 5}.
        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        result = covariance / (stddev1 * stddev2);

        return result;

      }

      /// <summary>
      /// Linear correlation of <c>DoubleVector</c> paired data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns>
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>.The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para> 
      /// <para>Only those pairs for which neither data item is Not-a-Number
      ///  (<c>double.NaN</c>)are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> have length
      ///    1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      static public double NaNCorrelation(DoubleVector data1, 
        DoubleVector data2) {

        // Only the shorter length is examined, so extra trailing elements in the longer vector are
        // ignored rather than rejected.
        int length = (data1.Length < data2.Length ? data1.Length : data2.Length);
        ArrayList indices = new ArrayList();

        // A pair is kept only if both values are non-NaN, so NaN in either input drops that index
        // from every sum, mean and spread.
        for (int i = 0; i < length; i++) {
          if (!double.IsNaN(data1[i]) && !double.IsNaN(data2[i])) {
            indices.Add(i);
          }
        }

        // The count of retained pairs, not the raw lengths, decides these errors. An all-NaN input
        // therefore fails here, even when it is long.
        if (indices.Count == 0) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has zero non-NaN pairs.");
        }

        if (indices.Count == 1) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has one non-NaN pair.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += data1[(int) indices[i]];
          sum2 += data2[(int) indices[i]];
        }

        // The means use only the retained pairs. Example: {1, NaN, 3} with {2, 5, 6} keeps indices
        // 0 and 2, so the means are 2 and 4.
        double mean1 = sum1 / indices.Count;
        double mean2 = sum2 / indices.Count;
        double sumDiffProd = 0.0;
        for (int i = 0; i < indices.Count; i++)
          sumDiffProd +=
            (data1[(int) indices[i]] - mean1) *
            (data2[(int) indices[i]] - mean2);
        // As in Correlation, this divides by the number of pairs (biased), and StatsSettings.Bias
        // is not consulted.
        double covariance = sumDiffProd / indices.Count;

        sum1 = 0;
        sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += (data1[(int) indices[i]] - mean1) *
            (data1[(int) indices[i]] - mean1);
          sum2 += (data2[(int) indices[i]] - mean2) *
            (data2[(int) indices[i]] - mean2);
        }

        double stddev1 = Math.Sqrt(sum1 / indices.Count);
        double stddev2 = Math.Sqrt(sum2 / indices.Count);

        // Zero spread among the retained pairs is rejected, even if the dropped NaN positions
        // would have varied.
        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        return covariance / (stddev1 * stddev2);

      }

      /// <summary>
      /// Linear correlation of <c>double[]</c> paired data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns> 
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>. The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para> 
      /// <para>Only those pairs for which neither data item is Not-a-Number
      ///  (<c>double.NaN</c>)are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> have length
      ///    1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      ///  <seealso cref="DoubleVector">DoubleVector</seealso>
      static public double NaNCorrelation(double[] data1, double[] data2) {

        // Only the first min(length) indices are paired, and surplus elements of the longer array
        // are ignored.
        int length = (data1.Length < data2.Length ? data1.Length : data2.Length);
        ArrayList indices = new ArrayList();

        for (int i = 0; i < length; i++) {
          // An index survives only if neither value is NaN.
          if (!double.IsNaN(data1[i]) && !double.IsNaN(data2[i])) {
            indices.Add(i);
          }
        }

        if (indices.Count == 0) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has zero non-NaN pairs.");
        }

        if (indices.Count == 1) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has one non-NaN pair.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += data1[(int) indices[i]];
          sum2 += data2[(int) indices[i]];
        }
        double mean1 = sum1 / indices.Count;
        double mean2 = sum2 / indices.Count;
        double sumDiffProd = 0.0;
        for (int i = 0; i < indices.Count; i++)
          sumDiffProd +=
            (data1[(int) indices[i]] - mean1) *
            (data2[(int) indices[i]] - mean2);
        double covariance = sumDiffProd / indices.Count;

        sum1 = 0;
        sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += (data1[(int) indices[i]] - mean1) *
            (data1[(int) indices[i]] - mean1);
          sum2 += (data2[(int) indices[i]] - mean2) *
            (data2[(int) indices[i]] - mean2);
        }
        double stddev1 = Math.Sqrt(sum1 / indices.Count);
        double stddev2 = Math.Sqrt(sum2 / indices.Count);

        // A zero product means at least one retained series is constant. The ratio would be
        // undefined, so this throws.
        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        return covariance / (stddev1 * stddev2);

      }

      /// <summary>
      /// Linear correlation of paired array data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns>
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>. The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para> 
      /// <para>Only those pairs for which neither data item is Not-a-Number
      ///  (<c>double.NaN</c>)are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> have length
      ///    1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      static public double NaNCorrelation(double[] data1, int[] data2) {

        // The shorter array sets how many pairs are examined.
        int length = (data1.Length < data2.Length ? data1.Length : data2.Length);
        ArrayList indices = new ArrayList();

        for (int i = 0; i < length; i++) {
          // Only data1 is tested because an int element cannot be NaN.
          if (!double.IsNaN(data1[i])) {
            indices.Add(i);
          }
        }

        if (indices.Count == 0) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has zero non-NaN pairs.");
        }

        if (indices.Count == 1) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has one non-NaN pair.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += data1[(int) indices[i]];
          // The int values are widened to double when added, so the sum does not wrap.
          sum2 += data2[(int) indices[i]];
        }
        double mean1 = sum1 / indices.Count;
        double mean2 = sum2 / indices.Count;
        double sumDiffProd = 0.0;
        for (int i = 0; i < indices.Count; i++)
          sumDiffProd +=
            (data1[(int) indices[i]] - mean1) *
            (data2[(int) indices[i]] - mean2);
        double covariance = sumDiffProd / indices.Count;

        sum1 = 0;
        sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += (data1[(int) indices[i]] - mean1) *
            (data1[(int) indices[i]] - mean1);
          sum2 += (data2[(int) indices[i]] - mean2) *
            (data2[(int) indices[i]] - mean2);
        }

        double stddev1 = Math.Sqrt(sum1 / indices.Count);
        double stddev2 = Math.Sqrt(sum2 / indices.Count);

        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        return covariance / (stddev1 * stddev2);

      }

      /// <summary>
      /// Linear correlation of paired array data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns>
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>.The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para>
      /// <para>Only those pairs for which neither data item is Not-a-Number
      ///  (<c>double.NaN</c>)are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> have length
      ///    1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      static public double NaNCorrelation(int[] data1, double[] data2) {

        // The shorter array sets how many pairs are examined.
        int length = (data1.Length < data2.Length ? data1.Length : data2.Length);
        ArrayList indices = new ArrayList();

        for (int i = 0; i < length; i++) {
          // Only data2 is tested because int values in data1 cannot be NaN.
          if (!double.IsNaN(data2[i])) {
            indices.Add(i);
          }
        }

        if (indices.Count == 0) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has zero non-NaN pairs.");
        }

        if (indices.Count == 1) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has one non-NaN pair.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += data1[(int) indices[i]];
          sum2 += data2[(int) indices[i]];
        }

        double mean1 = sum1 / indices.Count;
        double mean2 = sum2 / indices.Count;
        double sumDiffProd = 0.0;
        for (int i = 0; i < indices.Count; i++)
          sumDiffProd +=
            (data1[(int) indices[i]] - mean1) *
            (data2[(int) indices[i]] - mean2);
        double covariance = sumDiffProd / indices.Count;

        sum1 = 0;
        sum2 = 0;
        for (int i = 0; i < indices.Count; i++) {
          sum1 += (data1[(int) indices[i]] - mean1) *
            (data1[(int) indices[i]] - mean1);
          sum2 += (data2[(int) indices[i]] - mean2) *
            (data2[(int) indices[i]] - mean2);
        }

        double stddev1 = Math.Sqrt(sum1 / indices.Count);
        double stddev2 = Math.Sqrt(sum2 / indices.Count);

        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        return covariance / (stddev1 * stddev2);

      }

      /// <summary>
      /// Linear correlation of <see cref="IDFColumn"/> paired data.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The Linear correlation.</returns>
      /// <remarks>
      /// <para>The correlation is defined as the ratio of the bias
      /// covariance to the product of the standard deviations of the 
      /// <paramref name="data1"/> and <paramref name="data2"/>. The standard
      /// deviations are computed using bias covariance. The
      /// <see cref="StatsSettings.Bias"/> property has no effect on
      /// the behavior of this method.
      /// </para>
      /// <para>Only those pairs for which neither data item is missing
      /// are included in the calculation.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      ///  <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> have length
      ///    1.
      ///  </exception>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///     Either <paramref name="data1"/> or <paramref name="data2"/> have
      ///     standard deviation 0.
      ///  </exception>
      /// <seealso cref="Correlation(IDFColumn,IDFColumn)"/>
      static public double NaNCorrelation(IDFColumn data1, IDFColumn data2) {

        double result;

        // Columns of different lengths are not rejected here. Only the common prefix is paired.
        int length = (data1.Count < data2.Count) ? data1.Count : data2.Count;

        ArrayList indices = new ArrayList();
        for (int i = 0; i < length; i++) {
          // A pair is dropped if either column reports the cell as missing. Which cells count as
          // missing is decided by IsMissing, not by a NaN test.
          if ( !data1.IsMissing(i) && !data2.IsMissing(i) ) {
            indices.Add(i);
          }
        }

        // legitLength is the divisor for every mean, covariance and spread below.
        int legitLength = indices.Count;

        // This fails when no row has both values present, which includes two empty columns.
        if ( legitLength == 0 ) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has zero pairs without missing values.");
        }

        if ( legitLength == 1 ) {
          throw new InvalidArgumentException(
            "Data in NaNCorrelation has one non-NaN pair.");
        }

        double sum1 = 0;
        double sum2 = 0;

        double stddev1;
        double stddev2;
        double mean1; 
        double mean2;

        double covariance = 0;

        // Typed column access mirrors Correlation, but every index goes through the filtered
        // indices list, so missing rows never reach the sums.
        if (data1 is DFNumericColumn) {
          DFNumericColumn col1 = (DFNumericColumn) data1;
          if (data2 is DFNumericColumn) {
            DFNumericColumn col2 = (DFNumericColumn) data2;
            for (int i = 0; i < legitLength; i++) {
              sum1 += col1[(int) indices[i]];
              sum2 += col2[(int) indices[i]];
            }
            mean1 = sum1 / legitLength;
            mean2 = sum2 / legitLength;
            for (int i = 0; i < legitLength; i++) {
              covariance += (col1[(int) indices[i]] 
                - mean1) * (col2[(int) indices[i]] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < legitLength; i++) {
              sum1 += (col1[(int) indices[i]] 
                - mean1) * (col1[(int) indices[i]] - mean1);   
              sum2 += (col2[(int) indices[i]] 
                - mean2) * (col2[(int) indices[i]] - mean2);   
            }
          }
          else if (data2 is DFIntColumn) {
            DFIntColumn col2 = (DFIntColumn) data2;
            for (int i = 0; i < legitLength; i++) {
              sum1 += col1[(int) indices[i]];
              sum2 += col2[(int) indices[i]];
            }
            mean1 = sum1 / legitLength;
            mean2 = sum2 / legitLength;
            for (int i = 0; i < legitLength; i++) {
              covariance += (col1[(int) indices[i]] 
                - mean1) * (col2[(int) indices[i]] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < legitLength; i++) {
              sum1 += (col1[(int) indices[i]] 
                - mean1) * (col1[(int) indices[i]] - mean1);   
              sum2 += (col2[(int) indices[i]] 
                - mean2) * (col2[(int) indices[i]] - mean2);   
            }
          }
          else {
            // A FormatException from converting a non-numeric column is rewrapped with this
            // method's name.
            try {
              for (int i = 0; i < legitLength; i++) {
                sum1 += col1[(int) indices[i]];
                sum2 += ConvertToDouble(data2[(int) indices[i]]);
              }
              mean1 = sum1 / legitLength;
              mean2 = sum2 / legitLength;
              for (int i = 0; i < legitLength; i++) {
                covariance += (col1[(int) indices[i]] - mean1) 
                  * (ConvertToDouble(data2[(int) indices[i]]) - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < legitLength; i++) {
                sum1 += (col1[(int) indices[i]] - mean1) 
                        * (col1[(int) indices[i]] - mean1);   
                sum2 += (ConvertToDouble(data2[(int) indices[i]]) - mean2) 
                        * (ConvertToDouble(data2[(int) indices[i]]) - mean2);   
              }
            }
            catch (FormatException preserve) {
              throw new NMathFormatConvertException("NaNCorrelation", DOUBLE,
                preserve);
            }
          }
        }
        else if (data1 is DFIntColumn) {
          DFIntColumn col1 = (DFIntColumn) data1;
          if (data2 is DFNumericColumn) {
            DFNumericColumn col2 = (DFNumericColumn) data2;
            for (int i = 0; i < legitLength; i++) {
              sum1 += col1[(int) indices[i]];
              sum2 += col2[(int) indices[i]];
            }
            mean1 = sum1 / legitLength;
            mean2 = sum2 / legitLength;
            for (int i = 0; i < legitLength; i++) {
              covariance += (col1[(int) indices[i]] - mean1)
                * (col2[(int) indices[i]] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < legitLength; i++) {
              sum1 += (col1[(int) indices[i]] - mean1)
                * (col1[(int) indices[i]] - mean1);   
              sum2 += (col2[(int) indices[i]] - mean2)
                * (col2[(int) indices[i]] - mean2);   
            }
          }
          else if (data2 is DFIntColumn) {
            DFIntColumn col2 = (DFIntColumn) data2;
            for (int i = 0; i < legitLength; i++) {
              sum1 += col1[(int) indices[i]];
              sum2 += col2[(int) indices[i]];
            }
            mean1 = sum1 / legitLength;
            mean2 = sum2 / legitLength;
            for (int i = 0; i < legitLength; i++) {
              covariance += (col1[(int) indices[i]] 
                - mean1) * (col2[(int) indices[i]] - mean2);   
            }
            sum1 = 0;
            sum2 = 0;
            for (int i = 0; i < legitLength; i++) {
              sum1 += (col1[(int) indices[i]] 
                - mean1) * (col1[(int) indices[i]] - mean1);   
              sum2 += (col2[(int) indices[i]] 
                - mean2) * (col2[(int) indices[i]] - mean2);   
            }
          }
          else {
            try {
              for (int i = 0; i < legitLength; i++) {
                sum1 += col1[(int) indices[i]];
                sum2 += ConvertToDouble(data2[(int) indices[i]]);
              }
              mean1 = sum1 / legitLength;
              mean2 = sum2 / legitLength;
              for (int i = 0; i < legitLength; i++) {
                covariance += (col1[(int) indices[i]] - mean1)
                  * (ConvertToDouble(data2[(int) indices[i]]) - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < legitLength; i++) {
                sum1 += (col1[(int) indices[i]] - mean1) 
                  * (col1[(int) indices[i]] - mean1);   
                sum2 += (ConvertToDouble(data2[(int) indices[i]]) - mean2) 
                  * (ConvertToDouble(data2[(int) indices[i]]) - mean2);   
              }
            }
            catch (FormatException preserve) {
              throw new NMathFormatConvertException("NaNCorrelation", DOUBLE,
                preserve);
            }
          }
        }
        else {
          try {
            if (data2 is DFNumericColumn) {
              DFNumericColumn col2 = (DFNumericColumn) data2;
              for (int i = 0; i < legitLength; i++) {
                sum1 += ConvertToDouble(data1[(int) indices[i]]);
                sum2 += col2[(int) indices[i]];
              }
              mean1 = sum1 / legitLength;
              mean2 = sum2 / legitLength;
              for (int i = 0; i < legitLength; i++) {
                covariance += (ConvertToDouble(data1[(int) indices[i]]) - mean1) 
                  * (col2[(int) indices[i]] - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < legitLength; i++) {
                sum1 += (ConvertToDouble(data1[(int) indices[i]]) - mean1) 
                  * (ConvertToDouble(data1[(int) indices[i]]) - mean1);   
                sum2 += (col2[(int) indices[i]] - mean2) 
                  * (col2[(int) indices[i]] - mean2);   
              }
            }
            else if (data2 is DFIntColumn) {
              DFIntColumn col2 = (DFIntColumn) data2;
              for (int i = 0; i < legitLength; i++) {
                sum1 += ConvertToDouble(data1[(int) indices[i]]);
                sum2 += col2[(int) indices[i]];
              }
              mean1 = sum1 / legitLength;
              mean2 = sum2 / legitLength;
              for (int i = 0; i < legitLength; i++) {
                covariance += (ConvertToDouble(data1[(int) indices[i]]) - mean1)
                  * (col2[(int) indices[i]] - mean2);   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < legitLength; i++) {
                sum1 += (ConvertToDouble(data1[(int) indices[i]]) - mean1)
                  * (ConvertToDouble(data1[(int) indices[i]]) - mean1);   
                sum2 += (col2[(int) indices[i]] - mean2) 
                  * (col2[(int) indices[i]] - mean2);   
              }
            }
            else {
              for (int i = 0; i < legitLength; i++) {
                sum1 += ConvertToDouble(data1[(int) indices[i]]);
                sum2 += ConvertToDouble(data2[(int) indices[i]]);
              }
              mean1 = sum1 / legitLength;
              mean2 = sum2 / legitLength;
              for (int i = 0; i < legitLength; i++) {
                covariance += ((ConvertToDouble(data1[(int) indices[i]]) - mean1) 
                  * (ConvertToDouble(data2[(int) indices[i]]) - mean2));   
              }
              sum1 = 0;
              sum2 = 0;
              for (int i = 0; i < legitLength; i++) {
                sum1 += (ConvertToDouble(data1[(int) indices[i]]) - mean1) 
                  * (ConvertToDouble(data1[(int) indices[i]]) - mean1);   
                sum2 += (ConvertToDouble(data2[(int) indices[i]]) - mean2) 
                  * (ConvertToDouble(data2[(int) indices[i]]) - mean2);   
              }
            }
          }
          catch (FormatException preserve) {
            throw new NMathFormatConvertException("NaNCorrelation", DOUBLE,
              preserve);
          }
        }

        // All three divide by legitLength, the biased form, so the divisor cancels in the ratio.
        // Example: three rows with one missing leave legitLength = 2.
        covariance /= legitLength;
        stddev1 = Math.Sqrt(sum1 / legitLength);
        stddev2 = Math.Sqrt(sum2 / legitLength);

        // A zero product means the present values of one column are constant, and the ratio would
        // be undefined.
        if (stddev1 * stddev2 == 0) {
          throw new InvalidArgumentException(
            "One of the standard deviations is zero.");
        }

        result = covariance / (stddev1 * stddev2);

        return result;

      }
    #endregion

    // count functions
    #region count values in a column
      /// <summary>
      /// Counts the number of elements in a double vector. 
      /// </summary>
      /// <param name="data">A <see cref="Vector"/>.</param>
      /// <returns>The number of elements in the data vector.</returns>
      /// <remarks>
      /// The <see cref="StatsSettings.Missing"/> property has no effect on
      /// the behavior of this method.
      /// </remarks>
      static public int Count(DoubleVector data) {
        return data.Length;
      }

      /// <summary>
      /// Counts the number of elements in the array.
      /// </summary>
      /// <param name="data">An array.</param>
      /// <returns>The number of elements in the data array.</returns>
      /// <remarks>
      /// The <see cref="StatsSettings.Missing"/> property has no effect on
      /// the behavior of this method.
      /// </remarks>
      static public int Count(double[] data) {
        return data.Length;
      }

      /// <summary>
      /// Counts the number of elements in the array.
      /// </summary>
      /// <param name="data">An array.</param>
      /// <returns>The number of elements in the data array.</returns>
      /// <remarks>
      /// The <see cref="StatsSettings.Missing"/> property has no effect on
      /// the behavior of this method.
      /// </remarks>
      static public int Count(int[] data) {
        return data.Length;
      }

      /// <summary>
      /// Counts the number of elements in an <see cref="IDFColumn"/>.
      /// </summary>
      /// <param name="data">An <see cref="IDFColumn"/>.</param>
      /// <returns>The number of elements in the data.</returns>
      /// <remarks>
      /// The <see cref="StatsSettings.Missing"/> property has no effect on
      /// the behavior of this method.
      /// </remarks>
      static public int Count(IDFColumn data) {
        return data.Count;
      }

      /// <summary>
      /// Counts the number of non-Nan elements in a vector.
      /// </summary>
      /// <param name="data">A <see cref="Vector"/>.</param>
      /// <returns>The number of non-Nan elements in the data vector.</returns>
      public static int NaNCount(DoubleVector data) {
        // Despite its name, nanCount counts the elements that are not NaN. An empty vector returns
        // 0.
        int nanCount = 0;
        for (int i = 0; i < data.Length; i++) {
          if (!double.IsNaN(data[i])) {
            nanCount++;
          }
        }
        return nanCount;
      }

      /// <summary>
      /// Counts the number of non-NaN elements in the array.
      /// </summary>
      /// <param name="data">An array.</param>
      /// <returns>The number of non-Nan elements in the data array.</returns>
      public static int NaNCount(double[] data) {
        // This counts the non-NaN elements, so an array with no NaN returns its full length.
        int nanCount = 0;
        for (int i = 0; i < data.Length; i++) {
          if (!double.IsNaN(data[i])) {
            nanCount++;
          }
        }
        return nanCount;
      }

      /// <summary>
      /// Counts the number of elements <b>not</b> having missing values in 
      /// <see cref="IDFColumn"/>.
      /// </summary>
      /// <param name="data">An <see cref="IDFColumn"/>.</param>
      /// <returns>
      /// The number of elements <b>not</b> having missing values in the data
      /// vector.
      /// </returns>
      static public int NaNCount(IDFColumn data) {
        // This counts the cells for which IsMissing is false.
        int notMissingCount = 0;
        for (int i = 0; i < data.Count; i++) {
          if (!data.IsMissing(i)) {
            notMissingCount++;
          }
        }
        return notMissingCount;
      }
    #endregion

    #region counts of distinct values
      /// <summary>
      /// Counts the distinct values in a vector.
      /// </summary>
      /// <param name="data">A <see cref="Vector"/>.</param>
      /// <returns>
      /// An <c>IDictionary</c> whose keys are the distinct values in the
      /// vector and whose corresponding values are the number of times the
      /// value appears in the data.
      /// </returns>
      /// <remarks>
      ///  <para> <b>Note:</b> This method is only appropriate if you don't care
      /// about the actual order of the distinct values. </para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      public static IDictionary Counts(DoubleVector data) {
        // The Hashtable keys are the boxed element values, so the key order follows the hashing,
        // not the data order. Each value is an int occurrence count.
        IDictionary counts = new Hashtable();
        for (int i = 0; i < data.Length; i++) {
          int cnt = 1;
          // The first occurrence of a value is stored with a count of 1, and each later occurrence
          // overwrites the count with the count plus 1.
          if (counts.Contains(data[i])) {
            cnt = (int) counts[data[i]];
            cnt++;
            counts[data[i]] = cnt;
          }
          else {
            // Add is used only when the key is absent, so it never hits a duplicate key.
            counts.Add(data[i], cnt);
          }
        }
        return counts;
      }

      /// <summary>
      /// Counts the distinct values in an array.
      /// </summary>
      /// <param name="data">A <c>double</c> array.</param>
      /// <returns>
      /// An <c>IDictionary</c> whose keys are the distinct values in the
      /// array and whose corresponding values are the number of times the
      /// value appears in the data.
      /// </returns>
      /// <remarks>
      /// <para><b>Note:</b> This method is only appropriate if you don't care
      /// about the actual order of the distinct values.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      public static System.Collections.IDictionary Counts(double[] data) {
        System.Collections.IDictionary counts = 
          new System.Collections.Hashtable();
        for (int i = 0; i < data.Length; i++) {
          int cnt = 1;
          if (counts.Contains(data[i])) {
            cnt = (int) counts[data[i]];
            cnt++;
            counts[data[i]] = cnt;
          }
          else {
            counts.Add(data[i], cnt);
          }

        }
        return counts;
      }

      /// <summary>
      /// Counts the distinct values in an array.
      /// </summary>
      /// <param name="data">An <c>int</c> array.</param>
      /// <returns>
      /// An <c>IDictionary</c> whose keys are the distinct values in the
      /// array and whose corresponding values are the number of times the
      /// value appears in the data.
      /// </returns>
      /// <remarks>
      /// <para><b>Note:</b> This method is only appropriate if you don't care
      /// about the actual order of the distinct values.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      public static System.Collections.IDictionary Counts(int[] data) {
        System.Collections.IDictionary counts = 
          new System.Collections.Hashtable();
        for (int i = 0; i < data.Length; i++) {
          int cnt = 1;
          if (counts.Contains(data[i])) {
            cnt = (int) counts[data[i]];
            cnt++;
            counts[data[i]] = cnt;
          }
          else {
            counts.Add(data[i], cnt);
          }

        }
        return counts;
      }

      /// <summary>
      /// Counts the distinct values in an <see cref="IDFColumn"/>.
      /// </summary>
      /// <param name="data"> An <see cref="IDFColumn"/>.</param>
      /// <returns>
      /// An <c>IDictionary</c> whose keys are the distinct values in the
      /// <see cref="IDFColumn"/> and whose corresponding values are the number 
      /// of times the value appears in the data.
      /// </returns>
      /// <remarks>
      /// <para><b>Note:</b> This method is only appropriate if you don't care
      /// about the actual order of the distinct values.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      public static System.Collections.IDictionary Counts(IDFColumn data) {
        System.Collections.IDictionary counts = 
          new System.Collections.Hashtable();
        for (int i = 0; i < data.Count; i++) {
          int cnt = 1;
          // data[i] is used as an object key, so equal values count together only if their boxed
          // forms compare equal. Missing cells are counted like any other value.
          if (counts.Contains(data[i])) {
            cnt = (int) counts[data[i]];
            cnt++;
            counts[data[i]] = cnt;
          }
          else {
            counts.Add(data[i], cnt);
          }
        }
        return counts;
      }
    #endregion

    #region covariance
      /// <summary>
      /// Computes on the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> 
      /// </summary>
      /// <param name="data1">The predictive variable.</param>
      /// <param name="data2">The predicted variable.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>
      /// , <m>Data2</m> is the <paramref name="data2"/> array, <m>Data1</m> 
      /// is the <paramref name="data1"/> array, and <m>N</m> is the length of 
      /// both arrays.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public float Covariance(FloatVector data1, FloatVector data2) {
        // This delegates with the global StatsSettings.Bias, so the divisor (N or N - 1) depends
        // on that setting at call time.
        return Covariance(data1, data2, StatsSettings.Bias);
      }
      /// <summary>
      /// Computes on the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> 
      /// </summary>
      /// <param name="data1">The predictive variable.</param>
      /// <param name="data2">The predicted variable.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>
      /// , <m>Data2</m> is the <paramref name="data2"/> array, <m>Data1</m> 
      /// is the <paramref name="data1"/> array, and <m>N</m> is the length of 
      /// both arrays.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(DoubleVector data1, DoubleVector data2) {
        // The bias follows StatsSettings.Bias when this is called.
        return Covariance(data1, data2, StatsSettings.Bias);
      }
      /// <summary>
      /// Computes on the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> 
      /// </summary>
      /// <param name="data1">The predictive variable.</param>
      /// <param name="data2">The predicted variable.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>
      /// , <m>Data2</m> is the <paramref name="data2"/> array, <m>Data1</m> 
      /// is the <paramref name="data1"/> array, and <m>N</m> is the length of 
      /// both arrays.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(double[] data1, double[] data2) {
        // The bias follows StatsSettings.Bias when this is called.
        return Covariance(data1, data2, StatsSettings.Bias);
      }

      /// <summary>
      /// Computes on the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> 
      /// </summary>
      /// <param name="data1">The predictive variable.</param>
      /// <param name="data2">The predicted variable.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>
      /// , <m>Data2</m> is the <paramref name="data2"/> array, <m>Data1</m> 
      /// is the <paramref name="data1"/> array, and <m>N</m> is the length of 
      /// both arrays.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(int[] data1, int[] data2) {
        // The bias follows StatsSettings.Bias when this is called.
        return Covariance(data1, data2, StatsSettings.Bias);
      }
      /// <summary>
      /// Computes on the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> 
      /// </summary>
      /// <param name="data1">The predictive variable.</param>
      /// <param name="data2">The predicted variable.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>
      /// , <m>Data2</m> is the <paramref name="data2"/> array, <m>Data1</m> 
      /// is the <paramref name="data1"/> array, and <m>N</m> is the length of 
      /// both arrays.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property determines
      /// whether or not missing data is are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(IDFColumn data1, IDFColumn data2) {
        // This delegates with StatsSettings.Bias to an overload that takes an explicit bias type.
        return Covariance(data1, data2, StatsSettings.Bias);
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> based on those pairs for which neither value
      /// is Not-a-Number (<c>double.NaN</c>).
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of the elements
      /// of <paramref name="data2"/> of the paried indices, <m>Data2</m> is the <paramref name="data2"/>
      /// array, <m>Data1</m> is the <paramref name="data1"/> array, and <m>N</m> is the 
      /// number of pairs.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero length.
      ///  </exception>
      public static double NaNCovariance(CenterSpace.NMath.Core.DoubleVector data1, 
        CenterSpace.NMath.Core.DoubleVector data2) {
        // The NaN-skipping and the bias are handled by the three-argument overload, using the
        // current StatsSettings.Bias.
        return NaNCovariance(data1, data2, StatsSettings.Bias);
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> based on those pairs for which neither value
      /// is Not-a-Number (<c>double.NaN</c>).
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}
      /// ^{N}{Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of the elements
      /// of <paramref name="data2"/> of the paried indices, <m>Data2</m> is the <paramref name="data2"/>
      /// array, <m>Data1</m> is the <paramref name="data1"/> array, and <m>N</m> is the 
      /// number of pairs.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero length.
      ///  </exception>
      /// <seealso cref="DoubleVector">DoubleVector</seealso>
      public static double NaNCovariance(double[] data1, 
        double[] data2) {
        // This forwards with the current StatsSettings.Bias.
        return NaNCovariance(data1, data2, StatsSettings.Bias);
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and
      /// <paramref name="data2"/> based on those pairs for which neither value
      /// is Not-a-Number (<c>double.NaN</c>).
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{N}\sum_{i=1}^{N}
      /// {Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data2}</m> is the mean of the elements
      /// of <paramref name="data2"/> of the paried indices, <m>Data2</m>
      /// is the <paramref name="data2"/> column, <m>Data1</m> is the <paramref name="data1"/> column,
      /// and <m>N</m> is the number of pairs without missing values.</para> 
      /// <para>The columns must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property determines
      /// whether or not missing data is are included in the calculation.
      /// </para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      /// </exception>
      /// <seealso cref="Covariance(IDFColumn,IDFColumn)"/>
      public static double NaNCovariance(IDFColumn data1, IDFColumn data2) {
        // This forwards with the current StatsSettings.Bias.
        return NaNCovariance(data1, data2, StatsSettings.Bias);
      }
    #endregion

    #region Overloaded covariance methods with specific bias type
      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and 
      /// <paramref name="data2"/> based on the given <paramref name="type"/> of
      /// covariance.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <param name="type">The type of the covariance.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{(N-1 or N)}
      /// \sum_{i=1}^{N} {Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data1}</m> is the mean of <paramref name="data1"/>,
      /// <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>, 
      /// <m>Data1</m> is the <paramref name="data1"/> array, <m>Data2</m> is 
      /// the
      /// <paramref name="data2"/> array, and <m>N</m> is the length of both
      /// arrays.  If <paramref name="type"/> is <c>Biased</c>, the denominator
      /// is set to <m> N </m>; otherwise, to avoid underestimating, the
      /// denominator is set to <m> (N-1)</m>.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public float Covariance(FloatVector data1, FloatVector data2,
        BiasType type) {

        // The length check comes before the zero-length check, so two empty inputs pass it and are
        // then rejected as zero length.
        if (data1.Length != data2.Length) {
          throw new MismatchedSizeException("Covariance", data1.Length,
            data2.Length);
        }

        // Without this check, the means would divide by zero and produce NaN instead of an
        // exception.
        if (data1.Length == 0) {
          throw new InvalidArgumentException(
            "Data in covariance method has zero length.");
        }

        // The sums, means and products stay in float, so precision is float precision throughout,
        // unlike the double overloads.
        float sum1 = 0;
        float sum2 = 0;
        for (int i = 0; i < data1.Length; i++) {
          sum1 += data1[i];
          sum2 += data2[i];
        }

        // Both divisors equal the shared length, because the size check above guarantees
        // data1.Length == data2.Length.
        float mean1 = sum1 / data1.Length;
        float mean2 = sum2 / data2.Length;

        float sumDiffProd = 0;
        for (int i = 0; i < data1.Length; i++)
          sumDiffProd += (data1[i] - mean1)*(data2[i] - mean2);

        // Biased divides by N and any other BiasType divides by N - 1. Example: data1 = {1, 2, 3}
        // and data2 = {2, 4, 6} give sumDiffProd = 4, so Biased returns 4/3 and unbiased returns
        // 2.
        return (type == BiasType.Biased) ? (sumDiffProd/data1.Length) 
          : (sumDiffProd/(data1.Length - 1));
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and 
      /// <paramref name="data2"/> based on the given <paramref name="type"/> of
      /// covariance.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <param name="type">The type of the covariance.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{(N-1 or N)}
      /// \sum_{i=1}^{N} {Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data1}</m> is the mean of <paramref name="data1"/>,
      /// <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>, 
      /// <m>Data1</m> is the <paramref name="data1"/> array, <m>Data2</m> is 
      /// the
      /// <paramref name="data2"/> array, and <m>N</m> is the length of both
      /// arrays.  If <paramref name="type"/> is <c>Biased</c>, the denominator
      /// is set to <m> N </m>; otherwise, to avoid underestimating, the
      /// denominator is set to <m> (N-1)</m>.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(DoubleVector data1, DoubleVector data2,
        BiasType type) {

        // Unequal lengths are rejected before any summing.
        if (data1.Length != data2.Length) {
          throw new MismatchedSizeException("Covariance", data1.Length,
            data2.Length);
        }

        // This prevents a divide by zero when the means are taken.
        if (data1.Length == 0) {
          throw new InvalidArgumentException(
            "Data in covariance method has zero length.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < data1.Length; i++) {
          sum1 += data1[i];
          sum2 += data2[i];
        }

        double mean1 = sum1 / data1.Length;
        double mean2 = sum2 / data2.Length;

        double sumDiffProd = 0;
        for (int i = 0; i < data1.Length; i++)
          sumDiffProd += (data1[i] - mean1)*(data2[i] - mean2);

        // Biased divides the summed products by N and any other BiasType divides by N - 1. The N -
        // 1 path relies on the zero-length check above.
        return (type == BiasType.Biased) ? (sumDiffProd/data1.Length) 
          : (sumDiffProd/(data1.Length - 1));
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and 
      /// <paramref name="data2"/> based on the given <paramref name="type"/> of
      /// covariance.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <param name="type">The type of the covariance.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{(N-1 or N)}
      /// \sum_{i=1}^{N} {Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data1}</m> is the mean of <paramref name="data1"/>,
      /// <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>, 
      /// <m>Data1</m> is the <paramref name="data1"/> array, <m>Data2</m> is 
      /// the
      /// <paramref name="data2"/> array, and <m>N</m> is the length of both
      /// arrays.  If <paramref name="type"/> is <c>Biased</c>, the denominator
      /// is set to <m> N </m>; otherwise, to avoid underestimating, the
      /// denominator is set to <m> (N-1)</m>.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(double[] data1, double[] data2,
        BiasType type) {

        // Both arrays must be the same length so that each index forms a pair.
        if (data1.Length != data2.Length) {
          throw new MismatchedSizeException("Covariance", data1.Length,
            data2.Length);
        }

        if (data1.Length == 0) {
          throw new InvalidArgumentException(
            "Data in covariance method has zero length.");
        }

        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < data1.Length; i++) {
          sum1 += data1[i];
          sum2 += data2[i];
        }

        double mean1 = sum1 / data1.Length;
        double mean2 = sum2 / data2.Length;

        double sumDiffProd = 0;
        for (int i = 0; i < data1.Length; i++)
          sumDiffProd += (data1[i] - mean1) * (data2[i] - mean2);

        // Example: data1 = {1, 3} and data2 = {5, 1} have means 2 and 3, so sumDiffProd = (-1)(2)
        // + (1)(-2) = -4. Biased returns -2 and unbiased returns -4.
        return (type == BiasType.Biased) ? sumDiffProd / data1.Length 
          : sumDiffProd / (data1.Length - 1);
      }

      /// <summary>
      /// Computes the covariance of the paired <paramref name="data1"/> and 
      /// <paramref name="data2"/> based on the given <paramref name="type"/> of
      /// covariance.
      /// </summary>
      /// <param name="data1">The predictive data.</param>
      /// <param name="data2">The predicted data.</param>
      /// <param name="type">The type of the covariance.</param>
      /// <returns>The covariance.</returns>
      /// <remarks>
      /// <para> The covariance is defined as <m> \frac{1}{(N-1 or N)}
      /// \sum_{i=1}^{N} {Data1[i] - \overline{Data1}}{Data2[i] - \overline{Data2}}</m>
      /// where <m> \overline{Data1}</m> is the mean of <paramref name="data1"/>,
      /// <m> \overline{Data2}</m> is the mean of <paramref name="data2"/>, 
      /// <m>Data1</m> is the <paramref name="data1"/> array, <m>Data2</m> is 
      /// the
      /// <paramref name="data2"/> array, and <m>N</m> is the length of both
      /// arrays.  If <paramref name="type"/> is <c>Biased</c>, the denominator
      /// is set to <m> N </m>; otherwise, to avoid underestimating, the
      /// denominator is set to <m> (N-1)</m>.</para> 
      /// <para>The arrays must have the same length. Otherwise a
      /// <see cref="MismatchedSizeException"/> is thrown.</para>
      /// <para>The <see cref="StatsSettings.Missing"/> property has no effect
      /// on the behavior of this method.</para>
      /// </remarks>
      /// <exception cref="CenterSpace.NMath.Core.InvalidArgumentException">
      ///    <paramref name="data1"/> and <paramref name="data2"/> are zero
      ///    length.
      ///  </exception>
      static public double Covariance(int[] data1, int[] data2,
        BiasType type) {

        // Both arrays must be the same length so that each index forms a pair.
        if (data1.Length != data2.Length) {
          throw new MismatchedSizeException("Covariance", data1.Length,
            data2.Length);
        }

        // Empty input would make the means divide by zero.
        if (data1.Length == 0) {
          throw new InvalidArgumentException(
            "Data in covariance method has zero length.");
        }

        // The int inputs are summed into doubles, so the totals do not wrap at int.MaxValue the
        // way an int accumulator would.
        double sum1 = 0;
        double sum2 = 0;
        for (int i = 0; i < data1.Length; i++) {
          sum1 += data1[i];
          sum2 += data2[i];
        }

        double mean1 = sum1 / data1.Length;
        double mean2 = sum2 / data2.Length;

        double sumDiffProd = 0;
        // Each int element minus the double mean is evaluated in double, so the products carry
        // fractional deviations.
        for (int i = 0; i < data1.Length; i++)
          sumDiffProd += (data1[i] - mean1) * (data2[i] - mean2);

        return (type == BiasType.Biased) ? sumDiffProd / data1.Length 
          : sumDiffProd / (data1.Length - 1);
      }
    #endregion


  }
}
