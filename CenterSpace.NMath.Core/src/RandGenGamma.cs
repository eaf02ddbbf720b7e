using System;

namespace CenterSpace.NMath.Core {
   /// <summary>
   /// Genrates Gamma distributed random numbers.
   /// </summary>
   /// 
   /// <remarks>
   ///	<para>
   /// This is the appropriate random number generator to use when you want to
   /// generate random gamma variates.
   /// </para>
   /// </remarks>
   /// 
   /// <example>
   /// <para>
   /// The following example generates a vector of 1000 pseudo-random Gamma
   /// distributed numbers.
   /// </para>
   /// <code>  
   /// RandGenGamma rng = new RandGenGamma( 1.2 );
   ///	
   ///// Generate 1000 random Gamma distributed numbers
   ///DoubleVector r = rng.Next( 1000 );
   ///	
   ///// Print them to the Console
   ///Console.WriteLine( "Random Gamma distributed values with {0}", rng.ToString() );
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
   public class RandGenGamma : RandomNumberGenerator {

      #region Serialization

      private const string OrderName = "Order";
      private const string ScaleName = "Scale";

      #endregion

      #region Constructors

      private static double DEFAULT_ORDER = 1.0;
      private static double DEFAULT_SCALE = 1.0;

      /// <overloads>
      /// <summary>
      /// Constructs a random number generator of gamma deviates.
      /// </summary>
      /// </overloads>
      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/>.
      /// </summary>
      /// <remarks>
      /// The underlying random number generator is initialized using the current time.
      /// </remarks>
      ///
      public RandGenGamma() : this( DEFAULT_ORDER, DEFAULT_SCALE ) {}

      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/> with the specified seed.
      /// </summary>
      /// <param name="seed">Seed for the underlying random number generator.</param>
      ///
      public RandGenGamma( int seed ) : this( DEFAULT_ORDER, DEFAULT_SCALE, seed ) {}

      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/> with the specified
      /// gamma order.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      ///
      /// <remarks>
      /// The underlying random number generator is initialized using the current time.
      /// </remarks>
      ///
      public RandGenGamma( double order ) : this( order, DEFAULT_SCALE ) {}

      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/> with the specified
      /// gamma order and seed.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      /// <param name="seed">Seed for the underlying random number generator.</param>
      ///
      public RandGenGamma( double order, int seed ) : this( order, DEFAULT_SCALE, seed ) {}

      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/> with the specified gamma order
      /// and scale parameter.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      /// <param name="scale">The gamma scale parameter.</param>
      ///
      /// <remarks>
      /// The underlying random number generator is initialized using the current time.
      /// </remarks>
      ///
      public RandGenGamma( double order, double scale )
         :
         this( order,
               scale,
               new RandomNumberGenerator.UniformRandomNumber( new RandGenMTwist().NextDouble ) )
      { }

      /// <summary>
      /// Constructs a <see cref="RandGenGamma"/> with the specified
      /// seed, gamma order and scale parameter.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      /// <param name="scale">The gamma scale parameter.</param>
      /// <param name="seed">Seed for the underlying random number generator.</param>
      ///
      public RandGenGamma( double order, double scale, int seed )
         :
         this( order,
               scale,
               new RandomNumberGenerator.UniformRandomNumber( new RandGenMTwist( seed ).NextDouble ) )
      { }

      /// <summary>
      /// Constructs gamma deviates using the uniform deviate method
      /// <paramref name="rand"/>.
      /// </summary>
      /// <param name="rand">Specifies the uniform deviate method.</param>
      ///
      public RandGenGamma( RandomNumberGenerator.UniformRandomNumber rand )
         :
         this( DEFAULT_ORDER, DEFAULT_SCALE, rand ) {}

      /// <summary>
      /// Constructs gamma deviates with the specified order using
      /// the uniform deviate method <paramref name="rand"/>.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      /// <param name="rand">Specifies the uniform deviate method.</param>
      ///
      public RandGenGamma( double order, RandomNumberGenerator.UniformRandomNumber rand )
         :
         this( order, DEFAULT_SCALE, rand ) {}

      /// <summary>
      /// Constructs gamma deviates with the specified order and scale parameters using
      /// the uniform deviate method <paramref name="rand"/>.
      /// </summary>
      /// <param name="order">The gamma order parameter.</param>
      /// <param name="scale">The gamma scale parameter.</param>
      /// <param name="rand">Specifies the uniform deviate method.</param>
      ///
      public RandGenGamma( double order, double scale,
         RandomNumberGenerator.UniformRandomNumber rand ) : base( rand ) {
         // Order and scale are not validated here, or in the property setters either.
         this.order_ = order;
         this.scale_ = scale;
         SetConstants();
      }

      private RandGenGamma( bool ignore ) {}

      #endregion

      #region Properties
      /// <summary>
      /// Gets or sets the gamma order parameter.
      /// </summary>
      ///
      /// <remarks>
      /// Modifying the value of a <see cref="RandGenGamma"/>'s
      /// <see cref="Order"/> property changes the future behavior
      /// of this random number generator.
      /// </remarks>
      ///
      public double Order {
         get {
            return order_;
         }
         set {
            this.order_ = value;
            SetConstants();
         }
      }

      /// <summary>
      /// Gets or sets the gamma scale parameter.
      /// </summary>
      ///
      /// <remarks>
      /// Modifying the value of a <see cref="RandGenGamma"/>'s
      /// <see cref="Scale"/> property changes the future behavior
      /// of this random number generator.
      /// </remarks>
      ///
      public double Scale {
         get {
            return this.scale_;
         }
         set {
            this.scale_ = value;
            SetConstants();
         }
      }

      #endregion

      #region ICloneable Overrides

      /// <summary>
      /// Creates a copy of this object.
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
         // The private constructor skips base setup. The uniform method is then assigned
         // explicitly as a clone, so the copy continues the same random sequence without sharing
         // state with this generator.
         RandGenGamma rng = new RandGenGamma( false );
         rng.order_ = order_;
         rng.scale_ = scale_;
         rng.UniformDeviateMethod = CloneUniformSource();
         rng.SetConstants();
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
      /// A gamma distributed random double number.
      /// </returns>
      ///
      public double Next() {
         double h1, g1;

         // For order below 1 this is an acceptance-rejection loop. C_ = 1 + order/e splits the
         // uniform draw between a power branch (h1 <= 1) and an exponential-tail branch (h1 > 1).
         // The loop only ends when a candidate is accepted.
         if (order_ < 1.0) {
            while (true) {
               h1 = C_ * rand_();
               if (h1 > 1.0) {
                  // Here h1 is in (1, C_], so (1 - h1)/(order/e) lies in [-1, 0). The log argument
                  // therefore stays in [0, 1) and g1 is at least 1.
                  g1 = 1.0 - Math.Log( 1.0 + (1.0 - h1) / (order_ / Math.E) );
                  if (rand_() <= Math.Pow( g1, order_ - 1.0 )) { break; }
               } else {
                  // With h1 in [0, 1] and order < 1, g1 = h1^(1/order) also lies in [0, 1].
                  g1 = Math.Pow( h1, 1.0 / order_ );
                  if ((rand_()) <= Math.Exp( -g1 )) { break; }
               }
            }
            return scale_ * g1;
         }

         // Order exactly 1 is the exponential distribution, sampled directly by inversion. For
         // example, a uniform draw of 0.5 with scale 2 gives about 1.386.
         if (order_ == 1.0) {
            return -scale_ * Math.Log( rand_() );
         }

         // For order above 1 this is a rejection method that uses the constants from SetConstants.
         // A_ is only real when order > 0.5, and that holds on this path.
         double g2, h2, h3, h4, f, q;

         do {
            g1 = (rand_());
            g2 = (rand_());
            // This is a logistic transform of a uniform draw. A draw of exactly 0 or 1 makes the
            // log infinite.
            h1 = A_ * Math.Log( g1 / (1.0 - g1) );
            h2 = order_ * Math.Exp( h1 );
            h3 = g1 * g1 * g2;
            h4 = B_ + Q_ * h1 - h2;
            f = h4 + D_ - T_ * h3;
         } while (!(f >= 0.0) && !(h4 >= Math.Log( h3 )));

         return scale_ * h2;
      }

      /// <summary>
      /// Samples from the distribution used by the random number generator,
      /// returning a double.
      /// </summary>
      ///
      /// <returns>A gamma distributed random double number.</returns>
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
      /// <returns>A gamma distributed random DoubleComplex number.</returns>
      ///
      public override DoubleComplex NextDoubleComplex() {
         return new DoubleComplex( Next(), Next() );
      }

      /// <summary>
      /// Every setter and constructor must call this after changing order_, because Next reads
      /// these cached values. For order 1.2: A_ = 1/sqrt(1.4) ~ 0.845, B_ ~ -0.186, Q_ ~ 2.383, C_
      /// ~ 1.441.
      /// </summary>
      private void SetConstants() {
         // For order <= 0.5 the square root is of a non-positive number, so A_ becomes infinity or
         // NaN. Only the order < 1 branch of Next avoids reading it.
         A_ = 1.0 / Math.Sqrt( 2.0 * order_ - 1.0 );
         B_ = order_ - Math.Log( 4.0 );
         Q_ = order_ + 1.0 / A_;
         T_ = 4.5;
         D_ = 1.0 + Math.Log( T_ );
         C_ = 1.0 + order_ / Math.E;
      }

      #endregion

      #region Private Data Members

      private double order_;
      private double scale_;

      private double A_;
      private double B_;
      private double Q_;
      private double T_;
      private double D_;
      private double C_;

      #endregion
   }
}
