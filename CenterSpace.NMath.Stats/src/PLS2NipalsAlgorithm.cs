using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Represents a PLS2 model calculator that uses the NIPALS method.
  /// </summary>
  /// <remarks>
  /// <para>This object is a concrete implementation of the PLS2 calculators.
  /// It implements the convergent algorithm of the NIPALS (nonlinear iterative
  /// partial least squares) method.</para>
  /// <para>The algorithm implemented here using iterative methods to compute latent
  /// variables X-scores and Y-scores.  First two column vectors wj, qj of length n are obtained
  /// using principle eigenvectors of XTYYTX and YTXXTY for j-th component
  /// which explains the maximum covariance for the independent variable matrix X and dependent variable 
  /// matrix Y.  Then, X-scores vector tj of length m is obtained using tj = X wj and Y-scores
  /// vector uj is computed using uj = Y qj.</para>
  /// <para>The X-scores vector tj and the Y-scores vector uj are used to compute the X-loadings
  /// pj, and Y-loadings cj as follows:
  /// <list type="bullet">
  /// <item>
  /// pj = (tj<sup>T</sup>tj)<sup>-1</sup>X<sup>T</sup>tj
  /// </item>
  /// <item>
  /// cj = (tj<sup>T</sup>tj)<sup>-1</sup>Y<sup>T</sup>tj
  /// </item>
  /// </list></para>
  /// <para>Given these, vectors Xj+1 and Yj+1 are obtained using
  /// <list type="bullet">
  /// <item>
  /// Xj+1 = Xj - tj pj<sup>T</sup>
  /// </item>
  /// <item>
  /// Yj+1 = Yj - tj cj<sup>T</sup>
  /// </item>
  /// </list></para>
  /// <para>After computing n components the overall PLS2 model can be summarized as
  /// <list type="bullet">
  /// <item>
  /// X = T P<sup>T</sup> ( = t1p<sub>1</sub><sup>T</sup> + ... + tnp<sub>n</sub><sup>T</sup> )
  /// </item>
  /// <item>
  /// Y = T C<sup>T</sup> ( = t1c<sub>1</sub><sup>T</sup> + ... + tnc<sub>n</sub><sup>T</sup> ) + F where F
  /// is the residual.
  /// </item>
  /// </list></para>
  /// <para>Here T consits of the column vectors tj, P consists of the column vectors
  /// pj and C consists of the column vectors cj.</para>
  /// <para>The X weight vectors wj define T by
  /// <list type="bullet">
  /// <item>
  /// T = XW.
  /// </item>
  /// </list></para>
  /// <para>The quantity CQ<sup>T</sup> is of particular importance.  Utilizing the above
  /// definitions we have
  /// <list type="bullet">
  /// <item>
  /// Y = T C<sup>T</sup> + F 
  /// </item>
  /// <item>
  /// = XW C<sup>T</sup> + F
  /// </item>
  /// <item>
  /// = XB + F
  /// </item>
  /// </list></para>
  /// <para>Here B = W C<sup>T</sup> = W(P<sup>T</sup>W)<sup>-1</sup>C<sup>T</sup> 
  /// (owing to null property of the matrix W to the matrix P except the diagonal entries).  B is a
  /// n by q matrix and can be used to predict multiple values of responses for a given sample matrix 
  /// X.  If q equals 1 then we can write B as a vector. The quantity B is 
  /// stored as a data member of this <see cref="PLS2NipalsAlgorithm"/> class but is not
  /// calculated until the Coefficients quantity is queried.  After calling
  /// the <see cref="PLS2NipalsAlgorithm.Calculate(DoubleMatrix,DoubleMatrix,int)" />
  /// member, the <see cref="PLS2NipalsAlgorithm.Coefficients"/> member will be <c>null</c>.  
  /// So, although CQ<sup>T</sup> isn't mathematically important, it is needed to allow us to
  /// efficiently compute the Coefficients.  The quantity CQ<sup>T</sup> is, in fact, also the optimal solution
  /// to the following minimization problem: min || Y - U C ||by C, where U is the matrix of column 
  /// vectors uj.</para>
  /// 
  /// <seealso cref="PLS2NipalsAlgorithm.Calculate(DoubleMatrix,DoubleMatrix,int)" />
  /// <seealso cref="PLS2PCRAlgorithm"/>
  /// <seealso cref="PLS2SIMPLSAlgorithm"/>
  /// </remarks>
  [Serializable]
  public class PLS2NipalsAlgorithm: IPLS2Calc, ICloneable
  {

    #region PLS2NipalsAlgorithm class data
    private const string CName_ = "C";
    private const string WName_ = "W";
    private const string PName_ = "P";
    private const string QName_ = "Q";
    private const string TName_ = "T";
    private const string XjName_ = "Xj";
    private const string YjName_ = "Yj";
    private const string UName_ = "U";
    private const string BName_ = "B";
    private const string CQTName_ = "CQT";
    private const string predictorMeanName_ = "predictorMean";
    private const string responseMeanName_ = "responseMean";
    private const string numComponentsName_ = "numComponents";
    private const string numPredictorVarsName_ = "numPredictorVars";
    private const string numResponseVarsName_ = "numResponseVars";
    private const string numSamplesName_ = "numSamples";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";
    private const string maxIterationsName_ = "maxIterations";
    
    
    private string          message_ = "No calcualtion has been done.";
    private int             maxIterations_ = 500;
    /// <summary>
    /// All matrices are sized in Initialize and stay null until the first Calculate.
    /// </summary>
    private DoubleMatrix    C_, W_, P_, Q_, T_, Xj_, Yj_, U_, B_, CQT_;
    private DoubleVector    predictorMean_, responseMean_;
    private int             numComponents_, numPredictorVars_, numResponseVars_;
    private int             numSamples_;
    private bool            isGood_;
    #endregion
    
    #region Constructors
    /// <summary>
    /// Default constructor, initializes the maximum number of iterations to 500.
    /// </summary>
    public PLS2NipalsAlgorithm() {
    }
    #endregion
    #region public methods 
    /// <summary>
    /// Returns everything good information about the calculation result.
    /// </summary>
    public bool IsGood
    {
      get { return isGood_; }
    }

    /// <summary>
    /// Detailed information about the failure of the calculation.
    /// </summary>
    public string Message
    {
      get { return message_; }
    }

    /// <summary>
    /// Predictor variable column averages.
    /// </summary>
    public DoubleVector PredictorMean
    {
      get { return predictorMean_; }
    }
    /// <summary>
    /// Response variable column averages.
    /// </summary>
    public DoubleVector ResponseMean
    {
      get { return responseMean_; }
    }
    /// <summary>
    /// Calculates the matrix B of this <see cref="PLS2NipalsAlgorithm"/> object, 
    /// if not yet calculated.
    /// </summary>
    /// <remarks>
    /// This property is == null, until first queried.  Once queried it stores the data
    /// and can be quickly accessed the next time.
    /// </remarks>
    public DoubleMatrix Coefficients     // Matrix B is defined as W * inv(transpose(P) * W) * C * transpose(Q).
    {                                   // If q is equal to 1, we can write it as vector b.
      get
      {
        // B is cached, and Initialize sets it to null, so each Calculate forces a rebuild. B = W
        // (P'W)^-1 CQT is n by q and needs the k by k matrix P'W to be invertible.
        if (B_ == null)
        {
          DoubleMatrix q = NMathFunctions.Inverse(NMathFunctions.TransposeProduct(P_, W_));
          B_ = NMathFunctions.Product(NMathFunctions.Product(W_, q),CQT);
        
        }
        return B_;
      }
    }
    /// <summary>
    /// The T-score matrix for this <see cref="PLS2NipalsAlgorithm"/> object.
    /// </summary>
    /// <remarks>
    /// <para>The T-score factors are principal components of the predictor variables
    /// in the independent variable block.</para>
    /// </remarks>
    public DoubleMatrix PredictorScores
    {
      get { return T_; }
    }
    /// <summary>
    /// The X-loadings matrix for this <see cref="PLS2NipalsAlgorithm"/> object.
    /// </summary>
    /// <remarks>
    /// <para>X-loadings describe the amount of correlation between the PLS
    /// factors and each independent variable.</para>
    /// </remarks>
    public DoubleMatrix PredictorLoadings
    {
      get { return P_; }
    }
    /// <summary>
    /// The weights on the predictor variables used to generate the X scores matrix.
    /// </summary>
    public DoubleMatrix PredictorWeights
    {
      get { return W_; }
    }
    /// <summary>
    /// The local error of the independent variable block.
    /// </summary>
    public DoubleMatrix PredictorResiduals
    {
      get { return Xj_; }
    }
    /// <summary>
    /// The Y scores matrix.
    /// </summary>
    public DoubleMatrix ResponseScores
    {
      get { return U_; }
    }
    /// <summary>
    /// The Y loadings matrix.
    /// </summary>
    public DoubleMatrix ResponseLoadings
    {
      get { return Q_; }
    }
    /// <summary>
    /// The weights on the response variables used to generate the response scores matrix.
    /// </summary> 
    public DoubleMatrix ResponseWeights
    {
      get { return Q_; }
    }
    /// <summary>
    /// The error of the dependent variable block.
    /// </summary>
    public DoubleMatrix ResponseResiduals
    {
      get { return Yj_; }
    }
    /// <summary>
    /// Gets or sets the maximum number of iterations for which to converge eigenvectors.
    /// </summary>
    public int MaxIterations 
    {
      get {return maxIterations_;}
      set {maxIterations_ = value;}
    }
    /// <summary>
    /// Calculates all the models on the input dependent and independent variable matrices
    /// </summary>
    /// <param name="Y">
    /// Column vector of length m holds the response variable.
    /// </param>
    /// <param name="X">
    /// (m,n) matrix holds the predictor variables.  Each row of this matrix
    /// refers to an observation, and each column to a variable.
    /// </param>
    /// <param name="numComponents">The number of desired PLS factors to retain.</param>    
    public void Calculate(DoubleMatrix X, DoubleMatrix Y, int numComponents)
    {

      // Reset before Initialize so a failure from an earlier run does not carry over. Only
      // GetDominantEigenvector clears isGood_ again.
      isGood_ = true;
      message_ = "Success";
      Initialize(X, Y, numComponents);
      Slice s = Slice.All;
      
      // Writes through diagC fill the diagonal of C_. C_ stays diagonal, with zeros elsewhere.
      DoubleVector diagC = C_.Diagonal();
      
      for (int i = 0; i < numComponents; i++)
      {
        // Y = XB + F, here for our purpose H = X'Y, for P = n by q; n = number of independent
        // variables; q = number of dependent variables
        DoubleVector u = U_.Col(i);
        // The power iteration starts from the first response column. The slice assignment fills
        // column i of U_ in place.
        u[s] = Yj_.Col(0);
        DoubleVector w = W_.Col(i);
       
        DoubleVector t = T_.Col(i);
        DoubleVector q = Q_.Col(i);
        DoubleVector p = P_.Col(i);
        // Fills column i of W_, T_ and Q_ and refines u in place. If that component does not
        // converge, the failure is recorded and the loop still moves on to the next component.
        GetDominantEigenvector(i, Xj_, Yj_, u);
        
        // This must be nonzero. A zero score vector makes the divisions below infinite or NaN.
        double tTt = NMathFunctions.Dot(t, t);
        // Inner regression coefficient of u on t, stored as C_[i,i].
        diagC[i] = NMathFunctions.Dot(t, u) / tTt;
        
        // X(j+1) = Xj - tj * p'j, age and are of the form k * n and n * k.
        p[s] = NMathFunctions.TransposeProduct(Xj_, t) / tTt;
        
        // This must follow the loading computation above, which needs Xj_ before component i is
        // removed. The deflation leaves only the unexplained part for the next component.
        Xj_ -= NMathFunctions.OuterProduct(t, p);
        Yj_ -= diagC[i] * NMathFunctions.OuterProduct(t, q);
      }
    }
    /// <summary>
    /// Returns a deep copy of this <see cref="PLS2NipalsAlgorithm"/> object.
    /// </summary>
    public object Clone()
    {
      // Everything is copied only when the last run succeeded. Otherwise the copy carries isGood_
      // false and default fields. B_ and CQT_ are not copied and are rebuilt on first use.
      PLS2NipalsAlgorithm that = new PLS2NipalsAlgorithm();
      that.isGood_ = isGood_;
      if (isGood_)
      {
        that.C_ = (DoubleMatrix) (C_.Clone());
        that.W_ = (DoubleMatrix) (W_.Clone());
        that.P_ = (DoubleMatrix) (P_.Clone());
        that.Q_ = (DoubleMatrix) (Q_.Clone());
        that.T_ = (DoubleMatrix) (T_.Clone());
        that.Xj_ = (DoubleMatrix) (Xj_.Clone());
        that.Yj_ = (DoubleMatrix) (Yj_.Clone());
        that.U_ = (DoubleMatrix) (U_.Clone());
        that.numComponents_ = numComponents_;
        that.numPredictorVars_ = numPredictorVars_;
        that.numResponseVars_ = numResponseVars_;
        that.numSamples_ = numSamples_;
        that.message_ = String.Copy(message_);
        that.maxIterations_ = maxIterations_;
        that.predictorMean_ = (DoubleVector) predictorMean_.Clone();
        that.responseMean_ = (DoubleVector) responseMean_.Clone();
      }
      return that;
    }

    /// <overloads><summary>
    /// Returns the prediction(s) of the output variable _for a new data sample.
    /// </summary></overloads>
    /// <summary>
    /// Predicts response variable(s) for a new independent variable.
    /// </summary>
    /// <param name="z">A new variable.</param>
    /// <returns>
    /// The predicted response variables.
    /// </returns>
    public DoubleVector Predict(DoubleVector z)
    {
      // Requires a completed Calculate. New samples get the same sequential deflation as training,
      // so each score is taken from the residual left by earlier components. Example with one
      // component, w = (1, 0), p = (1, 0.5) and a centered sample (2, 1): t = 2 and the residual
      // becomes (0, 0).
      DoubleVector vectCLocal = z - predictorMean_;
      DoubleVector vectT = new DoubleVector(numComponents_);
      for (int i = 0; i < numComponents_; i++)
      {
        vectT[i] = NMathFunctions.Dot(vectCLocal, W_.Col(i));
        vectCLocal -= vectT[i]*P_.Col(i);
      }
      // CQT is k by q, so its transpose times the k scores gives q centered responses. These are
      // shifted back by the training response means.
      return responseMean_ + NMathFunctions.Product(CQT.Transpose(), vectT);
    }
    /// <summary>
    /// Returns the prediction(s) of the response variable(s) for a matrix of new
    /// independent variables.
    /// </summary>
    /// <param name="X">An matrix of independent variables.</param>
    /// <returns>The predicted response variables.</returns>
    public DoubleMatrix Predict(DoubleMatrix X)
    {
      // One output row per input row and one column per response variable. Each row goes through
      // the vector overload.
      DoubleMatrix mat = new DoubleMatrix(X.Rows, numResponseVars_);
      for (int i = 0; i < mat.Rows; i++)
        mat.Row(i)[Slice.All] = Predict(X.Row(i));
      return mat;
    }

    #endregion

    #region private methods
    private DoubleMatrix CQT  // Matrix CQT is defined as C * transpose(Q)
    {
      get{
      // Cached until Initialize clears it. C_ holds the fitted diagonal only once Calculate has
      // run.
      if (CQT_ == null)
      {
        CQT_ = NMathFunctions.Product(C_, Q_.Transpose());
      }
      return CQT_;
      }
    }
    private void Initialize(DoubleMatrix Xj, DoubleMatrix Yj, int numComponents)
    {
      if ( Xj.Rows != Yj.Rows )
        throw new MismatchedSizeException(
            "Number of rows in PredictorMatrix matrix must equal the number of rows in ResponseVector matrix",
            Xj.Rows, Yj.Rows );
      // numComponents must be below the predictor count. For example, 3 predictors allow at most 2
      // components.
      if (numComponents >= Xj.Cols)
      {
        throw new InvalidArgumentException("Number of components must be less than the number of PredictorMatrix variables.");
      }
      // Clears the caches of the previous fit so Coefficients and CQT are rebuilt from the new
      // matrices.
      CQT_  = null;
      B_   = null;
      numPredictorVars_ = Xj.Cols;
      numResponseVars_ = Yj.Cols;
      numSamples_ = Xj.Rows;
      numComponents_ = numComponents;
      W_ = new DoubleMatrix(Xj.Cols,numComponents);
      T_ = new DoubleMatrix(Xj.Rows,numComponents);
      Q_ = new DoubleMatrix(Yj.Cols,numComponents);
      U_ = new DoubleMatrix(Yj.Rows,numComponents);
      P_ = new DoubleMatrix(Xj.Cols,numComponents);
      C_ = new DoubleMatrix(numComponents, numComponents);
      // This operation splits the independent and dependent variables in two parts.  One is
      // the predictive part, and the other is error part, initially there is no error matrix
      // [X] = [X(predictive)]([X] + [E]) X and Y are of the form m * n and m * p.
      Xj_ = PLSFunctions.CenterData(Xj);
      Yj_ = PLSFunctions.CenterData(Yj);

      // This part caclulates average of the rows of the input predictor and response matrices.
      predictorMean_ = NMathFunctions.Mean(Xj);
      // The means come from the raw input, so Predict can remove the same shift from new samples.
      responseMean_ = NMathFunctions.Mean(Yj);
    }
    private void GetDominantEigenvector(int componentIndex, DoubleMatrix  Xj, DoubleMatrix Yj,
      DoubleVector uj)
    {
      Slice s = Slice.All;
      int count = 0;

      // When ||u(j+1) - u(j)||  ' is arbitrarily small, this process stops.
      double fromZero = NMathFunctions.Dot(uj, uj)/100000000000.0;
      // w = X' * uj / || X' * uj || after this operation, w'*w holds unit length.
      DoubleVector w = W_.Col(componentIndex);
      DoubleVector t = T_.Col(componentIndex);
      DoubleVector q = Q_.Col(componentIndex);
      while (true)
      {

        // A zero X'u has zero norm, which leaves w non-finite.
        DoubleVector wtmp = NMathFunctions.TransposeProduct(Xj, uj);
        DoubleVector.Divide(wtmp, wtmp.TwoNorm(), w);
        // t = X * w , calculated scores of the Independent Variables of for component i
        // n * 1 = k * n * n * 1
        t[s] = NMathFunctions.Product(Xj, w);
        // q = cov(Y, t) / || cov(Y, t) || due to properties of eigenvectors and ||t|| > 0,
        // c' * c holds unit length.  k * 1 = k * n * n * 1
        DoubleVector qtmp = NMathFunctions.TransposeProduct(Yj, t);
        DoubleVector.Divide(qtmp, qtmp.TwoNorm(), q);

        // Due to properties of eigenvectors, the above operations converges
        // where t holds all column vectors of X prediction and q holds all column vectors
        // of Y prediction
        // u = Y * c , after properites of eigensystem this holds scores of the Response matrix.
        DoubleVector utmp = NMathFunctions.Product(Yj, q);

        count++;
        // The test uses squared distance against |u0|^2 * 1e-11, taken from u on entry. For
        // example, |u0|^2 = 100 gives 1e-9. An all-zero start gives a threshold of 0 that no
        // distance passes, so only the iteration cap ends the loop. On break, uj keeps the
        // previous iterate, not utmp.
        if (NormSqr(uj, utmp) < fromZero)
        {
          break;
        }
        // count is incremented before this test. A MaxIterations of 500 therefore allows 500
        // passes, and any value of 1 or less allows exactly one.
        if (count >= maxIterations_)
        {
          // The first failure replaces the success message, and each later failing component
          // appends one line.
          if (isGood_)
          {
            isGood_ = false;
            message_ = "Power method for computing dominant eigenvector for component "
              + componentIndex
              + " falied to converge after "
              + count + " iterations";
          }
          else
          {
            message_ += "\nPower method for computing dominant eigenvector for component "
              + componentIndex
              + " falied to converge after "
              + count + " iterations";
          }
          break;
        }
        // Reached only when iteration continues, after the convergence test.
        uj[s] = utmp;
      }
    }
    /// <summary>
    /// Returns the squared Euclidean distance without taking a square root. For example, (1, 2) and
    /// (4, 6) give 9 + 16 = 25. Empty vectors give 0.
    /// </summary>
    internal static double NormSqr(DoubleVector v, DoubleVector w)
    {
      if (v.Length != w.Length)
      {
        throw new MismatchedSizeException("NormSqr", v.Length, w.Length);
      }
      double norm = 0.0;
      for (int i = 0; i < v.Length; i++)
      {
        double tmp = v[i] - w[i];
        norm += tmp * tmp;
      }
      return norm;
    }
    #endregion

  }
}
