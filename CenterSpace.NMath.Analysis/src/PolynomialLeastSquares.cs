using CenterSpace.NMath.Core;
using System;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Finds polynomial least squares fit to input data.
  /// </summary>
  [Serializable]  
  public class PolynomialLeastSquares: ICloneable
  {
    /// <summary>
    /// Constructs a Polynomial Least Squares solver.
    /// </summary>
    /// <param name="degree">The degree of the polynomial to fit to the X,Y data.
    /// </param>
    /// <param name="x">
    /// The input X values.
    /// </param>
    /// <param name="y">The input Y values.</param>
    /// <exception cref="InvalidArgumentException">degree is less than 1. </exception>
    ///   <exception cref="InvalidArgumentException">x data is empty.</exception>
    ///   <exception cref="InvalidArgumentException">y data is empty.</exception>
    ///   <exception cref="MismatchedSizeException">x and y are not the same length.</exception>
    public PolynomialLeastSquares(int degree, DoubleVector x, DoubleVector y)
      : this(degree, x, y, 0.0)
    {}

    /// <summary>
    /// Constructs a Polynomial Least Squares solver.
    /// </summary>
    /// <param name="degree">The degree of the polynomial to fit to the X,Y data.</param>
    /// <param name="x">
    /// A <see cref="DoubleVector"/> of the input X values.
    /// </param>
    /// <param name="y">A <see cref="DoubleVector"/> of the input Y values.</param>
    /// <param name="rankTolerance">
    /// The rank tolerance threshold used in the least squares solution.</param>
    /// <exception cref="InvalidArgumentException">degree is less than 1. </exception>
    ///   <exception cref="InvalidArgumentException">x data is empty.</exception>
    ///   <exception cref="InvalidArgumentException">y data is empty.</exception>
    ///   <exception cref="MismatchedSizeException">x and y are not the same length.</exception>
    public PolynomialLeastSquares(int degree, DoubleVector x, DoubleVector y, double rankTolerance)
    {
      // Degree 1 or more guarantees column 1 exists, since x is written to it unconditionally.
      if (degree < 1)
      {
        throw new InvalidArgumentException(
          "Degree must be positive.");
      }
      if (x == null || y == null)
      {
        throw new InvalidArgumentException("Vector is null");
      }
      if (x.Length < 1 || y.Length < 1)
      {
        throw new InvalidArgumentException("Vector is empty.");
      }
      if (x.Length != y.Length)
      {
        throw new MismatchedSizeException(
          "Vectors must have equal size.");
      }
      int numRow = x.Length;
      degree_ = degree;
      // There are degree + 1 columns: a constant, then x to the powers 1 through degree. For
      // degree 2, x = 3 gives the row [1, 3, 9].
      designMatrix_ = new DoubleMatrix(numRow,degree + 1);
      designMatrix_.Col(0).Set(Range.All, 1.0);
      designMatrix_.Col(1)[Range.All] = x;
      // Each column is the previous column times x, element by element.
      for (int col = 2; col < designMatrix_.Cols; col++)
      {
        DoubleVector.Multiply(designMatrix_.Col(col - 1), x, designMatrix_.Col(col));
      }

      // Coefficient i of the solution pairs with column i, which is x to the power i. The shorter
      // constructor passes a rank tolerance of 0.0.
      leastSqSolution_ = new DoubleLeastSquares(designMatrix_, y, false, rankTolerance);
      fittedPolynomial_ = new Polynomial(leastSqSolution_.X);
    }
    /// <summary>
    /// Don't allow users to use a 0-arg constructor.
    /// </summary>
    private PolynomialLeastSquares() {}

    #region fields
    private const String DesignMatrixName = "DesignMatrix";
    private const String SolutionName = "Solution";
    private const String DegreeName = "Degree";
    private const String PolynomialName = "Polynomial";

    DoubleMatrix designMatrix_;
    DoubleLeastSquares leastSqSolution_;
    int degree_;
    Polynomial fittedPolynomial_;
    #endregion

    #region read-only properties
    /// <summary>
    /// Gets the <see cref="DoubleMatrix"/> of X-values to be fit via least squares.
    /// </summary>
    /// <remarks>
    /// This property is native to the left-hand side of <a
    /// href="#LinearLeastSquares">this model</a>.
    /// </remarks>
    public DoubleMatrix DesignMatrix
    {
      get {return designMatrix_;}
    }

    /// <summary>
    /// Gets the coefficients for the polynomial given by
    /// <see cref="FittedPolynomial"/>.
    /// </summary>
    public DoubleVector Coefficients
    {
      get {return leastSqSolution_.X;}
    }

    /// <summary>
    /// Gets the degree of the polynomial fitted to the input X and Y values.
    /// </summary>
    public int Degree
    {
      get {return degree_;}
    }

    /// <summary>
    /// Gets the polynomial to fit the input X and Y values by least square error.
    /// </summary>
    public Polynomial FittedPolynomial
    {
      get {return fittedPolynomial_;}
    }

    /// <summary>
    /// Gets a <see cref="DoubleLeastSquares"/> solver object that can be used
    /// to query various properties of the linear system.
    /// </summary>
    /// <remarks>
    /// This property is useful if you want acccess to properties of the
    /// linear system that are not otherwise exposed in the
    /// <c>PolynomialLeastSquares</c> class.  It
    /// can also be used to solve the same system for various right-hand sides without
    /// expensive re-factoring.
    /// </remarks>
    public DoubleLeastSquares LeastSquaresSolution
    {
      get {return leastSqSolution_;}
    }

    #endregion
    #region ICloneable implementation
    /// <summary>
    /// Creates a deep copy of this <c>PolynomialLeastSquares</c> object.
    /// </summary>
    /// <returns>A deep copy of this <c>PolynomialLeastSquares</c> object.</returns>
    public Object Clone() 
    {
      // The private constructor skips validation and fitting. Every field is then set from a
      // clone, so the copy shares nothing with this instance.
      return new PolynomialLeastSquares()
        {
        designMatrix_ = (DoubleMatrix) designMatrix_.Clone(),
        leastSqSolution_ = (DoubleLeastSquares)leastSqSolution_.Clone(),
        degree_ = degree_,
        fittedPolynomial_ = (Polynomial)fittedPolynomial_.Clone()
      };
    }
    #endregion
    #region public methods
    /// <summary>
    /// Returns the errors in the polynomial coefficents given the yError.
    /// </summary>
    /// <param name="yError">The estimated yError.</param>
    /// <returns>The vector of errors in the polynomial coefficients.</returns>
    public DoubleVector CoeffErrorEstimate(Double yError)
    {
      // Each coefficient error is yError·sqrt of a diagonal entry of (AᵀA)⁻¹, recomputed on every
      // call. For x = {0, 1} and degree 1, AᵀA = [[2, 1], [1, 2]]. Its inverse has diagonal 2/3,
      // so yError 1 gives about 0.816 for each coefficient.
      DoubleMatrix n = NMathFunctions.Inverse(
        NMathFunctions.TransposeProduct(designMatrix_, designMatrix_));
      return yError * NMathFunctions.Sqrt(n.Diagonal());
    }
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
