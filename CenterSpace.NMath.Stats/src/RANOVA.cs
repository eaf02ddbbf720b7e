using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  // =====================================================================
  /// <summary>
  /// Summarizes a two-way repeated measures Analysis of Variance (ANOVA) .
  /// </summary>
  /// <remarks>
  /// <para> 
  /// There are many widely accepted analysis of variance models
  /// used to draw statistical inferences about multilevel,
  /// categorical datasets. A repeated measures ANOVA model, also
  /// known as a within-subjects or randomized block design, uses
  /// multiple measurements of a dependent variable for each
  /// subject. This is in contrast to a standard ANOVA model, which
  /// compares the affect of different treatments on disjoint
  /// control groups without subjects.
  /// </para>
  /// <para>
  /// Two-way repeated measures ANOVA models consider the effect
  /// each of two factors has on a dependent variable. A factor is a
  /// variable with a limited number of values, or levels. Every
  /// factor level is applied to each subject one or more times. The
  /// effects of the factor level pairings are of interest.
  /// </para>
  /// <para>
  /// <see cref="TwoWayRanova"/> contains public methods for working
  /// with repeated measures (within-subjects) models.
  /// </para>
  /// </remarks>
  [Serializable]
  public class TwoWayRanovaTwo : TwoWayAnova, ICloneable
  {
    // ---------------------------------------------------------------
    #region Fields

    int numSubjectDummyVars_;
    int subjectCol_;
    int factorAssCol_;
    int factorASubjSScol_;
    int factorBssCol_;
    int factorBSubjSScol_;
    int factorInteractionCol_;
    AnovaRegressionSubjectParam[] subjectParameters_;

    #endregion // Fields

    /// <summary>
    /// Creates a new <see cref="TwoWayRanova" /> instance.
    /// </summary>
    /// <param name="data">A <c>DataFrame</c> containing the
    /// periment data to be analyzed. The <c>DataFrame</c> must
    /// contain at least 3 columns, one for each level of the first
    /// factor, one for each level of the second factor, and one
    /// for the experiment data.</param>
    /// <param name="factorAcolIndex">The index of the column of
    /// <paramref name="data" /> holding the entries of the first
    /// factor.</param>
    /// <param name="factorBcolIndex">The index of the column of
    /// <paramref name="data" /> holding the entries of the second
    /// factor.</param>
    /// <param name="dataColIndex">The index of the column of
    /// <paramref name="data" /> holding the experiment
    /// data.</param>
    /// <remarks>
    /// <para>
    /// Each line of <paramref name="data" /> represents an
    /// experimental observation. Each field contains information
    /// about the observation, such as which levels of the factors
    /// were used to generate the observation.</para>
    /// <para> The data in <paramref name="data" /> must satisfy
    /// balance and regularity assumptions: The number of
    /// observations any factor level appears with must be the
    /// same. Also, every factor level must occur with every level of
    /// the other factor, i.e., there can be no missing cells. Note,
    /// however, that some individuals (e.g., human subjects) may be
    /// missing factor level combinations or appear more than once
    /// with the same factor level combination.
    /// </para>
    /// <para>
    /// Let us say there were <c>3</c> levels of the first factor,
    /// <c>4</c> levels of the second factor. Then each individual must appear with
    /// each of the <c>12</c> factor level combinations. We call such a group
    /// of observations a "cell". If due to missing data some individuals do not
    /// appear with each of the factor level combinations 12 times, we have to discard
    /// some data in order to create balanced number of observations per cell for all
    /// cells involved.</para>
    /// </remarks>
    public TwoWayRanovaTwo(DataFrame data, int factorAcolIndex,
                           int factorBcolIndex, int dataColIndex)
      : base(data, factorAcolIndex, factorBcolIndex, dataColIndex)
    {
    }

    /// <summary>
    /// Creates a new <see cref="TwoWayRanova" /> instance.
    /// </summary>
    protected TwoWayRanovaTwo()
    {
    }

    // ---------------------------------------------------------------
    #region Public methods

    /// <summary>
    /// Gets the ANOVA table for the F test.
    /// </summary>
    public TwoWayRanovaTwoTable RanovaTable
    {
      get { return (TwoWayRanovaTwoTable)anovaTable_; }
    }


    /// <summary>
    /// The parameters for subject effects of two-way repeated measures ANOVA
    /// </summary>
    public AnovaRegressionSubjectParam[] RegressionSubjectParameters
    {
      get
      {
        // Built on first read and cached, so later reads return the same array.
        if (subjectParameters_ == null)
        {
          // store it the first time
          int subjectParamLength = numSubjectDummyVars_*
            ((factorA_.NumberOfLevels - 1) +
            (factorB_.NumberOfLevels - 1));
          subjectParameters_ = new AnovaRegressionSubjectParam[
            subjectParamLength];
          object l;
          // The +1 offset matches the offset used for every parameter sums-of-squares slice in
          // this class, including the factor, interaction and subject slices.
          int col = factorASubjSScol_ + 1;
          int i = 0; // counter subject parameters
          // The last level is skipped because effect coding stores it as -1 in every level column,
          // so it has no parameter of its own.
          for (int level = 0; level < factorA_.NumberOfLevels - 1; level++)
          {
            l = factorA_.Levels[level];
            for (int j = 0; j < numSubjectDummyVars_; j++)
            {
              // Parameters are stored A block first, then B block, level by level, with the
              // subject dummies innermost. This is the same order as the columns in the regression
              // matrix.
              subjectParameters_[i++] = new AnovaRegressionSubjectParam(
                lr_, col, parameterSumsOfSquares_[col],
                j, factorA_.Name, l, 1);
              col = col + 1;
            }
          }

          // Factor B subject columns do not follow on from the A ones, so the column index
          // restarts from its own recorded offset.
          col = factorBSubjSScol_ + 1;

          for (int level = 0; level < factorB_.NumberOfLevels - 1; level++)
          {
            l = factorB_.Levels[level];
            for (int j = 0; j < numSubjectDummyVars_; j++)
            {
              subjectParameters_[i++] = new AnovaRegressionSubjectParam(
                lr_, col, parameterSumsOfSquares_[col],
                j, factorB_.Name, l, 1);
              col = col + 1;
            }
          }
        }
        return subjectParameters_;
      } // end get
    }

    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of this <see cref="TwoWayRanova" /> object.
    /// </summary>
    /// <returns>A deep copy of this <see cref="TwoWayRanova" /> object.</returns>
    public override object Clone()
    {
      // The stored column offsets are copied before CreateAnovaTable runs, because the table
      // slices are computed from them.
      TwoWayRanovaTwo rAnovaClone = new TwoWayRanovaTwo();

      // The clone gets its own regression matrix, regression, factors and regression ANOVA.
      // Observations, cells and parameter sums of squares are reference assignments, so those
      // objects are shared with this instance.
      rAnovaClone.regressionMatrix_ = (DoubleMatrix)regressionMatrix_.Clone();
      rAnovaClone.observations_ = observations_;
      rAnovaClone.lr_ = (LinearRegression)base.lr_.Clone();
      rAnovaClone.cells_ = new DFNumericColumn[cells_.GetLength(0),
                       cells_.GetLength(1)];
      for (int i = 0; i < cells_.GetLength(0); ++i)
        for (int j = 0; j < cells_.GetLength(1); ++j)
          rAnovaClone.cells_[i, j] = cells_[i, j];
      rAnovaClone.factorA_ = (Factor)factorA_.Clone();
      rAnovaClone.factorB_ = (Factor)factorB_.Clone();
      rAnovaClone.lrAnova_ = (LinearRegressionAnova)lrAnova_.Clone();
      rAnovaClone.parameterSumsOfSquares_ = parameterSumsOfSquares_;
      rAnovaClone.numSubjectDummyVars_ = numSubjectDummyVars_;
      rAnovaClone.subjectCol_ = subjectCol_;
      rAnovaClone.factorAssCol_ = factorAssCol_;
      rAnovaClone.factorASubjSScol_ = factorASubjSScol_;
      rAnovaClone.factorBssCol_ = factorBssCol_;
      rAnovaClone.factorBSubjSScol_ = factorBSubjSScol_;
      rAnovaClone.factorInteractionCol_ = factorInteractionCol_;
      rAnovaClone.CreateAnovaTable();
      subjectParameters_ = null;

      return rAnovaClone;
    }

    #endregion

    #endregion //Public Methods

    // -----------------------------------------------------------------
    #region Protected Methods

    /// <summary>
    /// Fills in the regression matrix with 0, 1 and -1 coded parameters.
    /// <seealso cref="TwoWayAnova.GetRegressionMatrix" />.
    /// </summary>
    protected override void FillInRegressionMatrix(DataFrame data,
      int factorAColIndex, int factorBColIndex, int dataColIndex)
    {
      // N = the number of observations in a group in cells
      int N = cells_[0, 0].Count;

      // No. of subjects
      numSubjectDummyVars_ = N - 1;

      // n = numberOfLevels-1,
      int n = factorA_.Levels.Length - 1;
      // n and m are the numbers of effect-coded columns per factor: one fewer than the number of
      // levels.
      int m = factorB_.Levels.Length - 1;

      int numRows = data.Rows;

      // Count the number of regression variables:
      // N-1 for subjects
      // n + n(N-1) for factorA
      // m + m(N-1) for factorB
      // mn for the interactions
      int numCols = numSubjectDummyVars_ +
        (n * (1 + numSubjectDummyVars_)) +
        (m * (1 + numSubjectDummyVars_)) +
        (m * n);

      regressionMatrix_ = new DoubleMatrix(numRows, numCols);
      observations_ = new DoubleVector(numRows);

      // i restarts in every cell and serves as the subject index within that cell.
      int i = 0;  // indexes rows in regressionMatrix_

      int row = 0;
      int col = 0;
      // Fill in the variables for observing the first column factor,
      // columns factor and interaction effects.
      for (int k = 0; k < factorA_.NumberOfLevels; ++k)
      {
        for (int d = 0; d < factorB_.NumberOfLevels; ++d)
        {
          // observations for level1 and level2 combination
          i = 0;
          for (int j = 0; j < cells_[k, d].Count; ++j)
          {
            // The column offsets below are reassigned on every row to the same values. They are
            // the same for every row because the layout is fixed.
            col = 0;
            //store column for subject variables
            subjectCol_ = col;

            // 1 column for each subject minus one, for N-1 of N subjects
            for (int subject = 0; subject < numSubjectDummyVars_; ++subject)
            {
              // The last subject (i == N-1) is effect coded as -1 in every subject column. In a
              // cell with more than N observations, the observations past N get 0 in every subject
              // column.
              if (i == numSubjectDummyVars_)
              {
                regressionMatrix_[row, col] = -1;
              }
              else if (i == subject)
              {
                regressionMatrix_[row, col] = 1;
              }
              else
              {
                regressionMatrix_[row, col] = 0;
              }
              ++col;
            } // end for (int Subject...
            // store column for factor A
            factorAssCol_ = col;

            // 1 column for each level of factor A minus 1
            for (int level = 0; level < n; ++level)
            {
              // Effect coding for A: a 1 in the column of its level, and the last level is -1
              // across all n columns.
              if (k == level)
              {
                regressionMatrix_[row, col] = 1;
              }
              else if (k == factorA_.NumberOfLevels - 1)
              {
                regressionMatrix_[row, col] = -1;
              }
              else
              {
                regressionMatrix_[row, col] = 0;
              }
              ++col;
            } // end for (int level ...

            //store column for subject parameters for factor A
            factorASubjSScol_ = col;

            // subject parameters for factorA
            for (int α = 0; α < n; ++α)
            {
              for (int subj = 0; subj < numSubjectDummyVars_; ++subj)
              {
                // A x subject columns are products of an A column and a subject column from this
                // same row. The A and subject columns must therefore already be written at this
                // point.
                regressionMatrix_[row, col] =
                  regressionMatrix_[row, factorAssCol_ + α] *
                  regressionMatrix_[row, subj];
                ++col;
              }
            }

            // store column for factor B
            factorBssCol_ = col;

            // 1 column for each level of factor B minus 1
            for (int level = 0; level < m; ++level)
            {
              // Same effect coding as for A, applied to the levels of B.
              if (d == level)
              {
                regressionMatrix_[row, col] = 1;
              }
              else if (d == factorB_.NumberOfLevels - 1)
              {
                regressionMatrix_[row, col] = -1;
              }
              else
              {
                regressionMatrix_[row, col] = 0;
              }
              ++col;
            }

            //store column for subject parameters for factor B
            factorBSubjSScol_ = col;

            // subject parameters for factorB
            for (int β = 0; β < m; ++β)
            {
              for (int subj = 0; subj < numSubjectDummyVars_; ++subj)
              {
                // B x subject columns are products of a B column and a subject column from this
                // row.
                regressionMatrix_[row, col] =
                  regressionMatrix_[row, factorBssCol_ + β] *
                  regressionMatrix_[row, subj];
                ++col;
              }
            }
            // store column for interaction factor
            factorInteractionCol_ = col;

            // now for the interactions
            for (int α = 0; α < n; ++α)
            {
              for (int β = 0; β < m; ++β)
              {
                // A x B interaction columns are products of B and A effect-coded columns, with B
                // varying fastest within each A.
                regressionMatrix_[row, col] =
                  regressionMatrix_[row, factorBssCol_ + β] *
                  regressionMatrix_[row, factorAssCol_ + α];
                ++col;
              }
            }
            // Rows run in the order A level, then B level, then observation. The observation
            // vector follows the same order, so each row lines up with its response.
            observations_[row] = cells_[k, d][j];
            ++i;
            ++row;
          } // end for (int observation...
        } // end for (int level2...
      } // end for (int tatment1...
    } // end FillInRegressionMatrix


    /// <summary>
    /// Gets the regression parameters for the factors.
    /// </summary>
    protected override void GetRegressionFactorParameters()
    {
      // There is one parameter per non-last level of each factor: (a-1) + (b-1) entries, A first.
      factorParameters_ =
        new AnovaRegressionFactorParam[factorA_.NumberOfLevels - 1 +
                                       factorB_.NumberOfLevels - 1];

      int ctr1 = 0;
      // The +1 offset is the same one used for the parameter sums-of-squares slices in
      // CreateAnovaTable.
      int col = factorAssCol_ + 1;

      for (int level = 0; level < factorA_.NumberOfLevels - 1; ++level)
      {
        factorParameters_[ctr1++] = new AnovaRegressionFactorParam(
          lr_, col, parameterSumsOfSquares_[col],
          factorA_.Name, factorA_.Levels[level],
          1.0);
        col = col + 1;
      }
      col = factorBssCol_ + 1;

      for (int level = 0; level < factorB_.Levels.Length - 1; ++level)
      {
        factorParameters_[ctr1++] = new AnovaRegressionFactorParam(
          lr_, col, parameterSumsOfSquares_[col],
          factorB_.Name, factorB_.Levels[level],
          1.0);
        col = col + 1;
      }
    }

    /// <summary>
    /// Creates the Anova table.
    /// </summary>
    protected override void CreateAnovaTable()
    {
      // Each slice takes the sums of squares for one term's block of columns. Their lengths are
      // (a-1), (b-1), (a-1)(N-1), (b-1)(N-1) and (a-1)(b-1), matching the column counts in
      // FillInRegressionMatrix.
      Slice factorA_sss = new Slice(factorAssCol_ + 1,
        factorA_.NumberOfLevels - 1);

      Slice factorB_sss = new Slice(factorBssCol_ + 1,
        factorB_.NumberOfLevels - 1);

      Slice factorASubj_sss = new Slice(factorASubjSScol_ + 1, (factorA_.NumberOfLevels - 1) * numSubjectDummyVars_);

      Slice factorBSubj_sss = new Slice(factorBSubjSScol_ + 1, (factorB_.NumberOfLevels - 1) * numSubjectDummyVars_);

      Slice interaction_sss = new Slice(factorInteractionCol_ + 1,
        (factorA_.NumberOfLevels - 1) * (factorB_.NumberOfLevels - 1));

      anovaTable_ = new TwoWayRanovaTwoTable(factorA_, factorB_,
        parameterSumsOfSquares_[factorA_sss],
        parameterSumsOfSquares_[factorB_sss],
        parameterSumsOfSquares_[interaction_sss],
        parameterSumsOfSquares_[factorASubj_sss],
        parameterSumsOfSquares_[factorBSubj_sss], lrAnova_);
    }

    /// <summary>
    /// Gets the regression parameters for the interaction.
    /// </summary>
    protected override void GetRegressionInteractionParameters()
    {
      // The interaction parameters start at the same +1 offset used for the interaction slice in
      // CreateAnovaTable.
      interactionParameters_ = MakeInteractionParameters(factorInteractionCol_ + 1);
    }
  #endregion // Protected Methods
  } // end class TwoWayRANOVATWO

  // =====================================================================
  /// <summary> 
  /// An ANOVA table for a repeated-measures, one-way ANOVA.
  /// </summary>
  [Serializable]
  public class OneWayRanovaTable : DataFrame, ICloneable
  {
    internal OneWayRanovaTable()
    {
      // The table is built with four fixed rows holding missing values. SetData later fills in the
      // cells by looking them up with the row-key strings.
      RowKeyHeader = RowKeyHeaderName;
      DFIntColumn DFcolumn = new DFIntColumn(DegressOfFreedomColName);
      AddColumn(DFcolumn);

      DFNumericColumn numCol = new DFNumericColumn(SumOfSquaresColName);
      AddColumn(numCol);
      numCol = new DFNumericColumn(MeanSquareColName);
      AddColumn(numCol);
      numCol = new DFNumericColumn(FstatisticColName);
      AddColumn(numCol);
      numCol = new DFNumericColumn(PvalueColName);
      AddColumn(numCol);

      // The row keys must be matched exactly, trailing spaces included, because every getter and
      // setter finds its row through IndexOfKey.
      AddRow(WithinSubjectsRowKey,
        StatsSettings.IntegerMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue);
      AddRow(TreatmentRowKey,
        StatsSettings.IntegerMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue);
      AddRow(ErrorRowKey,
        StatsSettings.IntegerMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue);
      AddRow(TotalRowKey,
        StatsSettings.IntegerMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue, StatsSettings.NumericMissingValue,
        StatsSettings.NumericMissingValue);

    }

    #region Public methods and properties

    /// <summary>
    /// Sum of squares due to the treatment effects.
    /// </summary>
    public double SumOfSquaresTreatment
    {
      get { return SumOfSquares(TreatmentRowKey); }
    }
    /// <summary>
    /// Sum of squares due to the repeated subject measures within a treatment.
    /// </summary>
    public double SumOfSquaresWithinSubject
    {
      get { return SumOfSquares(WithinSubjectsRowKey); }
    }

    /// <summary>
    /// Total sum of squares of all experimental values.
    /// </summary>
    public double SumOfSquaresTotal
    {
      get { return SumOfSquares(TotalRowKey); }
    }
    /// <summary>
    /// Sum of squares not ccounted for by the 
    /// repeated observations within treatment subject experiemental values.
    /// </summary>
    public double SumOfSquaresError
    {
      get { return SumOfSquares(ErrorRowKey); }
    }

    /// <summary>
    /// Degrees of freedom for the treatment effects.
    /// </summary>
    public int DegreesOfFreedomTreatment
    {
      get { return DegreesOfFreedom(TreatmentRowKey); }
    }
    /// <summary>
    /// Degrees of freedom for the subjects.
    /// </summary>
    public int DegreesOfFreedomWithinSubject
    {
      get { return DegreesOfFreedom(WithinSubjectsRowKey); }
    }
    /// <summary>
    /// Degrees of freedom for the error.
    /// </summary>
    public int DegreesOfFreedomError
    {
      get { return DegreesOfFreedom(ErrorRowKey); }
    }
    /// <summary>
    /// Degrees of freedom for the total sample data.
    /// </summary>
    public int DegreesOfFreedomTotal
    {
      get { return DegreesOfFreedom(TotalRowKey); }
    }

    /// <summary>
    /// Mean-square treatment.
    /// </summary>
    public double MeanSquareTreatment
    {
      get { return MeanSquare(TreatmentRowKey); }
    }
    /// <summary>
    /// Mean-square within subject.
    /// </summary>
    public double MeanSquareWithinSubject
    {
      get { return MeanSquare(WithinSubjectsRowKey); }
    }

    /// <summary>
    /// Mean-square error. Mean of the squared errors.
    /// </summary>
    public double MeanSquareError
    {
      get { return MeanSquare(ErrorRowKey); }
    }
    /// <summary>
    /// Mean-square total. Mean of the squared differences
    /// between the expected value and the grand mean.
    /// </summary>
    public double MeanSquareTotal
    {
      get { return MeanSquare(TotalRowKey); }
    }

    /// <summary>
    /// F statistic value.
    /// </summary>
    public double FStatistic
    {
      get
      {
        // F and P are stored only on the treatment row.
        return (double)this[IndexOfKey(TreatmentRowKey),
                            IndexOfColumn(FstatisticColName)];
      }
    }
    /// <summary>
    /// F statistic P value.
    /// </summary>
    public double FStatisticPValue
    {
      get
      {
        return (double)this[IndexOfKey(TreatmentRowKey),
                            IndexOfColumn(PvalueColName)];
      }
    }
    /// <summary>
    /// The name for the treatment row.
    /// </summary>
    public static readonly string TreatmentRowKey = "Treatment";
    /// <summary>
    /// The name for the subject row.
    /// </summary>
    public static readonly string WithinSubjectsRowKey = "Subjects";
    /// <summary>
    /// The name for the total row.
    /// </summary>
    public static readonly string TotalRowKey = "Total         ";
    /// <summary>
    /// The name for the errors row.
    /// </summary>
    public static readonly string ErrorRowKey = "Error         ";
    /// <summary>
    /// The name for the degrees of freedom column.
    /// </summary>
    public static readonly string DegressOfFreedomColName = "Degrees of Freedom";
    /// <summary>
    /// The name for the sum of squares column.
    /// </summary>
    public static readonly string SumOfSquaresColName = "Sum Of Squares";
    /// <summary>
    /// The name for the mean-squares column.
    /// </summary>
    public static readonly string MeanSquareColName = "Mean Square";
    /// <summary>
    /// The name for the F-statistic column.
    /// </summary>
    public static readonly string FstatisticColName = "F";
    /// <summary>
    /// The name for the P-value column.
    /// </summary>
    public static readonly string PvalueColName = "P";
    private static readonly string RowKeyHeaderName = "Source        ";
    #region ICloneable Members

    /// <summary>
    ///Creates a deep copy of this <see cref="OneWayRanovaTable"/>.
    /// </summary>
    public object Clone()
    {
      // A new table already has the same four rows and five columns, so copying cell by cell
      // reproduces every value.
      OneWayRanovaTable RanovaTable = new OneWayRanovaTable();
      for (int r = 0; r < RanovaTable.Rows; r++)
        for (int c = 0; c < RanovaTable.Cols; c++)
          RanovaTable[r, c] = this[r, c];
      return ((object)RanovaTable);
    }

    #endregion

    #endregion

    // -------------------------------------------------------------
    #region Interal Methods

    internal void DegreesOfFreedom(string source, double val)
    {
      // Degrees of freedom go into an integer column, and the getter casts the stored value back
      // to int.
      this[IndexOfKey(source), IndexOfColumn(DegressOfFreedomColName)] = val;
    }
    internal void SumOfSquares(string source, double val)
    {
      this[IndexOfKey(source), IndexOfColumn(SumOfSquaresColName)] = val;
    }
    internal void MeanSquare(string source, double val)
    {
      this[IndexOfKey(source), IndexOfColumn(MeanSquareColName)] = val;
    }

    #endregion // Internal Methods

    // ---------------------------------------------------------------
    #region Private Methods

    private int DegreesOfFreedom(string source)
    {
      return (int)this[IndexOfKey(source), IndexOfColumn(DegressOfFreedomColName)];
    }
    private double SumOfSquares(string source)
    {
      return (double)this[IndexOfKey(source), IndexOfColumn(SumOfSquaresColName)];
    }
    private double MeanSquare(string source)
    {
      return (double)this[IndexOfKey(source), IndexOfColumn(MeanSquareColName)];
    }
    #endregion // PRivate Methods
  } // end class OneWayRanovaTable

  // =====================================================================
  /// <summary>
  /// Summarizes a one-way repeated measures Analysis of Variance (ANOVA).
  /// </summary>
  /// <remarks>
  /// <para>
  /// A typical one-way repeated measures ANOVA is a randomized block
  /// design where the block represents of subject and the treatment
  /// represents different levels of a factorial due applied to the subject.
  /// </para>
  /// <para>
  /// Note that because repeated measures ANOVA is a randomized block
  /// experiment it may can give highly misleading results if their are
  /// carryover effects from one level to the next (the effect of
  /// receiving treatment B after receiving treatment A is different from
  /// receiving treatment B).  For a more detailed discussion see,
  /// "Experimental Design: Procedures for the Behavioral Sciences",
  /// Kirk, Third Edition.
  /// </para>
  /// </remarks>
  /// <seealso cref="TwoWayAnova"/>
  /// <seealso cref="OneWayAnova"/>
  [Serializable]
  public class OneWayRanova : ICloneable
  {
    /// <summary>
    /// Xml tag for <see cref="NumRows"/> (used for serialization).
    /// </summary>
    private const string numRowsName_ = "numRows";
    /// <summary>
    /// Xml tag for <see cref="NumColumns"/> (used for serialization).
    /// </summary>
    private const string numColsName_ = "numCols";
    /// <summary>
    /// Xml tag for <see cref="RowMeans"/> (used for serialization).
    /// </summary>
    private const string rowMeansName_ = "rowMeans";
    /// <summary>
    /// Xml tag for <see cref="ColumnMeans"/> (used for serialization).
    /// </summary>
    private const string columnMeansName_ = "columnMeans";
    /// <summary>
    /// Xml tag for <see cref="GrandMean"/> (used for serialization).
    /// </summary>
    private const string grandMeanName_ = "grandMean";
    /// <summary>
    /// Xml tag for <see cref="Table"/> (used for serialization).
    /// </summary>
    private const string rAnovaTableName_ = "rAnovaTable";

    // -----------------------------------------------------------------

    #region Fields

    int numRows_;             // Dimensions of the experimental data
    int numCols_;             //
    DoubleVector rowMeans_;   // 
    DoubleVector columnMeans_;
    double grandMean_;
    OneWayRanovaTable rAnovaTable_;

    #endregion // Fields

    // ---------------------------------------------------------------
    #region Construction

    /// <summary>
    /// Creates a new <see cref="OneWayRanova" /> object.
    /// </summary>
    public OneWayRanova()
    {
      // Overrides the padded header that the table's constructor sets.
      rAnovaTable_ = new OneWayRanovaTable();
      rAnovaTable_.RowKeyHeader = "Source";
    }

    /// <summary>
    /// Creates a new <see cref="OneWayRanova" /> instance, with a test of
    /// the grand mean.
    /// </summary>
    /// <param name="data">The data matrix to analuze <c>(rows)x(columns)</c></param>
    public OneWayRanova(DoubleMatrix data)
      : this()
    {
      SetData(data);
    }
    /// <summary>
    /// Creates a new <see cref="OneWayRanova" /> instance, with a test of
    /// the grand mean.
    /// </summary>
    /// <param name="data">The data frame to analuze.</param>
    public OneWayRanova(DataFrame data)
      : this()
    {
      // The data frame must convert to a numeric matrix with subjects as rows and treatments as
      // columns.
      DoubleMatrix MatrixData = data.ToDoubleMatrix();

      SetData(MatrixData);
    }

    #endregion // Construction

    // -------------------------------------------------------------
    #region Public methods and properties

    /// <summary>
    /// The ANOVA table.
    /// </summary>
    public OneWayRanovaTable RanovaTable
    {
      get { return rAnovaTable_; }
    }

    /// <summary>
    /// The overall mean used in computing treatment and within-subject effects.
    /// </summary>
    public double GrandMean
    {
      get { return grandMean_; }
    }

    /// <summary>
    /// Vector of subject means.
    /// </summary>
    public DoubleVector SubjectMeans
    {
      get { return rowMeans_; }
    }

    /// <summary>
    /// Performs a one-way repeated measures Analysis of Variance (ANOVA) for
    /// the given data matrix each subject is one row and one treatment per line.
    /// </summary>
    /// <param name="data">The data matrix to analuze <c>(rows)x(columns)</c></param>
    public void SetData(DoubleMatrix data)
    {
      // Any subject row containing NaN is dropped in full, so every dimension and mean below
      // describes only the complete rows.
      data = StatsFunctions.NaNRemoveRows(data);
      numRows_ = data.Rows;
      numCols_ = data.Cols;

      // Column means are treatment means. Row means, taken from the transpose, are subject means.
      columnMeans_ = NMathFunctions.Mean(data);
      rowMeans_ = NMathFunctions.Mean(data.Transpose());

      grandMean_ = (NMathFunctions.Sum(columnMeans_) + NMathFunctions.Sum(rowMeans_)) / (data.Rows + data.Cols);

      // calculate the degrees of freedom
      rAnovaTable_.DegreesOfFreedom(OneWayRanovaTable.TreatmentRowKey,
        columnMeans_.Length - 1.0);
      rAnovaTable_.DegreesOfFreedom(OneWayRanovaTable.WithinSubjectsRowKey,
        rowMeans_.Length - 1.0);
      // This reads the two df values just stored, so it must come after them.
      rAnovaTable_.DegreesOfFreedom(OneWayRanovaTable.ErrorRowKey,
        rAnovaTable_.DegreesOfFreedomWithinSubject *
        rAnovaTable_.DegreesOfFreedomTreatment);
      rAnovaTable_.DegreesOfFreedom(OneWayRanovaTable.TotalRowKey,
        (numRows_ * numCols_) - 1);

      // calculate the sum of squares
      ComputeSSTr(data);
      // The error sum of squares is found by subtraction, so the treatment, subject and total sums
      // must all be stored before that line.
      ComputeSSBl(data);
      ComputeSST(data);
      rAnovaTable_.SumOfSquares(OneWayRanovaTable.ErrorRowKey,
        rAnovaTable_.SumOfSquaresTotal -
        rAnovaTable_.SumOfSquaresWithinSubject -
        rAnovaTable_.SumOfSquaresTreatment);

      // calculate the mean squares
      rAnovaTable_.MeanSquare(OneWayRanovaTable.TreatmentRowKey,
        rAnovaTable_.SumOfSquaresTreatment /
        rAnovaTable_.DegreesOfFreedomTreatment);
      rAnovaTable_.MeanSquare(OneWayRanovaTable.WithinSubjectsRowKey,
        rAnovaTable_.SumOfSquaresWithinSubject /
        rAnovaTable_.DegreesOfFreedomWithinSubject);
      rAnovaTable_.MeanSquare(OneWayRanovaTable.ErrorRowKey,
        rAnovaTable_.SumOfSquaresError /
        rAnovaTable_.DegreesOfFreedomError);
      rAnovaTable_.MeanSquare(OneWayRanovaTable.TotalRowKey,
        rAnovaTable_.SumOfSquaresTotal /
        rAnovaTable_.DegreesOfFreedomTotal);


      // calculate the F Statistic
      rAnovaTable_[rAnovaTable_.IndexOfKey(OneWayRanovaTable.TreatmentRowKey),
                   rAnovaTable_.IndexOfColumn(OneWayRanovaTable.FstatisticColName)]
        = rAnovaTable_.MeanSquareTreatment / rAnovaTable_.MeanSquareError;

      // calculate the P value
      FDistribution Ftest =
        new FDistribution(rAnovaTable_.DegreesOfFreedomTreatment,
                          rAnovaTable_.DegreesOfFreedomError);

      // Upper tail of the F distribution: the chance of an F at least this large with (treatment
      // df, error df) degrees of freedom.
      rAnovaTable_[rAnovaTable_.IndexOfKey(OneWayRanovaTable.TreatmentRowKey),
                   rAnovaTable_.IndexOfColumn(OneWayRanovaTable.PvalueColName)] =
        1 - Ftest.CDF(rAnovaTable_.FStatistic);
    } // end SetData matrix

    /// <summary>
    /// Performs a one-way repeated measures Analysis of Variance (ANOVA) for
    /// the given data matrix each subject is one row and one treatment per line.
    /// </summary>
    /// <param name="data">The data frame to analuze,
    /// must be convertable to a matrix.</param>
    public void SetData(DataFrame data)
    {
      SetData(data.ToDoubleMatrix());
    } // end SetData dataframe



    /// <summary>
    /// Computes the critical value for the test statistic for a given alpha. 
    /// Null hypothesis holds if f-statistic less than this.
    /// </summary>
    /// <param name="alpha">The alpha to test at
    /// <c>(1-confidence)</c></param> 
    public double FStatisticCriticalValue(double alpha)
    {
      // Uses the df from the last SetData call. For alpha = 0.05 it returns the 0.95 quantile.
      FDistribution Ftest = new FDistribution(rAnovaTable_.DegreesOfFreedomTreatment,
                                           rAnovaTable_.DegreesOfFreedomError);
      return Ftest.InverseCDF(1 - alpha);
    }



    #endregion

    // -------------------------------------------------------------
    #region Private methods

    private void ComputeSSTr(DoubleMatrix data)
    {
      double diff, sq;
      double SSTr = 0.0;
      for (int i = 0; i < columnMeans_.Length; i++)
      {
        diff = columnMeans_[i] - grandMean_;
        sq = diff * diff;
        SSTr += sq;
      }
      // Each treatment mean averages numRows_ values, so each squared deviation is weighted by the
      // number of subjects.
      SSTr *= numRows_;

      rAnovaTable_.SumOfSquares(OneWayRanovaTable.TreatmentRowKey, SSTr);
    }

    #endregion // Private Methods
    #region ICloneable Members

    /// <summary>
    /// Creates a deep copy of this <see cref="OneWayRanova" /> object.
    /// </summary>
    /// <returns>A deep copy of this <see cref="OneWayRanova" /> object.</returns>
    public object Clone()
    {
      OneWayRanova RAnovaClone = new OneWayRanova();
      RAnovaClone.rAnovaTable_ = (OneWayRanovaTable)rAnovaTable_.Clone();
      RAnovaClone.numRows_ = numRows_;
      RAnovaClone.numCols_ = numCols_;

      // Means are cloned so later changes to the clone's vectors do not reach this instance.
      RAnovaClone.rowMeans_ = (DoubleVector)rowMeans_.Clone();
      RAnovaClone.columnMeans_ = (DoubleVector)columnMeans_.Clone();

      RAnovaClone.grandMean_ = grandMean_;

      return (RAnovaClone);
    }

    #endregion //ICloneable Members

    #region Private methods

    private void ComputeSSBl(DoubleMatrix data)
    {
      double diff, sq;
      double SSBl = 0.0;
      for (int i = 0; i < rowMeans_.Length; i++)
      {
        diff = rowMeans_[i] - grandMean_;
        sq = diff * diff;
        SSBl += sq;
      }
      // Each subject mean averages numCols_ values, so it is weighted by the number of treatments.
      SSBl *= numCols_;
      rAnovaTable_.SumOfSquares(OneWayRanovaTable.WithinSubjectsRowKey, SSBl);
    }

    private void ComputeSST(DoubleMatrix data)
    {
      double SST = 0.0;
      // This covers every cell of the NaN-filtered matrix, with deviations taken from the same
      // grand mean used for the other sums.
      for (int i = 0; i < data.Rows; i++)
        for (int j = 0; j < data.Cols; j++)
        {
          double diff = data[i, j] - grandMean_;
          double sq = diff * diff;
          SST += sq;
        }
      rAnovaTable_.SumOfSquares(OneWayRanovaTable.TotalRowKey, SST);
    }
    #endregion // Private methods
  } // end class OneWayRANOVA
}
