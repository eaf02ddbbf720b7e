using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
  /// <summary>
  /// Represents a one dimensional bracket of a function.
  /// </summary>
  /// <remarks>
  /// <para>
  /// This class can be used to find the minimum of one dimensional
  /// functions.
  /// </para>
  /// <para>
  /// If <i>x<sub>0</sub></i> and <i>x<sub>1</sub></i> are arbitrary
  /// points with <i>x<sub>0</sub></i> &lt; <i>x<sub>1</sub></i>,
  /// a new Bracket object can be created using
  /// 
  /// <code language="C#">
  /// Bracket b = new Bracket( f, x0,x1 );
  /// </code>
  /// 
  /// The constructor computes all of the bracket values: a 3 point
  /// pattern surrounding either the minimum or maximum of the function
  /// is found. In other words, the function f can be one variable function
  /// which uni-modal or a one variable function which is uni-modal
  /// with reversed signs.  The remainder of this discussion will
  /// concern itself only with finding minimums.
  /// </para>
  /// <para>
  /// The 3 point pattern may be thought of as a bracket, so any function
  /// in the NMath library which takes a Bracket as a parameter will
  /// find the minimum of the function.
  /// </para>
  /// <para>
  /// NMath provides a few classes which implement one dimensional
  /// minimizing algorithms. Each of these classes can accept a
  /// Bracket as a parameter to their <c>Minimize</c> methods to
  /// find the minimums. For example the code to find the minimum 
  /// of a function using <see cref="GoldenMinimizer"/> is:
  /// 
  /// <code language="C#">
  /// double x0 = 0.5;
  /// double x1 = 2.0;
  /// Bracket b = new Bracket( f, x0, x1 );
  /// GoldenMinimizer minimizer = new GoldenMinimizer();
  /// double xMin = minimizer.Minimize( b );
  /// </code>
  /// </para>
  /// </remarks>
  [Serializable]
  public class Bracket : ICloneable
  {
    #region Static Fields

    private const string LowerName = "Lower";
    private const string InteriorName = "Interior";
    private const string UpperName = "Upper";
    private const string FLowerName = "FLower";
    private const string FInteriorName = "FInterior";
    private const string FUpperName = "FUpper";
    private const string FunctionName = "Function";

    /// <summary>
    /// The golden ratio, used as the default factor by which each new trial point extends the
    /// bracket.
    /// </summary>
    private const double GOLD = 1.618033988749895;

    #endregion Static Fields

    #region Instance Fields

    private double lower_;
    private double interior_;
    private double upper_;
    private double flower_;
    private double finterior_;
    private double fupper_;
    private OneVariableFunction f_;

    #endregion Instance Fields

    #region Constructors

    /// <summary>
    /// Constructs using initial guesses.
    /// </summary>    
    /// <param name="f">The function to find a bracket for.</param>
    /// <param name="x0">The first guess.</param>
    /// <param name="x1">The second guess.  Must be greater than <paramref name="x0"/>.</param>
    /// <exception cref="InvalidArgumentException" >
    /// If <paramref name="x0"/> >= <paramref name="x1"/>.
    /// </exception>
    public Bracket( OneVariableFunction f, double x0, double x1 )
    {
      // Only the order is checked. Evaluating f may still give an infinity later, which
      // ComputeValues rejects.
      if ( x0 >= x1 )
      {
        throw new InvalidArgumentException( "The points are not in order. " +
          "x0 must be less than x1." );
      }

      this.lower_ = x0;
      this.interior_ = x1;
      this.f_ = f;

      this.ComputeValues();
    }

    private Bracket()
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// The lower value of the bracket
    /// </summary>
    public double Lower
    {
      get { return lower_; }
    }

    /// <summary>
    /// The interior value of the bracket
    /// </summary>
    public double Interior
    {
      get { return interior_; }
    }

    /// <summary>
    /// The upper value of the bracket
    /// </summary>
    public double Upper
    {
      get { return upper_; }
    }

    /// <summary>
    /// The lower function value
    /// </summary>
    /// <returns>
    /// The lower function value, <c> FLower == f.Evaluate( Lower )</c>
    /// </returns>
    public double FLower
    {
      get { return flower_; }
    }

    /// <summary>
    /// The interior function value
    /// </summary>
    /// <returns>
    /// The interior function value, <c>FInterior ==
    /// f.Evaluate( interior )</c>
    /// </returns>     
    public double FInterior
    {
      get { return finterior_; }
    }

    /// <summary>
    /// The upper function value
    /// </summary>
    /// <returns>
    /// The upper function value, <c>FUpper == f.Evaluate( Upper )</c>
    /// </returns>
    public double FUpper
    {
      get { return fupper_; }
    }

    /// <summary>
    /// The one variable function
    /// </summary>
    /// <returns>The function.</returns>
    public OneVariableFunction Function
    {
      get { return f_; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a copy of the bracket object. 
    /// </summary>
    public object Clone()
    {
      // f_ is cloned as well, so the copy does not share the function object.
      return new Bracket() 
      { 
        lower_ = lower_, 
        interior_ = interior_,
        upper_ = upper_,
        flower_ = flower_,
        finterior_ = finterior_,
        fupper_ = fupper_,
        f_ = (OneVariableFunction)f_.Clone() 
      };
    }

    /// <summary>
    /// Downhill bracketing. It leaves finterior_ &lt;= flower_ and finterior_ &lt;= fupper_ (or
    /// leaves the loop early with an equivalent triple), and then orders lower_ &lt;= upper_.
    /// </summary>
    private void ComputeValues()
    {
      const double MAXIMUM_MAGNIFICATION = 100.0;

      flower_ = f_.Evaluate( this.lower_ );
      finterior_ = f_.Evaluate( this.interior_ );
      double temp;
      // Swaps so the search moves downhill from lower_ toward interior_; upper_ may therefore end
      // up below lower_ until the final swap.
      if ( finterior_ > flower_ )
      {
        temp = this.lower_;
        this.lower_ = this.interior_;
        this.interior_ = temp;
        temp = flower_;
        flower_ = finterior_;
        finterior_ = temp;
      }

      this.upper_ = this.interior_ + GOLD * ( this.interior_ - this.lower_ );
      this.fupper_ = f_.Evaluate( this.upper_ );

      const double epsilon = double.Epsilon;

      // Repeats while the function still falls past upper_; each pass shifts the triple outward by
      // one point.
      while ( this.finterior_ > this.fupper_ )
      {
        // An infinite value means the function does not rise, so no bracket exists.
        if ( double.IsInfinity( this.fupper_ ) )
        {
          throw new InvalidArgumentException( "Reached " + this.fupper_ +
            ". Bracket cannot be found." );
        }

        double qmid;
        double r = ( this.interior_ - this.lower_ ) * ( this.finterior_ - this.fupper_ );
        double q = ( this.interior_ - this.upper_ ) * ( this.finterior_ - this.flower_ );
        // The vertex of the parabola through the three points. The denominator is held to at least
        // epsilon in magnitude, keeping its sign, so that collinear points do not divide by zero.
        qmid =
          this.interior_ - ( ( this.interior_ - this.upper_ ) * q - ( this.interior_ - this.lower_ ) * r )
          / ( 2.0 * Sign( Math.Max( Math.Abs( q - r ), epsilon ), ( q - r ) ) );

        // A parabolic step may reach at most 100 times the last interval beyond upper_.
        double qlim = this.interior_ + MAXIMUM_MAGNIFICATION * ( this.upper_ - this.interior_ );
        double fq;
        if ( ( this.interior_ - qmid ) * ( qmid - this.upper_ ) > 0.0 ) // qmid between interior_ and upper_
        {
          fq = f_.Evaluate( qmid );
          if ( fq < this.fupper_ ) // proceed parabolically with qmid between interior_ and upper_
          {
            this.lower_ = this.interior_;
            this.interior_ = qmid;
            this.flower_ = this.finterior_;
            this.finterior_ = fq;

            // A minimum lies between interior_ and upper_; the triple (interior, qmid, upper) is
            // the bracket.
            break;
          }
          else if ( fq > this.finterior_ )
          {
            // Here qmid rises above interior_, so (lower, interior, qmid) brackets the minimum.
            this.upper_ = qmid;
            this.fupper_ = fq;
            break;
          }

          // The parabolic point was not useful, so the default golden extension is used.
          qmid = this.upper_ + GOLD * ( this.upper_ - this.interior_ );
          fq = f_.Evaluate( qmid );
        }
        else if ( ( this.upper_ - qmid ) * ( qmid - qlim ) > 0.0 ) // qmid between upper_ and the limit
        {
          fq = f_.Evaluate( qmid );
          if ( fq < this.fupper_ )
          {
            this.interior_ = this.upper_;
            this.upper_ = qmid;

            qmid = this.upper_ + GOLD * ( this.upper_ - this.interior_ );

            this.finterior_ = this.fupper_;
            this.fupper_ = fq;

            fq = f_.Evaluate( qmid );
          }
        }
        else if ( ( qmid - qlim ) * ( qlim - this.upper_ ) >= 0.0 ) // qmid beyond the limit
        {
          qmid = qlim;
          fq = f_.Evaluate( qmid );
        }
        else // reject parabolic fit, use default magnification
        {
          qmid = this.upper_ + GOLD * ( this.upper_ - this.interior_ );
          fq = f_.Evaluate( qmid );
        }

        this.lower_ = this.interior_;
        this.interior_ = this.upper_;
        this.upper_ = qmid;
        this.flower_ = this.finterior_;
        this.finterior_ = this.fupper_;
        this.fupper_ = fq;
      }

      // Restores ascending order after the bracket was built in the decreasing direction; the
      // function values are swapped with their points.
      if ( this.upper_ < this.lower_ )
      {
        temp = this.lower_;
        this.lower_ = this.upper_;
        this.upper_ = temp;
        temp = flower_;
        flower_ = fupper_;
        fupper_ = temp;
      }
    }

    private double Sign( double x, double y )
    {
      // Returns x with the sign of y, with zero counting as positive; x is used as a magnitude.
      return y >= 0.0 ? +x : -x;
    }
    #endregion Methods
  }
}
