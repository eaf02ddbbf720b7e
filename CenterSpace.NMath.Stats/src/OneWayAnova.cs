using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats {
   /// <summary>
   /// Provides methods for performing a one-way analysis of variance.
   /// </summary>
   /// <remarks>
   /// <para>
   /// One-way analysis of variance (ANOVA) is essentially a generalization
   /// of the two sample t-test. With ANOVA we can test whether 
   /// two or more sample populations have the same mean. This generalization 
   /// is important because an ordinary a priori assumption of experimental research is the
   /// hypothesis of no difference; if the null hypothesis
   /// is rejected, we cannot say which data set is different from the rest,
   /// but only that one of them is. To determine which data set is different,
   /// different tests are used which are designed to provide that information,
   /// with different levels of certainty. </para>
   /// 
   /// <para>
   /// These tests are known as Post-Hoc tests, including
   /// Tukey's test (which handles cases where the number of samples in each population is the same), Fisher's
   /// least significance test, among others. Compare the means with each other
   /// using a bidirectional t-test. With normally distributed means sharing
   /// equal variance, the two means in a t-test are compared by taking the
   /// square root of the mean difference divided by the pooled variance for
   /// those mean's samples, each multiplied by its appropriate degrees of
   /// freedom. This is a pretty fancy way of doing a t-test, but it is actually the same idea as looking an
   /// area
   /// on a Normal distribution worksheet.
   /// </para>
   /// 
   /// <para>
   /// Models a one-way analysis of variance on a set of core matrices which correspond
   /// to some data collected classified according to one factor.
   /// The data is supposed to be, but does not have to be, normally distributed.
   /// Here is an example: three sets of test results
   /// are taken on three different therapy types.
   /// </para>
   /// 
   /// <para><b>Our Sets of Treatment Results (shown in data matrix form below)</b></para>
   /// 
   /// <para>
   /// <list type="bullet">
   /// <item> SET 1 | X1 X2 X3 </item><item> SET 2 | X4 X5 X6 </item><item> SET 3 | X7 X8 X9 </item></list>
   /// </para>
   /// 
   /// 
   /// 
   /// <para>
   /// In the model below:
   /// Xij = &#956; + Ai + eij,
   /// the &#956; (mu) represents the grand mean of all of the treatments,
   /// and Ai, sometimes called a "treatment effect" is the likelihood that
   /// A measure would measure a certain value. <br/>
   /// </para>
   /// 
   /// 
   /// <para>
   /// For more info on hypothesis testing, see <a href="http://www.itl.nist.gov/div898/handbook/eda/section3/eda359.htm">NIST
   /// Website on Hypothesis Testing</a>.
   /// </para>
   /// 
   /// <para>
   /// For more formulas and an easier-to-read writeup of the ideology of ANOVA, see <a
   /// href="http://en.wikipedia.org/wiki/ANOVA">the
   /// Wikipedia page on ANOVA</a>.
   /// </para>
   /// 
   /// <para><b>ANOVA Assumptions</b></para>
   /// <para>The followiong assumptions are possibly violated by
   /// one-way ANOVA</para>
   /// <list type="bullet">
   /// <item><term><b>Independence</b> - The data must be independent in each sample
   /// set and among the sample sets.</term></item>
   /// 
   /// <item><term><b>Normality</b> - Variation within the results should be 
   /// normally distributed, at least more so than 
   /// resembling any other distribution scheme. This is the same assumption that is made
   /// in regression, that residuals are normally distributed.
   /// </term></item>
   /// 
   /// <item><term><b>Homogeneity                                                                          
   /// of Variances</b> - &#963;<sub>1</sub> 2 = &#963;<sub>2</sub> 2 = ... = &#963;<sub>n</sub> 2, in 
   /// other words, all of the variances for the given populations should be (roughly) 
   /// equal. This is sometimes a difficult assumption to accurately examine, as the 
   /// data set may be so small that tests' assignment of homogeneity by chance is 
   /// very poor. As a result of such a small data set, it may be a worthwhile decision 
   /// to just assume that the variances are homogenous and not bother with the tests. These are the
   /// two most common:
   /// <list type="bullet">
   /// <item> Levene's Test - Gives a F-test based solution to the problem. 
   /// This method is said to be the most robust (accept the null hypothesis...), 
   /// but it accepts the null hypothesis pretty frequently. This seems ideal, because 
   /// it means that the deviation that we can expect will probably not affect the results
   /// much.
   /// </item>
   /// <item> Bartlett's Test</item></list>
   /// </term>
   /// </item>
   /// </list>
   /// 
   /// <para><b> See</b></para>
   /// 
   /// <para><a href="http://www.itl.nist.gov/div898/handbook/prc/section4/prc43.htm">NIST Website on Box-Cox Test, Bartlett,
   /// Levene and Anova</a></para>
   /// 
   /// </remarks>
   [Serializable]
   public class OneWayAnova : ICloneable {

      //
      // Constructor(s)
      //

      /// <summary>
      /// Creates a OneWayAnova.
      /// </summary>
      public OneWayAnova() {
         // Every constructor chains here, so anovaTable_ is never null when the SetData overloads
         // write into it.
         anovaTable_ = new OneWayAnovaTable();
      }

      /// <summary>
      /// Creates and sets data the one-way analysis of variance based on given data.
      /// </summary>
      /// <remarks>
      /// <para>
      /// Each vector holds the values of one sample set.
      /// Thus, n vectors give n sample sets.
      /// </para>
      /// 
      /// <para>
      /// Each vector could have different amounts of values, as is common
      /// in ANOVAs, but NaN's should be used for vectors which are smaller than
      /// other vectors in order to show that those samples do not exist.
      /// </para>
      /// </remarks>
      /// <param name="data">The data to model the one-way analysis of variance.</param>
      public OneWayAnova(DoubleVector[] data)
         : this() {
         SetData(data);
      }

      /// <summary>
      /// Creates and sets data the one-way analysis of variance based on given data.
      /// </summary>
      /// <remarks>
      /// <para>
      /// Each column in the matrix holds the values of one sample set.
      /// </para>
      /// </remarks>
      /// <param name="data">The data to model the one-way analysis of variance.</param>
      public OneWayAnova(DoubleMatrix data)
         : this() {
         SetData(data);
      }

      /// <summary>
      /// Creates and sets data the one-way analysis of variance based on given data.
      /// </summary>
      /// <remarks>
      /// <para>
      /// The groupColumn is the index of the column from which to take the
      /// the factor which will classify this data according to what sample
      /// each value belongs.
      /// </para>
      /// 
      /// <para>
      /// The dataColumn is the index of the column from which the data will be 
      /// taken to classify into sample sets.  This should be a double column, also
      /// known as a <see cref="DFDoubleColumn"/>.
      /// </para>
      /// 
      /// </remarks>
      /// <param name="data">DataFrame that contains the values and factors.</param>
      /// <param name="groupColumn">Index of the factor column.</param>
      /// <param name="dataColumn">Index of the data to ANOVAize column.</param>
      public OneWayAnova(DataFrame data, int groupColumn, int dataColumn)
         : this() {
         SetData(data, groupColumn, dataColumn);
      }

      #region Public Properties

      /// <summary>
      /// Gets the model's anova table.
      /// </summary>
      public OneWayAnovaTable AnovaTable {
         get { return anovaTable_; }
      }

      /// <summary>
      /// Gets the model's grand mean.
      /// </summary>
      public double GrandMean {
         get { return grandMean_; }
      }

      /// <summary>
      /// Gets the model's group means.
      /// </summary>
      public DoubleVector GroupMeans {
         get { return groupMeans_; }
      }

      /// <summary>
      /// Gets the model's group sizes.
      /// </summary>
      public int[] GroupSizes {
         get { return groupSizes_; }
      }

      /// <summary>
      /// Gets the parameter names for the ANOVA groups.
      /// </summary>
      /// <remarks>
      /// If the ANOVA groups are in a DataFrame, factor names are returned in the same
      /// order the appear in the factor. Otherwise, arbitrary names are returned.
      /// </remarks>
      public object[] GroupNames {
         get { return groupNames_; }
      }

      #endregion
      #region Public Methods

      //
      // One Way Anova methods
      //

      /// <summary>
      /// Models a one-way analysis of variance given data in the form of one vector
      /// per factor.
      /// </summary>
      /// <param name="data">The data to model an one-way analysis of variance.</param>
      public void SetData(DoubleVector[] data) {
         // Group names are created before the statistics, so names and groups share the same index
         // order.
         MakeGroupNames(data.Length);
         ComputeWithDataVectors(data);
      }

      /// <summary>
      /// Models a one-way analysis of variance given data in the form of a matrix
      /// where each column contains data for another factor.
      /// </summary>
      /// <param name="data">The data to model an one-way analysis of variance.</param>
      public void SetData(DoubleMatrix data) {
         DoubleVector[] dataVectors;
         // Each matrix column becomes one group, so every group has the same length; NaN entries
         // mark missing samples.
         dataVectors = MakeDataVectors(data);
         MakeGroupNames(dataVectors.Length);
         ComputeWithDataVectors(dataVectors);
      }

      /// <summary>
      /// Models a one-way analysis of variance given data in the form of a DataFrame.
      /// </summary>
      /// <remarks>
      /// <para>
      /// The groupColumn is the index of the column from which to take the
      /// the factor which will classify this data according to what sample
      /// each value belongs.
      /// </para>
      /// 
      /// <para>
      /// The dataColumn is the index of the column from which the data will be 
      /// taken to classify into sample sets.  This should be a double column, also
      /// known as a <see cref="DFDoubleColumn"/>.
      /// </para>
      /// 
      /// </remarks>
      /// <param name="data">The DataFrame which contains the values and factors.</param>
      /// <param name="groupColumn">The index of the factor column.</param>
      /// <param name="dataColumn">The index of the data column.</param>
      public void SetData(DataFrame data, int groupColumn, int dataColumn) {
         DoubleVector[] dataVectors;
         dataVectors = MakeDataVectors(data, groupColumn, dataColumn);
         // Names come from the same factor used to split the data, so names and data vectors
         // follow the factor's level order.
         MakeGroupNames(data, groupColumn);
         ComputeWithDataVectors(dataVectors);
      }

      /// <summary>
      /// Returns the model's group mean for a specific sample set, with
      /// the sample set specified by group number.
      /// </summary>
      /// <param name="groupNum">The group number to retrieve the group mean.</param>
      /// <returns>The model's group mean for the given sample set.</returns>
      public double GetGroupMean(int groupNum) {
         return groupMeans_[groupNum];
      }

      /// <summary>
      /// Returns the model's group mean for a specific sample set, with
      /// the sample set specified by the group name.
      /// </summary>
      /// <remarks>
      /// <para>
      /// If we are using a DataFrame Factor, dataFrame.GetFactor(index).Levels
      /// is a good way to find such names.
      /// </para>
      /// <para>
      /// The order in which groups appear in the group names array is the same
      /// order in which the levels appear in the DataFrame Factor object
      /// represented in the DataFrame itself.
      /// </para>
      /// <para>
      /// If we created this ANOVA by way of a doublevector array or matrix, the
      /// group names are <c>Group_</c> followed by the number of the group.
      /// </para>
      /// </remarks>
      /// <param name="groupName">The group name to retrieve the sample set.</param>
      /// <returns>The model's group mean for the sample set specified.</returns>
      public double GetGroupMean(object groupName) {
         // Matching uses object.Equals, so the key must equal a level value itself, such as the
         // "Group_0" string for vector or matrix input.
         int groupNum = Array.IndexOf<object>(groupNames_, groupName);
         if (groupNum < 0) {
            throw new InvalidArgumentException("Could not find group " + groupName + " in OneWayAnova");
         }
         return groupMeans_[groupNum];
      }

      /// <summary>
      /// Returns the model's group size for a specific sample set, with
      /// the sample set specified by group number.
      /// </summary>
      /// <param name="groupNum">The group number to retrieve the group size.</param>
      /// <returns>The model's group size for the given sample set.</returns>
      public int GetGroupSize(int groupNum) {
         return groupSizes_[groupNum];
      }

      /// <summary>
      /// Returns the model's group size for a specific sample set, with
      /// the sample set specified by the group name.
      /// </summary>
      /// <remarks>
      /// <para>
      /// If we are using a DataFrame Factor, dataFrame.GetFactor(index).Levels
      /// is a good way to find such names.
      /// </para>
      /// <para>
      /// The order in which groups appear in the group names array is the same
      /// order in which the levels appear in the DataFrame Factor object
      /// represented in the DataFrame itself.
      /// </para>
      /// <para>
      /// If we created this ANOVA by way of a doublevector array or matrix, the
      /// group names are <c>Group_</c> followed by the number of the group.
      /// </para>
      /// </remarks>
      /// <param name="groupName">The name of the group to retrieve the size of.</param>
      /// <returns>The model's group size for the sample set specified.</returns>
      public int GetGroupSize(object groupName) {
         int groupNum = Array.IndexOf<object>(groupNames_, groupName);
         if (groupNum < 0) {
            throw new InvalidArgumentException("Could not find group " + groupName + " in OneWayAnova");
         }
         return groupSizes_[groupNum];
      }

      /// <summary>
      /// A query to return a critical F-value. 
      /// This method accesses the distribution set in the AnovaTable
      /// created from modelling process and returns a critical value.
      /// </summary>
      /// <param name="alpha">Level of certainty needed in the critical value.</param>
      /// <returns>The critical F value for a given level of certainty.</returns>
      public double FStatisticCriticalValue(double alpha) {
         // locate the F distribution
         FDistribution fdist = new FDistribution(anovaTable_.DegreesOfFreedomBetween,
                                                 anovaTable_.DegreesOfFreedomWithin);

         // locate the F critical value
         return fdist.InverseCDF(1.0 - alpha);
      }

      #endregion

      #region Clone methods

      /// <summary>
      /// Creates a copy of this object.
      /// </summary>
      /// <returns>A copy of this object.</returns>
      public object Clone() {

         // Goes through the public constructor, which creates a fresh table; it is replaced at
         // once by a copy of this one.
         OneWayAnova clone = new OneWayAnova();
         clone.anovaTable_ = (OneWayAnovaTable)anovaTable_.Clone();
         clone.grandMean_ = grandMean_;
         // groupMeans_ is cloned without a null check, unlike sizes and names, so cloning before
         // any SetData call throws.
         clone.groupMeans_ = (DoubleVector)groupMeans_.Clone();
         if (groupSizes_ != null) {
            clone.groupSizes_ = new int[groupSizes_.Length];
            Array.Copy(groupSizes_, clone.groupSizes_, groupSizes_.Length);
         }
         if (groupNames_ != null) {
            clone.groupNames_ = new Object[groupNames_.Length];
            Array.Copy(groupNames_, clone.groupNames_, groupNames_.Length);
         }
         return clone;
      }
      #endregion
      #region ToString

      /// <summary>
      /// Gets a string representation of this object.
      /// </summary>
      /// <returns>String representation of the <see cref="AnovaTable"/>.</returns>
      public override string ToString() {
         return anovaTable_.ToString();
      }
      #endregion

      #region Private Methods

      private void ComputeWithDataVectors(DoubleVector[] data) {
         // initialize group data
         groupMeans_ = new DoubleVector(data.Length);
         // NaN values are skipped throughout, so group sizes and the total count only include real
         // samples.
         groupSizes_ = new int[data.Length];
         grandMean_ = 0.0;
         int total = 0;
         for (int groupNum = 0; groupNum < data.Length; groupNum++) {
            // process one group
            groupMeans_[groupNum] = NMathFunctions.NaNMean(data[groupNum]);
            groupSizes_[groupNum] = StatsFunctions.NaNCount(data[groupNum]);
            for (int i = 0; i < data[groupNum].Length; i++) {
               if (!Double.IsNaN(data[groupNum][i])) {
                  grandMean_ += data[groupNum][i];
                  total++;
               }
            }
         }
         // calculate grand mean
         grandMean_ /= total;

         // initialize our model's ANOVA table
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.BetweenGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.DegressOfFreedomColName)] =
            data.Length - 1;
         // Within-groups degrees of freedom are N - k. For example, 9 values in 3 groups give 6.
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.WithinGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.DegressOfFreedomColName)] =
            total - data.Length;

         // compute sum of squares for model
         ComputeSSB();

         // compute sum of squares for error
         ComputeSSE(data);

         // compute mean squares
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.BetweenGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.MeanSquareColName)] =
            (double)anovaTable_.SumOfSquaresBetween / anovaTable_.DegreesOfFreedomBetween;
         // Mean squares read the degrees of freedom and sums of squares written above, so these
         // writes come after those steps.
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.WithinGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.MeanSquareColName)] =
            (double)anovaTable_.SumOfSquaresWithin / anovaTable_.DegreesOfFreedomWithin;

         // compute F-Statistic
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.BetweenGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.FstatisticColName)] =
            (double)anovaTable_.MeanSquareBetween / anovaTable_.MeanSquareWithin;

         // compute the p-value
         FDistribution f = new FDistribution(anovaTable_.DegreesOfFreedomBetween, anovaTable_.DegreesOfFreedomWithin);
         // The p-value is the upper tail probability of the F statistic written just above.
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.BetweenGroupsRowKey),
             anovaTable_.IndexOfColumn(OneWayAnovaTable.PvalueColName)] =
            1 - f.CDF(anovaTable_.FStatistic);

         //compute total
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.TotalRowKey),
            anovaTable_.IndexOfColumn(OneWayAnovaTable.DegressOfFreedomColName)] = 
            anovaTable_.DegreesOfFreedomBetween + anovaTable_.DegreesOfFreedomWithin;
         // Total sum of squares is SSB + SSW, and total degrees of freedom is (k - 1) + (N - k) =
         // N - 1.
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.TotalRowKey),
            anovaTable_.IndexOfColumn(OneWayAnovaTable.SumOfSquaresColName)] =
            anovaTable_.SumOfSquaresBetween + anovaTable_.SumOfSquaresWithin;
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.TotalRowKey),
            anovaTable_.IndexOfColumn(OneWayAnovaTable.MeanSquareColName)] =
            (double)anovaTable_.SumOfSquaresTotal / anovaTable_.DegreesOfFreedomTotal;
      }


      private DoubleVector[] MakeDataVectors(DataFrame data, int groupColumn, int dataColumn) {
         Factor groupFactor = data.GetFactor(groupColumn);
         Subset[] groupings = Subset.GetGroupings(groupFactor);
         DoubleVector[] dataVectors = new DoubleVector[groupFactor.NumberOfLevels];
         for (int group = 0; group < groupFactor.NumberOfLevels; group++) {
            // Values are taken in the row order of each group's subset, and the vector follows the
            // factor's level order.
            dataVectors[group] = data[dataColumn, groupings[group]].ToDoubleVector();
         }
         return dataVectors;
      }

      private DoubleVector[] MakeDataVectors(DoubleMatrix data) {
         DoubleVector[] dataVectors = new DoubleVector[data.Cols];
         for (int group = 0; group < data.Cols; group++) {
            dataVectors[group] = data.Col(group);
         }
         return dataVectors;
      }

      private void MakeGroupNames(int numGroups) {
         groupNames_ = new string[numGroups];
         for (int i = 0; i < numGroups; i++) {
            // Produces names such as Group_0, Group_1 and so on, which GetGroupMean(object) then
            // looks up.
            groupNames_[i] = GroupNamePrefix + i;
         }
      }

      private void MakeGroupNames(DataFrame data, int groupColumn) {
         Factor factor = data.GetFactor(groupColumn);
         groupNames_ = new object[factor.Levels.Length];
         // Copies the level objects into a new array, so later changes to this array do not reach
         // the factor.
         Array.Copy(factor.Levels, groupNames_, factor.Levels.Length);
      }

      // Computes the sum of squares between and adds it to the anova
      // table.
      private void ComputeSSB() {
         double sumOfSquares = 0.0;
         double diff;
         double squaredDiff;
         for (int groupNum = 0; groupNum < groupMeans_.Length; groupNum++) {
            diff = groupMeans_[groupNum] - grandMean_;
            squaredDiff = diff * diff;
            // Each squared deviation is weighted by its group's non-NaN count, which gives the
            // between-groups sum of squares.
            sumOfSquares += groupSizes_[groupNum] * squaredDiff;
         }
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.BetweenGroupsRowKey),
                     anovaTable_.IndexOfColumn(OneWayAnovaTable.SumOfSquaresColName)] =
             sumOfSquares;
      }

      // Computes the sum of squares within and adds it to the anova
      // table.
      private void ComputeSSE(DoubleVector[] table) {
         double sumOfSquares = 0.0;
         double diff;
         for (int groupNum = 0; groupNum < table.Length; groupNum++) {
            double squaredDiffForGroup = 0.0;
            for (int i = 0; i < table[groupNum].Length; i++) {
               // NaN entries are skipped, matching how the group means and sizes were counted.
               if (!Double.IsNaN(table[groupNum][i])) {
                  diff = table[groupNum][i] - groupMeans_[groupNum];
                  squaredDiffForGroup += diff * diff;
               }
            }
            sumOfSquares += squaredDiffForGroup;
         }
         anovaTable_[anovaTable_.IndexOfKey(OneWayAnovaTable.WithinGroupsRowKey),
                     anovaTable_.IndexOfColumn(OneWayAnovaTable.SumOfSquaresColName)] =
             sumOfSquares;
      }
      #endregion


      //
      // Fields
      //
      #region Fields

      private static readonly string GroupNamePrefix = "Group_";

      /// <summary>
      /// The grand mean of the set of means.
      /// </summary>
      private double grandMean_;

      /// <summary>
      /// The mean of each group.
      /// </summary>
      private DoubleVector groupMeans_;

      /// <summary>
      /// The number of items in each group.
      /// </summary>
      private int[] groupSizes_;

      /// <summary>
      /// The names of each group.
      /// </summary>
      private object[] groupNames_;

      /// <summary>
      /// The quasi anova table.
      /// </summary>
      private OneWayAnovaTable anovaTable_;
      #endregion

      #region Serialization Constants

      private const string grandMeanName_ = "grandMean";
      private const string meansName_ = "means";
      private const string sizesName_ = "sizes";
      private const string groupNamesName_ = "groupNames";
      private const string anovaTableName_ = "anovaTable";

      #endregion
   }

}
