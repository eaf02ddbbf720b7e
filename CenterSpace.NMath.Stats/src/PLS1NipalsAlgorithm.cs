using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Implements the Nipals algorithm for doing PLS1 analysis.
  /// </summary>
  [Serializable]
  public class PLS1NipalsAlgorithm : IPLS1Calc, ICloneable
  {
    #region Data Members (15) 

    private const string WName_ = "W";
    private const string PName_ = "P";
    private const string TName_ = "T";
    private const string bName_ = "b";
    private const string regressionVectorName_ = "regressionVector";
    private const string responseMeanName_ = "responseMean";
    private const string predictorMeanName_ = "predictorMean";
    private const string numPredictorVarsName_ = "numPredictorVars";
    private const string numSamplesName_ = "numSamples";
    private const string numComponentsName_ = "numComponents";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";

    private DoubleMatrix W_;

    private DoubleMatrix P_;
    private DoubleMatrix T_;
    private DoubleVector b_;
    private DoubleVector regressionVector_;
    private double responseMean_;
    private DoubleVector predictorMean_;

    private int numPredictorVars_;
    private int numSamples_;
    private int numComponents_;

    private bool isGood_;
    private string message_ = "";
    #endregion Data Members 

    #region Constructors (1) 

    /// <summary>
    /// Constructs a PLS1NipalsAlgorithm object.
    /// </summary>
    public PLS1NipalsAlgorithm()
    {
    }
    #endregion Constructors 

    #region Properties (10) 

    /// <summary>
    /// Indicates whether this object holds valid calculation results.
    /// </summary>
    public bool IsGood
    {
      get { return isGood_; }
    }

    /// <summary>
    /// Returns a message indicating the
    /// status of the underlying calculation.
    /// </summary>
    public string Message
    {
      get
      {
        return message_;
      }
    }

    /// <summary>
    /// Returns the scores.
    /// The scores are a N X L matrix where N is the number
    /// of data samples and L is the number of components.
    /// </summary>
    public DoubleMatrix Scores
    {
      get
      {
        return T_;
      }
    }

    /// <summary>
    /// Returns the loadings.
    /// The loadings are a P X L matrix where P is the number
    /// of variables and L is the number of components.
    /// </summary>
    public DoubleMatrix Loadings
    {
      get
      {
        return P_;
      }
    }

    /// <summary>
    /// Returns the weights.  The columns of the matrix represent the
    /// weights for each component.
    /// There should be as many weight vectors as there are factors.
    /// </summary>
    public DoubleMatrix Weights
    {
      get
      {
        return W_;
      }
    }

    /// <summary>
    /// Returns vector of predictor values used to center the
    /// dependent variables.
    /// </summary>
    public DoubleVector PredictorMean
    {
      get
      {
        return predictorMean_;
      }
    }

    /// <summary>
    /// Returns the response value used to center the
    /// response.
    /// </summary>
    public double ResponseMean
    {
      get
      {
        return responseMean_;
      }
    }

    /// <summary>
    /// Gets the PLS regression vector.  This vector provides the
    /// coefficients for the PLS regression.
    /// </summary>
    public DoubleVector RegressionVector
    {
      get
      {
        // On first access this computes W (P'W)^-1 b, where TransposeProduct(P_, W_) is P'W, an L
        // by L matrix, and caches the result. Calculate resets the cache to null so a new fit
        // never returns the old vector.
        if ( regressionVector_ == null )
        {
          DoubleMatrix PPt = NMathFunctions.TransposeProduct( P_, W_ );
          regressionVector_ =
            NMathFunctions.Product( NMathFunctions.Product( W_, NMathFunctions.Inverse( PPt ) ), b_ );
        }
        return regressionVector_;
      }
    }
    #endregion Properties 

    #region Methods (8) 

    // Public Methods (5) 

    /// <summary>
    /// Calculates the PLS components.
    /// </summary>
    /// <param name="X">A matrix that contains observations.  Rows are
    /// observations; columns are variables.</param>
    /// <param name="y">The response row vector.</param>
    /// <param name="numComponents">The number of latent variables (pls components) to use.</param>
    public void Calculate( DoubleMatrix X, DoubleVector y, int numComponents )
    {
      // Each row of X must pair with exactly one entry of y.
      if ( X.Rows != y.Length )
        throw new MismatchedSizeException( @"Number of samples in PredictorMatrix are not the same as the number of samples in y", X.Rows, y.Length );

      regressionVector_ = null;
      int numSamples = X.Rows;
      int numPredictorVars = X.Cols;

      isGood_ = true;
      message_ = "Success";

      // center data
      DoubleMatrix Xtemp = PLSFunctions.CenterData( X );
      predictorMean_ = NMathFunctions.Mean( X );
      responseMean_ = NMathFunctions.Mean( y );

      // This works on a copy, so the caller's y is left unchanged. Increment shifts the copy in
      // place to zero mean.
      DoubleVector ytemp = (DoubleVector) y.Clone();
      ytemp.Increment( -responseMean_ );

      // This allocates new W_, P_, T_ and b_, discarding any previous fit.
      Initialize( numSamples, numPredictorVars, numComponents );

      DoubleVector w, p, t;
      Slice all = Slice.All;
      for ( int a = 0; a < numComponents; a++ )
      {
        // Col returns a view, so the [all] assignments below fill columns of W_, P_ and T_ in
        // place.
        w = this.W_.Col( a );
        p = this.P_.Col( a );
        t = this.T_.Col( a );

        /* step 1 */
        w[ all ] = NMathFunctions.TransposeProduct( Xtemp, ytemp );
        // The weight is X'y taken from the current deflated data and scaled to unit length.
        PLSFunctions.Normalize( w );

        /* step 2 */
        t[ all ] = NMathFunctions.Product( Xtemp, w );
        // If X has been deflated to zero, t is all zeros and tDotTemp is 0, so b and p become NaN.
        double tDotTemp = NMathFunctions.Dot( t, t );
        b_[ a ] = NMathFunctions.Dot( t, ytemp ) / tDotTemp;
        p[ all ] = NMathFunctions.TransposeProduct( Xtemp, t ) / tDotTemp;

        /* step 3 */
        Xtemp -= NMathFunctions.OuterProduct( t, p );
        // Together with the X deflation above, this leaves only residuals for the next component
        // to fit.
        ytemp -= b_[ a ] * t;
      }
    }

    #region ICloneable Members
    /// <summary>
    /// Returns a copy of a PLS1NipalsAlgorithm.
    /// </summary>
    /// <returns>A copy of a PLS1NipalsAlgorithm.</returns>
    public object Clone()
    {
      // create and copy
      PLS1NipalsAlgorithm t = new PLS1NipalsAlgorithm();
      t.message_ = String.Copy( message_ );
      t.isGood_ = isGood_;

      // The arrays are copied only for a good result. The cached regression vector is not copied,
      // so the clone rebuilds it on first access.
      if ( isGood_ )
      {
        t.W_ = (DoubleMatrix) W_.Clone();
        t.P_ = (DoubleMatrix) P_.Clone();
        t.T_ = (DoubleMatrix) T_.Clone();
        t.b_ = (DoubleVector) b_.Clone();
        t.responseMean_ = responseMean_;
        t.predictorMean_ = (DoubleVector) predictorMean_.Clone();
        t.numPredictorVars_ = numPredictorVars_;
        t.numSamples_ = numSamples_;
        t.numComponents_ = numComponents_;
      }

      return t;
    }
    #endregion

    /// <summary>
    /// Predicts the response given the predictor variables.
    /// </summary>
    /// <param name="z">A vector of predictor variables.</param>
    /// <returns>A predicted response value.</returns>
    public double Predict( DoubleVector z )
    {
      // This repeats the training deflation on z: each score uses the current residual, then that
      // component's loading is removed. z needs as many entries as predictorMean_. The result is
      // responseMean_ plus the scores dotted with b.
      DoubleVector tTest = new DoubleVector( numComponents_ );
      DoubleVector zTmp = z - predictorMean_;
      for ( int i = 0; i < numComponents_; i++ )
      {
        tTest[ i ] = NMathFunctions.Dot( zTmp, W_.Col( i ) );
        zTmp = zTmp - ( tTest[ i ] * P_.Col( i ) );
      }
      return responseMean_ + NMathFunctions.Dot( tTest, b_ );
    }
    /// <summary>
    /// Predicts the response given the predictor variables.
    /// </summary>
    /// <param name="Z">A matrix of predictor variables.</param>
    /// <returns>A vector of predicted response values.</returns>
    public DoubleVector Predict( DoubleMatrix Z )
    {
      DoubleVector yTest = new DoubleVector( Z.Rows );
      for ( int i = 0; i < Z.Rows; i++ )
      {
        // Each row is predicted as one sample.
        yTest[ i ] = Predict( Z.Row( i ) );
      }
      return yTest;
    }
    // Private Methods (3) 

    private void Initialize( int numSamples, int numXvars, int numComponents )
    {
      numPredictorVars_ = numXvars;
      numSamples_ = numSamples;
      numComponents_ = numComponents;
      // W_ and P_ are variables by components, and T_ is samples by components.
      W_ = new DoubleMatrix( numXvars, numComponents );
      P_ = new DoubleMatrix( numXvars, numComponents );
      T_ = new DoubleMatrix( numSamples, numComponents );
      b_ = new DoubleVector( numComponents );
    }
    #endregion Methods 
  }

}
