using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  #region NMLinearRegression_CFUNC

  /// <summary>
  /// Least-squares fit of observations against a regression matrix. Data lives in oversized backing
  /// buffers (regressionData_, observationData_), and the live matrix and observations are views
  /// selected by the row and column slices, so rows and columns can be added or removed without
  /// reallocating on every change.
  /// </summary>
  [Serializable]
  public class LinearRegression : ICloneable
	{
    /// <summary>
    /// The regression calculator.
    /// By default, it is a QRRegressionCalculation,
    /// </summary>
    /// <seealso cref="QRRegressionCalculation"/>
    /// <seealso cref="LSQRRegressionCalculation"/>
    /// <seealso cref="SVDRegressionCalculation"/>
    public static IRegressionCalculation DEFAULT_REGRESSION_CALCULATION =
      new QRRegressionCalculation();

    /// <summary>
    /// Each instance gets its own calculator. Constructors that take no calculator clone
    /// DEFAULT_REGRESSION_CALCULATION, so changing the shared default never alters an existing fit.
    /// </summary>
    private IRegressionCalculation  regressionCalculator_ =
      new QRRegressionCalculation();

    /// <summary>
    /// False when the data is empty, contains NaN or infinite observations, or the calculator
    /// threw. Then the fitted values and residuals are zero vectors and parameters_ may hold an
    /// older result.
    /// </summary>
    private bool                    isGood_;
    private string                  errorMessage_;
    /// <summary>
    /// Backing store. Its capacity is always at least the live regression matrix, and only its
    /// top-left corner selected by the slices holds meaningful data.
    /// </summary>
    private DoubleMatrix            regressionData_;
    /// <summary>
    /// View of regressionData_ through regMatRowSlice_ and regMatColSlice_. Every change to either
    /// slice must be followed by re-taking this view.
    /// </summary>
    private DoubleMatrix            regressionMatrix_;
    private Slice                   regMatRowSlice_;
    private Slice                   regMatColSlice_;
    /// <summary>
    /// Backing store for observations, kept at least as long as the live row count.
    /// </summary>
    private DoubleVector            observationData_;
    private DoubleVector            observations_;
    private DoubleVector            parameters_;
    private bool                    hasIntercept_;
    private int                     rowResizeIncrement_ = 10;
    private int                     colResizeIncrement_ = 10;
    private DoubleVector            yHat_;
    private DoubleVector            residuals_;
    private double                  depStdDev_;
    private DoubleVector            indStdDev_;
    /// <summary>
    /// Cached inverse of X transpose X. It is built lazily by XTXInv and reset to null by
    /// RecalculateParameters whenever the data changes.
    /// </summary>
    private DoubleMatrix            XTXInv_;

    /// <summary>
    /// Key names for the serialized fields.
    /// </summary>
    private const string regressionCalcName_      = "regressionCalc";
    private const string isGoodName_              = "isGood";
    private const string errorMsgName_            = "errorMessage";
    private const string regressionMatrixName_    = "regressionMatrix";
    private const string regressionDataName_      = "regressionData";
    private const string regMatRowSliceStartName_ = "regMatRowSliceStartName";
    private const string regMatRowSliceNumName_   = "regMatRowSliceNumName";
    private const string regMatRowSliceStrideName_= "regMatRowSliceStrideName";
    private const string regMatColSliceStartName_ = "regMatColSliceStartName";
    private const string regMatColSliceNumName_   = "regMatColSliceNumName";
    private const string regMatColSliceStrideName_= "regMatColSliceStrideName";
    private const string observationDataName_     = "observationData";
    private const string observationsName_        = "observations";
    private const string parametersName_          = "parameters";
    private const string hasInterceptName_        = "hasIntercept";
    private const string rowResizeIncrementName_  = "rowResizeIncrement";
    private const string colResizeIncrementName_  = "colResizeIncrement";
    private const string yHatName_                = "yHat";
    private const string residualsName_           = "residuals";
    private const string depStdDevName_           = "depStdDev";
    private const string indStdDevName_           = "indStdDev";

    /// <summary>
    /// Creates an empty LinearRegression object.
    /// </summary>
    public LinearRegression()
    {
      // The initial buffers are discarded by SetRegressionData. Clone relies on this constructor
      // and then overwrites every field.
      regressionData_ = new DoubleMatrix(rowResizeIncrement_,
        colResizeIncrement_);
      observationData_ = new DoubleVector(rowResizeIncrement_);
      DoubleMatrix empty = new DoubleMatrix( 0, 0 );
      DoubleVector emptyVec = new DoubleVector( 0);
      // An empty matrix leaves isGood_ false and sets zero-length matrix, observations and
      // parameters.
      SetRegressionData(empty, emptyVec);

    }

    /// <summary>
    /// Creates a LinearRegression object for a DataFrame in which one of the
    /// DataFrame columns is a vector of observations.
    /// </summary>
    /// <param name="data">The regression matrix.  Rows are observations.</param>
    /// <param name="observationIndex">The column to use as observations.</param>
    /// <param name="addIntercept">
    /// Flag indicating whether an intercept term is to be added.
    /// </param>
    /// <param name="regressionCalculator">
    /// The regression calculator.
    /// </param>
    public LinearRegression(
      DataFrame data,
      int observationIndex)
      : this(data, observationIndex, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DataFrame data,
      int observationIndex,
      bool addIntercept)
      : this(data, observationIndex, addIntercept, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DataFrame data,
      int observationIndex,
      IRegressionCalculation regressionCalculator)
      : this(data, observationIndex, false, regressionCalculator)
    {}

    /// <summary>
    /// Splits the frame into predictors, which are every column except observationIndex, and the
    /// observation column.
    /// </summary>
    public LinearRegression(
      DataFrame data,
      int observationIndex,
      bool addIntercept,
      IRegressionCalculation regressionCalculator)
      : this(
        data[new Subset(data.Rows), new Subset(data.Cols).Remove(observationIndex)],
        data[observationIndex],
        addIntercept,
        regressionCalculator)
    {} 

    /// <summary>
    /// Creates a LinearRegression object taking the IDFColumn observations as the
    /// vector of observations in the regression.
    /// </summary>
    /// <param name="data">The regression matrix.  Rows are observations.</param>
    /// <param name="observations">The vector of observations.</param>
    /// <param name="addIntercept">
    /// Flag indicating whether an intercept term is to be added.
    /// </param>
    /// <param name="regressionCalculator">
    /// The regression calculator.
    /// </param>
    public LinearRegression(
      DataFrame data,
      IDFColumn observations)
      : this(data, observations, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DataFrame data,
      IDFColumn observations,
      bool addIntercept)
      : this(data, observations, addIntercept, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DataFrame data,
      IDFColumn observations,
      IRegressionCalculation regressionCalculator)
      : this(data, observations, false, regressionCalculator)
    {}

    public LinearRegression(
      DataFrame data,
      IDFColumn observations,
      bool addIntercept,
      IRegressionCalculation regressionCalculator)
      : this(
        data.ToDoubleMatrix(),
        observations.ToDoubleVector(),
        addIntercept,
        regressionCalculator)
    {}

    /// <summary>
    /// Creates a LinearRegression object.
    /// </summary>
    /// <param name="A">The regression matrix.  Rows are observations.</param>
    /// <param name="obs">The vector of observations.</param>
    /// <param name="addIntercept">
    /// Flag indicating whether an intercept term is to be added.
    /// </param>
    /// <param name="regressionCalculator">
    /// The regression calculator.
    /// </param>
    public LinearRegression(
      DoubleMatrix A,
      DoubleVector obs)
      : this(A, obs, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DoubleMatrix A,
      DoubleVector obs,
      IRegressionCalculation regressionCalculator)
      : this(A, obs, false, regressionCalculator)
    {}

    public LinearRegression(
      DoubleMatrix A,
      DoubleVector obs,
      bool addIntercept)
      : this(A, obs, addIntercept, (IRegressionCalculation) DEFAULT_REGRESSION_CALCULATION.Clone())
    {}

    public LinearRegression(
      DoubleMatrix A,
      DoubleVector obs,
      bool addIntercept,
      IRegressionCalculation regressionCalculator)
    {
      // Checked here as well as in SetRegressionData, so the calculator is never assigned when the
      // sizes disagree.
      if (A.Rows != obs.Length)
        throw new MismatchedSizeException("Number of rows in regression matrix does not match the length of the observation vector.");
      this.regressionCalculator_ = regressionCalculator;
      SetRegressionData(A, obs, addIntercept);
    }
    #endregion 

    #region Properties
    #region NMLinearRegressionRange_CFUNC
    /// <summary>
    /// Gets and sets the regression calculator used to calculate the parameters
    /// of the regression.
    /// </summary>
    public IRegressionCalculation RegressionCalculator
    {
      get { return regressionCalculator_; }
      set { regressionCalculator_ = value; }
    }

    /// <summary>
    /// The vector of regression parameters. The first element is the intercept
    /// term, if any.
    /// </summary>
    public DoubleVector Parameters
    {
      // Returns a copy, so callers cannot alter the stored fit.
      get { return (DoubleVector) parameters_.Clone(); }
    }

    /// <summary>
    /// The regression matrix
    /// </summary>
    public DoubleMatrix RegressionMatrix
    {
      // Returns the live view into the backing buffer, not a copy.
      get { return regressionMatrix_; }
    }

    /// <summary>
    /// The predictor matrix.  For matrices without the intercept column,
    /// this is the same as the regression matrix.  For regression matrices
    /// with a leading intercept column, this property returns a sub-matrix
    /// without the first column.
    /// </summary>
    public DoubleMatrix PredictorMatrix
    {
      get
      {
        // With only the intercept column present, the full matrix is returned, so PredictorMatrix
        // then still contains the ones column.
        if (this.hasIntercept_ && this.regressionMatrix_.Cols > 1)
          return (regressionMatrix_[Range.All, new Range(1, Position.End)]);
        return regressionMatrix_;
      }
    }

    /// <summary>
    /// The regression observations.
    /// </summary>
    public DoubleVector Observations
    {
      // observations_ is already sliced to the live rows, and slicing again by the same row slice
      // keeps the same length.
      get { return observations_[regMatRowSlice_]; }
    }

    /// <summary>
    /// The expected covariance of the parameter estimates.  This matrix can
    /// be used to calculate confidence intervals for the parameters.  Throws a
    /// SingularMatrixException if XTX is singular and the regression calculator
    /// does not provide its inverse.
    /// </summary>
    public DoubleMatrix CovarianceMatrix
    {
      // Computed fresh on each call and scaled in place by the residual variance. When the
      // calculator supplies XTXInv, that object is the one scaled.
      get
      {
        DoubleMatrix XTXInv = null;
        if (regressionCalculator_.XTXInvAvailable)
          XTXInv = regressionCalculator_.XTXInv;
        else {
          DoubleLUFact A =
            new DoubleLUFact(NMathFunctions.TransposeProduct(regressionMatrix_, regressionMatrix_));
          if (A.IsSingular)
            throw new SingularMatrixException("XTX is singular.");
          XTXInv = A.Inverse();
        }
        // Cov(beta) = sigma squared times the inverse of X transpose X, where sigma squared is
        // Variance.
        XTXInv.Scale(this.Variance);
        return XTXInv;
      }
    }

    /// <summary>
    /// The number of predictors (independent variables).
    /// </summary>
    public int NumberOfPredictors
    {
      // The intercept column of ones counts as a parameter but not as a predictor.
      get
      {
        if (!this.hasIntercept_)
          return this.regressionMatrix_.Cols;
        return this.regressionMatrix_.Cols - 1;
      }
    }

    /// <summary>
    /// The number of parameters - same as the number of columns in the regression
    /// matrix.
    /// </summary>
    public int NumberOfParameters
    {
      get { return regressionMatrix_.Cols; }
    }

    /// <summary>
    /// The number of observations - same as the number of rows in the regression
    /// matrix.
    /// </summary>
    public int NumberOfObservations
    {
      // Length of the live observation view, which matches the regression matrix rows after every
      // successful update.
      get { return this.observations_.Length; }
    }

    /// <summary>
    /// The row resize increment.  When more rows are added to the regression
    /// matrix, the matrix is resized bigger by this much.  For efficient adding and
    /// removing of rows.
    /// </summary>
    public int RowResizeIncrement
    {
      get { return this.rowResizeIncrement_; }
      set { rowResizeIncrement_ = value; }
    }

    /// <summary>
    /// The column resize increment.  When more columns are added to the regression
    /// matrix, the matrix is resized bigger by this much.  For efficient adding and
    /// removing of columns.
    /// </summary>
    public int ColumnResizeIncrement
    {
      get { return this.colResizeIncrement_; }
      set { this.colResizeIncrement_ = value; }
    } 

    /// <summary>
    /// True if the regression matrix has an intercept parameter.
    /// </summary>
    public bool HasInterceptParameter
    {
      get { return this.hasIntercept_; }
    }

    /// <summary>
    /// Boolean flag indicating whether the regression data was
    /// succesfully set.  The regression data is only set when the
    /// dimensions of the regression matrix and observation vector are
    /// compatible.
    /// </summary>
    public bool IsGood
    {
      get { return this.isGood_; }
    }

    /// <summary>
    /// Error message string in the case that the regression parameters could not
    /// be calculated.
    /// </summary>
    public string ParameterCalculationErrorMessage
    {
      get { return this.errorMessage_; }
    }

    /// <summary>
    /// The &#x3b5; term / residuals in the regression model.
    /// </summary>
    public DoubleVector Residuals
    {
      get { return this.residuals_; }
    }

    /// <summary>
    /// The variance of the residuals.
    /// </summary>
    public double Variance
    {
      get
      {
        DoubleVector residuals = this.Residuals;
        // Unbiased estimate: residual sum of squares divided by n minus p. For example, residuals
        // (1, -1, 2) with n = 3 and p = 1 give 6 / 2 = 3. When n equals p the divisor is zero.
        return NMathFunctions.Dot(residuals, residuals) / (this.NumberOfObservations - this.NumberOfParameters);
      }
    }

    /// <summary>
    /// The y intercept of the regression.
    /// </summary>
    public double Intercept
    {
      get
      {
        // Parameter 0 is the intercept only when the matrix carries the ones column.
        if (this.HasInterceptParameter)
          return new LinearRegressionParameter(this, 0).Value;
        return 0.0;
      }
    }

    /// <summary>
    /// A LinearRegressionParameter array.  You can use this to get information
    /// about the regression parameters.
    /// </summary>
    /// <seealso cref="LinearRegressionParameter"/>
    public LinearRegressionParameter[] ParameterEstimates
    {
      get
      {
        LinearRegressionParameter[] param =
          new LinearRegressionParameter[this.NumberOfParameters];
        for (int i = 0; i < this.NumberOfParameters; i++)
          param[i] = new LinearRegressionParameter(this, i);
        return param;
      }
    }
    #endregion 

    /// <summary>
    /// Same inverse as CovarianceMatrix uses, but unscaled and cached until the next recalculation.
    /// </summary>
    internal DoubleMatrix XTXInv
    {
      get
      {
        if (XTXInv_ == null)
        {
          if (regressionCalculator_.XTXInvAvailable)
            XTXInv_ = regressionCalculator_.XTXInv;
          else
          {
            DoubleLUFact A =
              new DoubleLUFact(NMathFunctions.Product(regressionMatrix_.Transpose(), regressionMatrix_));
            if (A.IsSingular)
              throw new SingularMatrixException("XTX is singular.");
            XTXInv_ = A.Inverse();
          }
        }
        return XTXInv_;
      }
    }
    #endregion

    #region Public functions

  #region NMLinearRegressionRecalculate_CFUNC
    /// <summary>
    /// Recalculates the regression parameters with the current data.
    /// </summary>
    public void RecalculateParameters()
    {
      // A fit is attempted only when there is at least one row and one column.
      if (regressionMatrix_.Rows > 0 && regressionMatrix_.Cols > 0)
      {
        if (regressionMatrix_.Rows != observations_.Length)
          throw new MismatchedSizeException("Number of rows in regression matrix does not match the length of the observation vector.");
        isGood_ = true;
        try
        {
          // A calculator failure is recorded in errorMessage_ instead of being propagated, so the
          // object stays usable with isGood_ false.
          parameters_ =
            regressionCalculator_.CalculateParameters(
            regressionMatrix_, observations_);
        }
        catch (NMathException e)
        {
          isGood_ = false;
          errorMessage_ = e.Message;
        }
      }
      else
        isGood_ = false;

      if (isGood_)
      {
        // Fitted values are the regression matrix times the parameters, and the residuals are the
        // observations minus those fitted values.
        yHat_     = NMathFunctions.Product(regressionMatrix_, parameters_);
        residuals_ = this.observations_ - yHat_;
      }
      else
      {
        // On failure both vectors are the same zero vector of the live row count, so Variance
        // comes out as 0.
        yHat_ = new DoubleVector(regressionMatrix_.Rows);
        residuals_ = yHat_;
      }
      // These standard deviations feed CalculateBeta. The intercept column has a standard
      // deviation of 0.
      depStdDev_ = StatsFunctions.StandardDeviation(observations_);
      indStdDev_ = new DoubleVector(regressionMatrix_.Cols);
      for (int i = 0; i < regressionMatrix_.Cols; i++)
        indStdDev_[i] =
          StatsFunctions.StandardDeviation(regressionMatrix_.Col(i));

      // Must come after every refit so that XTXInv rebuilds from the new data.
      XTXInv_ = null;
    }
   #endregion

    #region NMLinearRegressionRange_CFUNC

    /// <summary>
    /// Adds a predictor (independent variable) vector to the regression matrix.
    /// The length of the vector must agree with number of rows in the regression
    /// matrix.
    /// </summary>
    /// <param name="predictorValues">
    /// The number of predictors in each obverservation.
    /// </param>
    public void AddPredictor(DoubleVector predictorValues)
    {
      if (predictorValues.Length != regressionMatrix_.Rows)
        throw new MismatchedSizeException(
          "Number of predictor values does not match the number of rows in regresssion matrix.",
          predictorValues.Length, regressionMatrix_.Rows,
          regressionMatrix_.Cols);
      // Grows only when the buffer is exactly full, because one new column needs one free slot.
      if (regressionMatrix_.Cols == regressionData_.Cols)
        regressionData_.Resize(regressionData_.Rows,
          regressionData_.Cols + colResizeIncrement_);
      Slice s = new Slice(0, regressionMatrix_.Rows);
      // The new column is written just past the last live column, so it becomes the last
      // predictor.
      regressionData_.Col(regressionMatrix_.Cols)[s] = predictorValues;
      regMatColSlice_.Set(regMatColSlice_.Start,
        regMatColSlice_.NumElements + 1,
        regMatColSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      RecalculateParameters();
    }

    /// <summary>
    /// Adds the predictor (independent variable) in the form of a matrix.
    /// The number of rows in the matrix must agree with number of rows in the
    /// current regression matrix.
    /// </summary>
    /// <param name="predictorValues">
    /// The predictors in each observation.  An m by n matrix, where m is the
    /// number of observations and n is the number of independent variables being
    /// added.
    /// </param>
    public void AddPredictors(DoubleMatrix predictorValues)
    {
      if (predictorValues.Rows != regressionMatrix_.Rows)
        throw new MismatchedSizeException(
          "Number of predictor rows does not match the number of rows in regresssion matrix.",
          predictorValues.Rows, regressionMatrix_.Rows,
          regressionMatrix_.Cols);
      // The test uses >=, so the buffer is grown even when it would fit exactly. The growth adds
      // the new column count plus colResizeIncrement_.
      if (regressionMatrix_.Cols + predictorValues.Cols >= regressionData_.Cols)
        regressionData_.Resize(regressionData_.Rows,
          regressionData_.Cols + predictorValues.Cols + colResizeIncrement_);
      // The new columns start at the first free column and take up predictorValues.Cols columns.
      Slice reg_col_slice = new Slice(regressionMatrix_.Cols,
        predictorValues.Cols);
      regressionData_[regMatRowSlice_, reg_col_slice] = predictorValues;
      regMatColSlice_.Set(regMatColSlice_.Start,
        regMatColSlice_.NumElements + predictorValues.Cols,
        regMatColSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      RecalculateParameters();
    }

    /// <summary>
    /// Does nothing if an intercept is already present. Unlike the other mutators, this does not
    /// call RecalculateParameters, so the parameters stay stale until the next refit.
    /// </summary>
    public void AddInterceptParameter()
    {
      if (this.hasIntercept_)
        return;
      if (regressionMatrix_.Cols == regressionData_.Cols)
        regressionData_.Resize(regressionData_.Rows,
          regressionData_.Cols + colResizeIncrement_);
      Slice s = Slice.All;
      // Shifts columns right starting from the last one, so no column is overwritten before it has
      // been copied. Column 0 is then freed for the ones.
      for (int i = regressionMatrix_.Cols; i >= 1; i--)
        regressionData_.Col(i)[s] = regressionData_.Col(i - 1)[s];
      // Fills every buffer row, not only the live rows, so rows added later also begin with 1.
      regressionData_.Col(0).Set(s, 1.0);
      regMatColSlice_.Set(regMatColSlice_.Start,
        regMatColSlice_.NumElements + 1,
        regMatColSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];
      hasIntercept_ = true;
    }
    #endregion

    #region NMLinearRegressionRemove_CFUNC
    /// <summary>
    /// Removes the predictor at the selected index.  If the regression
    /// data has an intercept parameter, index 0 is the col 1 in the regression matrix.
    /// </summary>
    /// <param name="i">The index of the independent variable being removed.</param>
    public void RemovePredictor(int i)
    {
      RemovePredictors(i, 1);
    }

    /// <summary>
    /// Removes the selected sequence of independent variables from the regression
    /// matrix.
    /// </summary>
    /// <param name="startIndex">The start of the sequence.</param>
    /// <param name="numberToRemove">The number of variables to remove.</param>
    public void RemovePredictors(int startIndex, int numberToRemove)
    {
      // Indices count predictors and exclude the intercept. For example, 5 predictors with
      // startIndex 3 and numberToRemove 2 give num_end 0, which is valid. A larger range is
      // rejected.
      int num_end = this.PredictorMatrix.Cols - startIndex - numberToRemove;
      if (num_end < 0)
      {
        string err_msg =
          System.String.Format(
          "Invalid index range: start = {0}, number to remove = {1}, in RemovePredictors.",
          startIndex, numberToRemove);
        throw new System.IndexOutOfRangeException(err_msg);
      }
      Slice s = Slice.All;
      // Converts a predictor index into a regression matrix column index by skipping the intercept
      // column.
      if (this.hasIntercept_)
        startIndex++;
      // Shifts the trailing columns left over the removed block. The order is low to high, so
      // every source column is read before it is overwritten.
      for (int i = 0; i < num_end; i++)
      {
        int old_index = i + startIndex + numberToRemove;
        if (old_index >= this.regressionMatrix_.Cols)
          break;
        regressionData_.Col(i + startIndex)[s] = regressionData_.Col(old_index)[s];
      }
      regMatColSlice_.Set(regMatColSlice_.Start,
        regMatColSlice_.NumElements - numberToRemove,
        regMatColSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      RecalculateParameters();
    }

    /// <summary>
    /// Shifts every column one place left, over the ones column. It does not refit, just like
    /// AddInterceptParameter.
    /// </summary>
    public void RemoveInterceptParameter()
    {
      if (this.hasIntercept_)
      {
        Slice s = Slice.All;
        for (int i = 1; i < regressionMatrix_.Cols; i++)
          regressionData_.Col(i - 1)[s] = regressionData_.Col(i)[s];
        regMatColSlice_.Set(regMatColSlice_.Start,
          regMatColSlice_.NumElements - 1,
          regMatColSlice_.Stride);
        regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];
        hasIntercept_ = false;
      }
    }
    #endregion

    #region NMLinearRegressionAddObs_CFUNC

    /// <summary>
    /// Adds an observation one can predict with the regression model.  The
    /// observation consists of values in which to use the regression model to
    /// predict an observation and the value of the predicted observation.
    /// </summary>
    /// <param name="observedPredictorValues">
    /// The vector of observed predictor values in which to use the regression
    /// model to predict an observation.
    /// </param>
    /// <param name="observation">The predicted observation value.</param>
    public void AddObservation(
      DoubleVector observedPredictorValues,
      double observation)
    {
      // The caller supplies only the predictors. The intercept 1.0 is written here whenever there
      // is an intercept.
      if (observedPredictorValues.Length != NumberOfPredictors)
        throw new MismatchedSizeException(
          "Number of observed predictor values is not equal to number of predictors in AddObservation().");
      // Grows both buffers together when no free row remains, so the regression matrix and
      // observation buffers stay the same length.
      if (regressionData_.Rows <= regressionMatrix_.Rows)
      {
        regressionData_.Resize(regressionData_.Rows + rowResizeIncrement_,
          regressionData_.Cols);
        observationData_.Resize(observationData_.Length + rowResizeIncrement_);
      }
      int slice_start;
      if (this.hasIntercept_)
      {
        slice_start = 1;
        regressionData_.Row(regressionMatrix_.Rows)[0] = 1.0;
      }
      else
        slice_start = 0;
      // Predictor values go after the intercept column if there is one.
      Slice reg_col_slice = new Slice(slice_start, observedPredictorValues.Length);
      regressionData_.Row(regressionMatrix_.Rows)[reg_col_slice] =
        observedPredictorValues;
      regMatRowSlice_.Set(regMatRowSlice_.Start,
        regMatRowSlice_.NumElements + 1,
        regMatRowSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // The new observation goes at the current live length, which is the same index as the new
      // matrix row.
      observationData_[observations_.Length] = observation;
      // Re-slice only after writing. Otherwise the view would not include the new element.
      observations_ = observationData_[regMatRowSlice_];

      RecalculateParameters();
    }

    /// <summary>
    /// Adds observations one can predict with the regression model.  The
    /// observations consist of vectors in which to use the regression model to
    /// predict and observation and the value of the predicted observation.
    /// </summary>
    /// <param name="observedPredictorValues">
    /// The observed predictor values in which to use the regression
    /// model to predict observations.
    /// </param>
    /// <param name="observations">The predicted observations.</param>
    public void AddObservations(
      DoubleMatrix observedPredictorValues,
      DoubleVector observations)
    {
      if (observedPredictorValues.Cols != NumberOfPredictors)
        throw new MismatchedSizeException(
          "Number of observed predictor values is not equal to number of predictors in AddObservations().");
      if (observedPredictorValues.Rows != observations.Length)
        throw new MismatchedSizeException(
          "Number of predictor rows is not equal to number of observations in AddObservations().");
      // Grows both buffers by the incoming row count plus rowResizeIncrement_ when they would
      // overflow.
      if (NumberOfObservations + observedPredictorValues.Rows > regressionData_.Rows)
      {
        regressionData_.Resize(regressionData_.Rows + observedPredictorValues.Rows  + rowResizeIncrement_,
          regressionData_.Cols);
        observationData_.Resize(observationData_.Length + observedPredictorValues.Rows  + rowResizeIncrement_);
      }
      Slice regData_row_slice = new Slice(regressionMatrix_.Rows,
        observedPredictorValues.Rows);
      int slice_start;
      if(this.hasIntercept_)
      {
        slice_start = 1;
        // Sets the intercept ones only on the new rows. Rows that already exist keep their values.
        regressionData_.Col(0).Set(regData_row_slice, 1.0);
      }
      else
        slice_start = 0;
      Slice reg_col_slice = new Slice(slice_start,
                                      observedPredictorValues.Cols);
      regressionData_[regData_row_slice, reg_col_slice] =
        observedPredictorValues;
      regMatRowSlice_.Set(regMatRowSlice_.Start,
                          regMatRowSlice_.NumElements + observedPredictorValues.Rows,
                          regMatRowSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];

      // Observations are written into the same row range as the predictors, so matching rows stay
      // aligned.
      observationData_[regData_row_slice] = observations;
      observations_ = observationData_[regMatRowSlice_];
      RecalculateParameters();
    }
    #endregion

    #region NMLinearRegressionRemoveObs_CFUNC

    /// <summary>
    /// Removes the selected observation from the regression
    /// </summary>
    /// <param name="row">The row of the regression matrix being removed.</param>
    public void RemoveObservation(int row)
    {
      RemoveObservations(row, 1);
    }

    /// <summary>
    /// Removes the selected range of observations from the regression
    /// </summary>
    /// <param name="startRow">The first row of the regression matrix being removed.</param>
    /// <param name="numberToRemove">The number of observations being removed.
    /// </param>
    public void RemoveObservations(int startRow, int numberToRemove)
    {
      // Rejects ranges that run past the last live row. numEnd is the number of rows after the
      // removed block that must move up.
      int numEnd = regressionMatrix_.Rows - startRow - numberToRemove;
      if (numEnd < 0)
      {
        string errMsg =
          System.String.Format(
          "Invalid index range: start = {0}, number to remove = {1}, in RemoveObservations.",
          startRow, numberToRemove);
        throw new System.IndexOutOfRangeException(errMsg);
      }
      Slice s = Slice.All;
      // Copies whole buffer rows, including columns beyond the live ones, and moves observations
      // in step so each row keeps its observation.
      for (int i = 0; i < numEnd; i++)
      {
        int newIndex = i + startRow + numberToRemove;
        int oldIndex = i + startRow;
        if (newIndex >= regressionMatrix_.Rows)
          break;
        regressionData_.Row(oldIndex)[s] = regressionData_.Row(newIndex)[s];
        observationData_[oldIndex] = observationData_[newIndex];
      }
      regMatRowSlice_.Set(regMatRowSlice_.Start,
        regMatRowSlice_.NumElements - numberToRemove,
        regMatRowSlice_.Stride);
      regressionMatrix_ = regressionData_[regMatRowSlice_, regMatColSlice_];
      observations_ = observationData_[regMatRowSlice_];

      RecalculateParameters();
    }
    #endregion

    #region NMLinearRegressionFunctions_CFUNC
    /// <summary>
    /// Sets the regression data from the DataFrame and the observations
    /// observations vector.
    /// </summary>
    /// <param name="data">The regression matrix.</param>
    /// <param name="observations">The observations vector.</param>
    /// <param name="addIntercept">
    /// If true, the a column of ones is added to the regression matrix.
    /// </param>
    public void SetRegressionData(DataFrame data, IDFColumn observations,
      bool addIntercept)
    {
      SetRegressionData(data.ToDoubleMatrix(), observations.ToDoubleVector(),
        addIntercept);
      return;
    }

    /// <summary>
    /// Sets the regression data from the DataFrame and the observations
    /// observations vector.
    /// </summary>
    /// <param name="A">The regression matrix.</param>
    /// <param name="obs">The observations vector.</param>
    /// <param name="addIntercept">
    /// If true, the a column of ones is added to the regression matrix.
    /// </param>
    public void SetRegressionData(DoubleMatrix A, DoubleVector obs,
      bool addIntercept)
    {
      if (A.Rows != obs.Length)
        throw new MismatchedSizeException("Number of rows in regression matrix does not match the length of the observation vector.");
      // Reserves spare columns for later additions, plus one more when an intercept column may be
      // prepended.
      int resize_col = A.Cols + colResizeIncrement_;
      if (addIntercept)
      {
        resize_col++;
        this.hasIntercept_ = true;
      }
      else
        this.hasIntercept_ = FirstColumnIsAllOnes(A);
      // Fresh buffers replace the old ones, so no stale data carries over from a previous fit.
      regressionData_ = new DoubleMatrix(A.Rows + rowResizeIncrement_, resize_col);
      observationData_ = new DoubleVector(A.Rows + rowResizeIncrement_);
      SetRegressionData(A, obs);
      return;
    }

    private void SetRegressionData(DoubleMatrix A, DoubleVector obs)
    {
      // Only the observations are checked for NaN or infinity; the regression matrix is not. On a
      // bad value this returns early, leaving the matrix, slices and parameters unchanged while
      // isGood_ is false.
      for (int i = 0; i < obs.Length; i++)
      {
        double j = obs[i];
        if (double.IsNaN(j))
        {
          isGood_ = false;
          errorMessage_ = System.String.Format("NaN value not allowed in vector at index {0}.", i);
          return;
        }
        if (double.IsInfinity(j))
        {
          isGood_ = false;
          errorMessage_ = System.String.Format("Infinity value not allowed in vector at index {0}.", i);
          return;
        }
      }
      int cols = A.Cols;
      // One extra column is needed only when the ones column must be inserted, not when A already
      // supplies it.
      if (this.hasIntercept_ && !FirstColumnIsAllOnes(A))
        cols++;
      // Grows the buffers when they are too small. ResizeAndClear clears the contents, which is
      // fine because A is copied in afterward.
      if (regressionData_.Cols < cols || regressionData_.Rows < A.Rows)
      {
        int newCols = (regressionData_.Cols > cols)      ?
          regressionData_.Cols : cols + colResizeIncrement_;
        int newRows = (regressionData_.Rows > A.Rows)    ?
          regressionData_.Rows : A.Rows + rowResizeIncrement_;
        regressionData_.ResizeAndClear(newRows, newCols);
      }
      if (A.Rows > observationData_.Length)
        observationData_.ResizeAndClear(A.Rows);
      isGood_       = true;
      errorMessage_ = "There is no error message.";
      if (A.Rows > 0 && A.Cols > 0)
      {
        regMatRowSlice_ = new Slice(0, A.Rows, 1);
        // A is placed at columns 1 and onward, with ones written to column 0. When A already
        // starts with ones, it is copied as it stands.
        if (this.hasIntercept_ && !FirstColumnIsAllOnes(A))
        {
          Slice regDataColSlice = new Slice(1, A.Cols);
          regressionData_.Col(0).Set(regMatRowSlice_, 1.0);
          regressionData_[regMatRowSlice_, regDataColSlice] = A;
          regMatColSlice_ = new Slice(0, A.Cols + 1, 1);
        }
        else
        {
          regMatColSlice_ = new Slice(0, A.Cols, 1);
          regressionData_[regMatRowSlice_, regMatColSlice_] = A;
        }
        regressionMatrix_        = regressionData_[regMatRowSlice_, regMatColSlice_];
        observationData_[regMatRowSlice_] = obs;
        observations_ = observationData_[regMatRowSlice_];
        // Refits immediately, so the fitted values, residuals and standard deviations always match
        // the data.
        RecalculateParameters();
        return;
      }
      else
      {
        // An empty A resets to zero-sized state. Residuals, fitted values and the standard
        // deviations keep their previous values.
        regressionMatrix_ = new DoubleMatrix( 0, 0 );
        observations_ = new DoubleVector( 0 );
        parameters_ = new DoubleVector( 0 );
        this.isGood_  = false;
      }
      return;
    }

    /// <summary>
    /// Returns the set of predictions for the set of independent
    /// observations.
    /// </summary>
    /// <param name="A">The set of predictors.</param>
    /// <returns>The predictions for the observations.</returns>
    public DoubleVector PredictedObservations(DoubleMatrix A)
    {
      // A holds predictors only. The intercept is added from parameters_[0] instead of asking
      // callers for a ones column.
      if (A.Cols != NumberOfPredictors)
        throw new MismatchedSizeException(
          "Independent variable length not equal to number of predictors",
          A.Cols, NumberOfPredictors);
      DoubleVector yHat;
      if (this.hasIntercept_)
      {
        yHat = NMathFunctions.Product(A, parameters_[new Range(1, Position.End)]);
        for (int i = 0; i < yHat.Length; i++)
          yHat[i] += parameters_[0];
      }
      else
        yHat = NMathFunctions.Product(A, parameters_);
      return yHat;
    }

    /// <summary>
    /// Returns the prediction for the independent observation.
    /// </summary>
    /// <param name="x">The set of observations.</param>
    /// <returns>The prediction for the observation.</returns>
    public double PredictedObservation(DoubleVector x)
    {
      if (x.Length != NumberOfPredictors)
        throw new MismatchedSizeException(
          "Independent variable length not equal to number of predictors",
          x.Length, NumberOfPredictors);
      double yHat;
      if (this.hasIntercept_)
      {
        yHat = NMathFunctions.Dot(x, this.parameters_[new Range(1, Position.End)]);
        yHat += this.parameters_[0];
      }
      else
        yHat = NMathFunctions.Dot(x, this.parameters_);
      return yHat;
    }

    /// <summary>
    /// Returns the prediction interval for the observation predicted from the
    /// given predictor values at the given confidence level.
    /// </summary>
    /// <returns>The prediction interval.</returns>
    public Interval PredictionInterval(DoubleVector x,
      double confidenceLevel)
    {
      // Builds the full row x0 with the leading 1 for the intercept, so that x0 transpose times
      // the inverse of X transpose X times x0 matches the fitted design.
      DoubleVector xx = null;
      if (this.hasIntercept_)
      {
        xx = new DoubleVector(x.Length + 1);
        xx[0] = 1.0;
        xx[new Range(1, Position.End, 1)] = x;
      }
      else
        xx = x;

      // Residual degrees of freedom are n minus p, the same as the divisor in Variance.
      int df = NumberOfObservations - NumberOfParameters;
      TDistribution t_dist = new TDistribution(df);
      // v is the square root of 1 plus x0 transpose times the inverse of X transpose X times x0.
      // The additional 1 inside the root accounts for the error of a new observation as well as
      // the uncertainty in the mean.
      double v = Math.Sqrt(1.0 + NMathFunctions.Dot(xx, NMathFunctions.Product(this.XTXInv, xx)));
      // The upper-tail quantile at (1 + level) / 2. For a level of 0.95 this is the 0.975
      // quantile, which is positive, so the interval bounds come out in order.
      double crit = t_dist.InverseCDF((1.0 + confidenceLevel)/2.0);
      double del = Math.Sqrt(this.Variance) * v * crit;
      double yHat = PredictedObservation(x);
      Interval ret = new Interval((yHat - del), (yHat + del),
        Interval.Type.Closed);
      return ret;
    } 

    /// <summary>
    /// Creates a deep clone of the object.
    /// </summary>
    /// <returns>The clone.</returns>
    public Object Clone()
    {
      // Starts from an empty instance and then replaces every field with a copy. XTXInv_ is not
      // copied, so the clone rebuilds it when needed.
      LinearRegression x = new LinearRegression();
      x.regressionCalculator_ = (IRegressionCalculation) this.regressionCalculator_.Clone();
      x.isGood_               = this.isGood_;
      x.errorMessage_           = this.errorMessage_;
      x.regressionData_       = (DoubleMatrix) this.regressionData_.Clone();
      // Cloning the view gives an independent matrix rather than a view into x.regressionData_.
      // Later mutations on the clone re-take the view from its own buffer.
      x.regressionMatrix_     = (DoubleMatrix) this.regressionMatrix_.Clone();
      x.regMatRowSlice_       = (Slice) this.regMatRowSlice_.Clone();
      x.regMatColSlice_       = (Slice) this.regMatColSlice_.Clone();
      x.observationData_      = (DoubleVector) this.observationData_.Clone();
      x.observations_         = (DoubleVector) this.observations_.Clone();
      x.parameters_           = (DoubleVector) this.parameters_.Clone();
      x.hasIntercept_         = this.hasIntercept_;
      x.rowResizeIncrement_   = this.rowResizeIncrement_;
      x.colResizeIncrement_   = this.colResizeIncrement_;
      x.yHat_                 = (DoubleVector) this.yHat_.Clone();
      x.residuals_            = (DoubleVector) this.residuals_.Clone();
      x.depStdDev_            = this.depStdDev_;
      x.indStdDev_            = (DoubleVector) this.indStdDev_.Clone();
      return x;
    }

    /// <summary>
    /// Calculates the standardised beta coefficient of the parameter at the
    /// given index.
    /// </summary>
    internal double CalculateBeta(int index)
    {
      // Standardised coefficient: b_i times sd(x_i) divided by sd(y). For example, b = 2, sd(x) =
      // 3 and sd(y) = 6 give 1. The index refers to regression matrix columns, so it includes the
      // intercept.
      return this.parameters_[index]*(this.indStdDev_[index]/this.depStdDev_);
    }

    public static bool FirstColumnIsAllOnes(DoubleMatrix A)
    {
      // A zero-row matrix passes this check, because an empty column counts as all ones.
      return FirstColumnIsAllOnes(A[Slice.All, 0]);
    }

    private static bool FirstColumnIsAllOnes(DoubleVector v)
    {
      for(int i = 0; i < v.Length; i++)
        if(v[i] != 1.0)
          return false;
      return true;
    }

    private static bool FirstColumnIsAllOnes(DFNumericColumn c)
    {
      for(int i = 0; i < c.Count; i++)
        if(c[i] != 1.0)
          return false;
      return true;
    }

    /// <summary>
    /// One factor for each predictor, with the intercept excluded.
    /// </summary>
    public DoubleVector VarianceInflationFactors()
    {
      DoubleVector ret = new DoubleVector(this.NumberOfPredictors);
      for(int i = 0; i < this.NumberOfPredictors; i++)
        ret[i] = this.VarianceInflationFactor(i);
      return ret;
    }

    /// <summary>
    /// VIF_i = 1 / (1 - R squared), where R squared comes from regressing predictor i on the other
    /// predictors plus an intercept. For example, R squared = 0.75 gives 4. When R squared is 1 the
    /// division is by zero.
    /// </summary>
    public double VarianceInflationFactor(int i)
    {
      LinearRegression copy = (LinearRegression) this.Clone();
      copy.RemovePredictor(i);
      // Reads predictor i from this object, not the copy, because the copy has already had that
      // column removed.
      copy.SetRegressionData(copy.PredictorMatrix, this.PredictorMatrix.Col(i), true);
      LinearRegressionAnova anova = new LinearRegressionAnova(copy);
      return 1.0/(1.0 - anova.RSquared);
    }
    #endregion 
  #endregion // Public functions
 }
}
