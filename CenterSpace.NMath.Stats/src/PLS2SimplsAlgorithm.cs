/*
 * Fits a partial least squares model with several responses by the SIMPLS scheme, then predicts
 * responses from new predictor rows. Calculate centers the responses and has Initialize check
 * sizes and allocate the per-component matrices. It then forms S from the predictors and centered
 * responses and runs IterationStep once per component, which fills column k of each result matrix
 * and deflates S for the next pass. B_ = R_ Q_' and the stored means then drive Predict. Power
 * method failures are recorded in IsGood and Message, not thrown.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
[Serializable]
public class PLS2SimplsAlgorithm : IPLS2Calc, ICloneable
{
    #region Construction and cloning
    public PLS2SimplsAlgorithm()
    {
    }

    public PLS2SimplsAlgorithm( int maxIterations, double tolerance )
    {
        maxIterations_ = maxIterations;
        tolerance_ = tolerance;
    }
    #endregion

    #region Properties and Indexers
    /// <summary>
    /// These static defaults reach only instances created afterwards, whose fields copy them at
    /// construction; the two-argument constructor overrides both.
    /// </summary>
    public static int DefaultMaxPowerIteration
    {
        get { return DEFAULT_MAX_ITERATIONS; }
        set { DEFAULT_MAX_ITERATIONS = value; }
    }

    public static double DefaultPowerMethodTolerance
    {
        get { return DEFAULT_TOLERANCE; }
        set { DEFAULT_TOLERANCE = value; }
    }

    public DoubleMatrix PredictorWeights { get { return R_; } }

    public DoubleMatrix PredictorScores { get { return T_; } }

    public DoubleMatrix OrthogonalLoadings { get { return V_; } }

    public bool IsGood { get { return isGood_; } }

    public string Message { get { return message_; } }

    public DoubleVector PredictorMean { get { return predictorMean_; } }

    public DoubleVector ResponseMean { get { return responseMean_; } }

    public DoubleMatrix Coefficients { get { return B_; } }

    public DoubleMatrix PredictorLoadings { get { return P_; } }

    public DoubleMatrix ResponseLoadings { get { return Q_; } }

    public DoubleMatrix ResponseScores { get { return U_; } }

    public int MaxIterations
    {
        get { return maxIterations_; }
        set { maxIterations_ = value; }
    }

    public double Tolerance
    {
        get { return tolerance_; }
        set { tolerance_ = value; }
    }

    static private int DEFAULT_MAX_ITERATIONS = 1000;
    static private double DEFAULT_TOLERANCE = 1.0E-8;

    private string message_ = "No calculation has been done.";
    private int maxIterations_ = DEFAULT_MAX_ITERATIONS;
    private double tolerance_ = DEFAULT_TOLERANCE;
    #endregion

    #region IPLS2Calc Members

    /// <summary>
    /// Calculate the PLS2 by Simpls
    /// </summary>
    /// <param name="X">predictor varaible data matrix</param>
    /// <param name="Y">response variable data matrix</param>
    /// <param name="numComponents">number of components</param>
    public void Calculate(
        DoubleMatrix X, // predictor variable data
        DoubleMatrix Y, // response variable data
        int numComponents )
    {
        // Reset on every run, so a failure left by an earlier call does not persist.
        isGood_ = true; message_ = "Success";

        // center Y
        centeredResponses_ = PLSFunctions.CenterData(Y);

        // Initialize
        Initialize(X, Y, numComponents);

        // Shorthand slice
        Slice A = Slice.All;
        Slice First = new Slice( 0, 1 );

        // Power method for dominant eigen vector calculation
        PowerMethod dominantEvCalc = new PowerMethod( tolerance_, maxIterations_ );

        // S = X'Y
        DoubleMatrix S = NMathFunctions.TransposeProduct(X, centeredResponses_);

        // Only Y was centered, yet S equals the cross product of centered X and centered Y: each
        // centered column of Y sums to zero, so the means of X drop out of X'Y. S is passed by ref
        // so that each deflated S carries into the next pass.
        for ( int k = 0; k < numComponents; k++ )
        {
            IterationStep( k, X, dominantEvCalc, ref S );
        }  // end components loop

        // Set the model coefficients
        B_ = NMathFunctions.Product(R_, Q_.Transpose());
    }

    /// <summary>
    /// Results and iteration settings are copied only when isGood_ is true; a clone of an unrun or
    /// failed instance keeps just the flag and message, with null matrices and the current static
    /// defaults.
    /// </summary>
    public object Clone()
    {
       PLS2SimplsAlgorithm clone = new PLS2SimplsAlgorithm();
       clone.message_ = string.Copy(this.message_);
       clone.isGood_ = this.isGood_;
       if (this.isGood_)
       {
          clone.R_ = (DoubleMatrix) this.R_.Clone();
          clone.Q_ = (DoubleMatrix) this.Q_.Clone();
          clone.T_ = (DoubleMatrix) this.T_.Clone();
          clone.P_ = (DoubleMatrix) this.P_.Clone();
          clone.U_ = (DoubleMatrix) this.U_.Clone();
          clone.V_ = (DoubleMatrix) this.V_.Clone();
          clone.B_ = (DoubleMatrix) this.B_.Clone();
          clone.centeredResponses_ = (DoubleMatrix) this.centeredResponses_.Clone();
          clone.predictorMean_ = (DoubleVector) this.predictorMean_.Clone();
          clone.responseMean_ = (DoubleVector) this.responseMean_.Clone();
          clone.numComponents_ = this.numComponents_;
          clone.numPredictorVars_ = this.numPredictorVars_;
          clone.numResponseVars_ = this.numResponseVars_;
          clone.numSamples_ = this.numSamples_;
          clone.maxIterations_  = this.maxIterations_;
          clone.tolerance_ = this.tolerance_;
       }
       return clone;
    }
    #endregion

    /// <summary>
    /// Adds the response means to B_' times z minus the predictor means. B_ has a row per predictor
    /// and a column per response, so with 3 predictors and 2 responses a length-3 z yields a
    /// length-2 result. Calculate must run first.
    /// </summary>
    public DoubleVector Predict(DoubleVector z)
    {
        DoubleVector y =  (DoubleVector)responseMean_ +
                NMathFunctions.TransposeProduct(B_, (z - predictorMean_));
        return y;
    }
    public DoubleMatrix Predict(DoubleMatrix X)
    {
        DoubleMatrix Y = new DoubleMatrix( X.Rows, numResponseVars_  );
        for (int r = 0; r < Y.Rows; ++r)
        {
            Y.Row( r )[Slice.All] = Predict( X.Row(r));
        }
        return Y;
    }
    #region Protected members

    /// <summary>
    /// The component limit is strict: with 5 predictor columns at most 4 components are accepted.
    /// </summary>
    private void Initialize(DoubleMatrix X, DoubleMatrix Y, int numComponents)
    {
        if ( X.Rows != Y.Rows )
        {
            throw new MismatchedSizeException(
                "Number of rows in PredictorMatrix matrix must equal the number of rows in ResponseVector matrix",
                X.Rows, Y.Rows );
        }
        if ( numComponents >= X.Cols )
        {
            throw new InvalidArgumentException( "Number of components must be less than the number of PredictorMatrix variables." );
        }


        // Cleared so that, if a component step throws, Coefficients reads null rather than
        // coefficients from an earlier call.
        B_ = null;

        // Initialize sizes
        numPredictorVars_ = X.Cols;
        numResponseVars_ = Y.Cols;
        numSamples_ = X.Rows;
        numComponents_ = numComponents;

        // Initialize matrices
        R_ = new DoubleMatrix( numPredictorVars_, numComponents );
        T_ = new DoubleMatrix( numSamples_, numComponents );
        Q_ = new DoubleMatrix( numResponseVars_, numComponents );
        P_ = new DoubleMatrix( numPredictorVars_, numComponents );
        U_ = new DoubleMatrix( numSamples_, numComponents );
        V_ = new DoubleMatrix( numPredictorVars_, numComponents );

        // Calculate means
        predictorMean_ = NMathFunctions.Mean(X);
        responseMean_ = NMathFunctions.Mean(Y);
    }

    // A is the matrix that we are finding an eigenvector of
    // returns the dominant eigenvector
    private DoubleVector GetDominantEigenVector(PowerMethod dominantEvCalc, DoubleMatrix A)
    {
        // Obtain the unit dominant eigenvector of A
        dominantEvCalc.CalculateDominantEigenvector( A );
        // Nonconvergence does not stop the fit: the first failure replaces the success message,
        // later ones are appended on new lines, and the unconverged vector is still returned.
        if ( !dominantEvCalc.IsGood )
        {
            string msg = "Power method for computing dominant eigenvector did not converge. " + dominantEvCalc.Message;

            if ( isGood_ )
            {
                isGood_ = false;
                message_ = msg;
            }
            else
            {
                message_ += "\n";
                message_ += msg;
            }
        }
        return dominantEvCalc.DominantEigenvector;
    }

    /// <summary>
    /// Computes component num: q is the dominant eigenvector of S'S, r = S q gives the predictor
    /// weights, and t = X r is centered and brought to unit length. X and the centered Y are then
    /// projected on t.
    /// </summary>
    private void IterationStep(
        int num,
        DoubleMatrix X,
        PowerMethod dominantEvCalc,
        ref DoubleMatrix S )
    {
        // Shorthand slice
        Slice A = Slice.All;
        Slice First = new Slice( 0, 1 );

        // Get handles for indexing current approximation
        DoubleVector r_h = R_.Col( num );
        DoubleVector q_h = Q_.Col( num );
        DoubleVector p_h = P_.Col( num );
        DoubleVector t_h = T_.Col( num );
        DoubleVector v_h = V_.Col( num );
        DoubleVector u_h = U_.Col( num );

        // q = D = dominant eigenvector of S'S
        q_h[A] = GetDominantEigenVector(dominantEvCalc,
            NMathFunctions.TransposeProduct(S, S));

        // r = Sq
        r_h[A] = NMathFunctions.Product(S, q_h);

        // t = Xr
        t_h[A] = NMathFunctions.Product(X, r_h);
        PLSFunctions.CenterData(t_h); // center the vector
        // Scaling t and r by the same factor keeps t equal to centered X r at unit length; for a
        // norm of 4 both shrink by 0.25. With t centered, X't below equals the product with
        // centered X.
        double norm = 1.0 / t_h.TwoNorm();
        t_h.Scale( norm );
        r_h.Scale( norm );

        // p = X't
        p_h[A] = NMathFunctions.TransposeProduct(X, t_h);

        // q = Y't
        q_h[A] = NMathFunctions.TransposeProduct(centeredResponses_, t_h);

        // u = Yq
        u_h[A] = NMathFunctions.Product(centeredResponses_, q_h);


        // v starts as p and, from the second component on, loses its projection on the earlier
        // columns of V_, so the columns of V_ stay orthonormal after Normalize.
        v_h[A] = p_h;
        if (num > 0)
        {
            // Slice(0, num) covers columns 0 to num-1; for num = 2 that is columns 0 and 1.
            Slice firstNum = new Slice( 0, num );

            DoubleMatrix vi = V_[A, firstNum];
            v_h[A] = v_h - NMathFunctions.Product(vi, NMathFunctions.TransposeProduct(vi, p_h));

            DoubleMatrix ui = T_[A, firstNum];
            // u is orthogonalized against earlier scores in T_, not against earlier columns of U_.
            u_h[A] = u_h - NMathFunctions.Product(ui, NMathFunctions.TransposeProduct( ui, u_h ));
        }

        PLSFunctions.Normalize(v_h);

        // S loses its part along v, S - v(v'S), so the next eigenvector comes from what the
        // earlier loadings do not span.
        PLSFunctions.Decrement(S, NMathFunctions.OuterProduct(v_h, NMathFunctions.TransposeProduct(S, v_h)));
    }
    #endregion

    #region IPLS2Calc Members
    private int numComponents_, numPredictorVars_, numResponseVars_, numSamples_;

    // The rest of these matrices are all or in part output matrices
    private DoubleMatrix R_;   // numPredictorVars_ by numComponents_
    private DoubleMatrix Q_;   // numResponseVars_ by numComponents_
    private DoubleMatrix T_;   // orthonormal latent matrix

    private DoubleMatrix P_;
    private DoubleMatrix U_;
    private DoubleMatrix V_;
    private DoubleMatrix B_;       // output data matrix

    private DoubleMatrix centeredResponses_; // input data matrix but centered

    private DoubleVector predictorMean_;
    private DoubleVector responseMean_;

    /// <summary>
    /// False by default, so an instance never run reports failure and clones without matrices.
    /// </summary>
    private bool isGood_;
    #endregion
    // Strings for names in data file
    private const string RName_ = "R";
    private const string QName_ = "Q";
    private const string TName_ = "T";
    private const string PName_ = "P";
    private const string UName_ = "U";
    private const string VName_ = "V";
    private const string BName_ = "B";
    private const string centeredResponsesName_ = "centeredResponses";
    private const string predictorMeanName_ = "predictorMean";
    private const string responseMeanName_ = "responseMean";
    private const string numComponentsName_ = "numComponents";
    private const string numPredictorVarsName_ = "numPredictorVars";
    private const string numResponseVarsName_ = "numResponseVars";
    private const string numSamplesName_ = "numSamples";
    private const string isGoodName_ = "isGood";
    private const string messageName_ = "message";
    private const string maxIterationsName_ = "maxIterations";
    private const string toleranceName_ = "tolerance";
}
}
