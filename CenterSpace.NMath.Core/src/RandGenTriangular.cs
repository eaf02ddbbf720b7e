using System;

namespace CenterSpace.NMath.Core {

   /// <summary>
   /// Genrates Triangular Distribution random numbers.
   /// </summary>
   /// 
   /// <remarks>
   ///	<para>
   /// This is the appropriate random number generator to use when you want to
   /// generate random triangular variables, e.g. for rough estimates of 
   /// continuous distributions where actual data is unavailable.
   /// </para>
   /// </remarks>
   /// 
   /// <example>
   /// <para>
   /// The following example generates a vector of 1000 pseudo-random Triangular
   /// distributed numbers.
   /// </para>
   /// <code>  
   /// RandGenTriangular rng = new RandGenTriangular( -1, 1, 0, 1 );
   ///	
   ///// Generate 1000 random Triangular distributed numbers
   ///DoubleVector r = rng.Next( 1000 );
   ///	
   ///// Print them to the Console
   ///Console.WriteLine( "Random Triangularly distributed values with {0}", rng.ToString() );
   ///Console.WriteLine();
   ///for (int i = 0; i &lt; r.Length; i++) {
   ///  Console.WriteLine( r[i] );
   ///}
   /// </code>
   /// </example>
   /// 
   /// <seealso cref="RandomNumberGenerator"/>
   /// <seealso cref="RandGenMTwist"/>
   ///
   [Serializable]
   public class RandGenTriangular : RandomNumberGenerator {

      #region Constructors

      private static double DEFAULT_LOWER_BOUND = -1.0;
      private static double DEFAULT_UPPER_BOUND = 1.0;
      private static double DEFAULT_MODE = 0.0;

      /// <overloads>
      /// <summary>
      /// Constructs a random number generator of triangularly distributed deviates.
      /// </summary>
      /// </overloads>
      /// <summary>
      /// Constructs a <see cref="RandGenTriangular"/> with lower bound <c>-1</c>,
      /// upper bound <c>+1</c>, and mode <c>0</c>.
      /// </summary>
      /// <remarks>
      /// The underlying random number generator is initialized using the current time.
      /// </remarks>
      public RandGenTriangular() : this( DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND, DEFAULT_MODE ) { }

      /// <summary>
      /// Constructs a <see cref="RandGenTriangular"/> with lower bound <c>-1</c>,
      /// upper bound <c>+1</c>, and mode <c>0</c> and with the given seed.
      /// </summary>
      /// <param name="seed">Seed for the underlying random number generator.</param>
      public RandGenTriangular( int seed ) : this( DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND, DEFAULT_MODE, seed ) { }

      /// <summary>
      /// Constructs a <see cref="RandGenTriangular"/> with the specified
      /// lower bound, upper bound, and mode.
      /// </summary>
      /// <param name="lb">Lower bound of the triangular distribution.</param>
      /// <param name="ub">Upper bound of the triangular distribution.</param>
      /// <param name="m">Mode of the triangular distribution.</param>
      ///
      /// <remarks>
      /// The underlying random number generator is initialized using the current time.
      /// </remarks>
      ///
      /// <exception cref="InvalidArgumentException">
      /// If the bounds and the mode are not distinct, or the mode is not between
      /// the lower and upper bounds, an
      /// <see cref="InvalidArgumentException"/> exception is thrown.
      /// </exception>
      public RandGenTriangular( double lb, double ub, double m )
        :
        this( lb,
              ub,
              m,
              new RandomNumberGenerator.UniformRandomNumber( new RandGenMTwist().NextDouble ) )
      { }

      /// <summary>
      /// Constructs a <see cref="RandGenTriangular"/> with the specified
      /// lower bound, upper bound, and mode and with the given seed.
      /// </summary>
      /// <param name="lb">Lower bound of the triangular distribution.</param>
      /// <param name="ub">Upper bound of the triangular distribution.</param>
      /// <param name="m">Mode of the triangular distribution.</param>
      /// <param name="seed">Seed for the underlying random number generator.</param>
      /// 
      /// <exception cref="InvalidArgumentException">
      /// If the bounds and the mode are not distinct, or the mode is not between
      /// the lower and upper bounds, an
      /// <see cref="InvalidArgumentException"/> exception is thrown.
      /// </exception>
      public RandGenTriangular( double lb, double ub, double m, int seed )
        :
        this( lb,
              ub,
              m,
              new RandomNumberGenerator.UniformRandomNumber( new RandGenMTwist( seed ).NextDouble ) )
      { }

      /// <summary>
      /// Constructs triangularly distributed deviates with
      /// lower bound <c>-1</c>,
      /// upper bound <c>+1</c>, and mode <c>0</c>
      /// using the uniform deviate method <paramref name="rand"/>.
      /// </summary>
      /// <param name="rand">Specifies the uniform deviate method.</param>
      public RandGenTriangular( RandomNumberGenerator.UniformRandomNumber rand )
        :
        this( DEFAULT_LOWER_BOUND, DEFAULT_UPPER_BOUND, DEFAULT_MODE, rand ) { }

      /// <summary>
      /// Constructs triangularly distributed deviates with the specified
      /// lower bound, upper bound, and mode  using the uniform 
      /// deviate method <paramref name="rand"/>.
      /// </summary>
      /// <param name="lb">Lower bound of the triangular distribution.</param>
      /// <param name="ub">Upper bound of the triangular distribution.</param>
      /// <param name="m">Mode of the triangular distribution.</param>
      /// <param name="rand">Specifies the uniform deviate method.</param>
      /// <exception cref="InvalidArgumentException">
      /// If the bounds and the mode are not distinct, or the mode is not between
      /// the lower and upper bounds, an
      /// <see cref="InvalidArgumentException"/> exception is thrown.
      /// </exception>
      public RandGenTriangular( double lb,
                                double ub,
                                double m,
                                RandomNumberGenerator.UniformRandomNumber rand )
        :
        base( rand ) {
         SetParameters( lb, ub, m );
      }

      #endregion

      #region Serialization

      private const string LowerBoundName = "LowerBound";
      private const string UpperBoundName = "UpperBound";
      private const string ModeName = "Mode";

      #endregion

      #region Properties

      /// <summary>
      /// Gets the lower bound of the triangular distribution.
      /// </summary>
      ///
      /// <remarks>
      /// <c>LowerBound</c> is one of the parameters of the triangle
      /// distribution. Use <see cref="SetParameters"/> to change it.
      /// </remarks>
      public double LowerBound {
         get {
            return lowerBound_;
         }

      }

      /// <summary>
      /// Gets the upper bound of the triangular distribution.
      /// </summary>
      ///
      /// <remarks>
      /// <c>UpperBound</c> is one of the parameters of the triangle
      /// distribution. Use <see cref="SetParameters"/> to change it.
      /// </remarks>
      public double UpperBound {
         get {
            return upperBound_;
         }

      }

      /// <summary>
      /// Gets the mode of the triangular distribution.
      /// </summary>
      ///
      /// <remarks>
      /// <c>Mode</c> is one of the parameters of the triangle
      /// distribution. Use <see cref="SetParameters"/> to change it.
      /// </remarks>
      public double Mode {
         get {
            return mode_;
         }

      }

      #endregion

      #region ICloneable Overrides

      /// <summary>
      /// Creates a deep copy of this object.
      /// </summary>
      ///
      /// <returns> A copy of this object.</returns>
      ///
      /// <remarks>
      /// Creates a copy of this object, including the current state of the
      /// internal random number generator.
      /// </remarks>
      ///
      public override object Clone() {
         // A default instance is built first and then overwritten. Its own time-seeded generator
         // is replaced by a clone of this generator's uniform method, so both produce the same
         // sequence from here on.
         RandGenTriangular rng = new RandGenTriangular();
         rng.SetParameters( this.lowerBound_, this.upperBound_, this.mode_ );
         rng.UniformDeviateMethod = CloneUniformSource();
         return rng;
      }
      #endregion

      #region Random Number Generation

      /// <summary>
      /// Fills the given double array with pseudo-random values.
      /// </summary>
      ///
      /// <param name="v">Array that will hold the random values.</param>
      ///
      /// <remarks>
      /// Use this method to fill an existing array with pseudo-random doubles.
      /// </remarks>
      ///
      public override void Fill( double [] v ) {
         for (int i = 0; i < v.Length; i++) {
            v[i] = this.Next();
         }
      }

      /// <summary>
      /// Fills the given <see cref="DoubleComplex"/> array with pseudo-random values.
      /// </summary>
      ///
      /// <param name="v">Array that will hold the random values.</param>
      ///
      /// <remarks>
      /// Use this method to fill an existing array with pseudo-random DoubleComplexes.
      /// </remarks>
      ///
      public override void Fill( DoubleComplex [] v ) {
         for (int i = 0; i < v.Length; i++) {
            v[i] = new DoubleComplex( Next(), Next() );
         }
      }

      /// <summary>
      /// Returns a pseudo-random double number.
      /// </summary>
      ///
      /// <returns>
      /// A triangularly distributed random double number.
      /// </returns>
      ///
      public double Next() {

         double fraction = rand_();
         double random;

         // This is inverse-CDF sampling on the unit triangle, where modeStd_ is the mode's
         // position in [0, 1]. For example, with lb -1, ub 1 and m 0, modeStd_ is 0.5; a fraction
         // of 0.5 gives sqrt(0.25) = 0.5, which maps back to 0.
         if (fraction <= modeStd_) {
            random = Math.Sqrt( modeStd_ * fraction );
         } else {
            random = 1.0 - Math.Sqrt( (1.0 - modeStd_) * (1.0 - fraction) );
         }
         // The unit-interval sample is rescaled to [lowerBound_, upperBound_].
         return lowerBound_ + range_ * random;
      }

      /// <summary>
      /// Samples from the distribution used by the random number generator,
      /// returning a double.
      /// </summary>
      ///
      /// <returns>A triangularly distributed random double number.</returns>
      ///
      public override double NextDouble() {
         return Next();
      }

      /// <summary>
      /// Samples from the distribution used by the random number generator,
      /// returning a complex number where the real and the imaginary parts are
      /// chosen using the distribution.
      /// </summary>
      ///
      /// <returns>A triangularly distributed random DoubleComplex number.</returns>
      ///
      public override DoubleComplex NextDoubleComplex() {
         return new DoubleComplex( Next(), Next() );
      }

      #endregion

      #region Private Helper Methods

      /// <summary>
      /// Sets the shape parameters of the triangular distribution in a gauranteed way
      /// </summary>
      /// 
      /// <remarks>
      /// Here we check (1) for equality in the lower, upper, and mode, and 
      /// (2) we check that the bounding of the mode, i.e. that it is between the 
      /// lower and the upper bound. 
      /// 
      /// <para>This method then sets the lower and upper bounds and their relative differences</para> 
      /// </remarks>
      public void SetParameters( double lb, double ub, double m ) {

         // Distinct values keep range_ nonzero and avoid a degenerate triangle. The check runs
         // before the swap, so it does not depend on the order of the bounds.
         if (ub == lb || ub == m || m == lb) {
            string reason = String.Format( "Lower bound, {0}, upper bound, {1}, " +
               "and mode, {2}, must all be distinct.", lb, ub, m );
            throw new InvalidArgumentException( reason );
         }

         // Reversed bounds are accepted and swapped, so LowerBound always ends up at or below
         // UpperBound.
         if (ub < lb) {
            // swap "ub" with "lb"
            double temp = ub;
            ub = lb;
            lb = temp;
         }

         // After the swap the mode must lie strictly inside the bounds, since equality with either
         // bound was rejected above.
         if (m < lb || m > ub) {
            string reason = String.Format( "Mode, {0}, must be between the " +
               "lower bound, {1}, and the upper bound, {2}.", m, lb, ub );
            throw new InvalidArgumentException( reason );

         }

         lowerBound_ = lb;
         upperBound_ = ub;
         mode_ = m;
         // Fields are assigned only after every check passes, so an exception leaves the previous
         // parameters in place.
         range_ = upperBound_ - lowerBound_;
         // For example, bounds 0 and 10 with mode 2 give range_ 10 and modeStd_ 0.2.
         modeStd_ = (mode_ - lowerBound_) / range_;
      }
      #endregion

      #region Private Data Members

      private double lowerBound_;
      private double upperBound_;
      private double mode_;
      private double modeStd_;
      private double range_;

      #endregion
   }
}
