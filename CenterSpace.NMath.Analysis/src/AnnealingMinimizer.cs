using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>
    /// A simulated annealing-based implementation of the N-dimensional minimizer.
    /// </summary>
    /// 	
    /// <remarks>
    /// Simulated annealing (Kirkpatrick, 1983) is a relatively new method
    /// for solving optimization problems.  The method is analogous to the
    /// thermodynamic phenomenon of annealing.  Metals that are heated to a
    /// high temperature and slowly cooled become stronger than metals that
    /// are rapidly cooled.  Under the right conditions, the slowly cooled
    /// metal can reach a minimum energy state.
    /// 
    /// <para>
    /// The function to be minimized is evaluated, first, at N + 1 points,
    /// where N is the dimension of the domain.  These points define the
    /// initial simplex S.  The T temperature at which to start the thermal
    /// fluctuations is specified by an <see cref="AnnealingScheduleBase"/>
    /// object.
    /// </para>
    ///
    /// <para>
    /// For each temperature given by the schedule, the function values of the
    /// simplex points are perturbed by random thermal fluctuations proportional
    /// to the temperature.  The point with the highest perturbed value is then
    /// reflected through the opposite face of the simplex, and the simplex is
    /// expanded or contracted depending on the result.  If no better point is
    /// found, the simplex shrinks around its lowest point.  The lowest point
    /// found over all temperatures is returned as the minimum.
    /// </para>
    /// </remarks>
    [Serializable]
    public class AnnealingMinimizer : IMultiVariableMinimizer, ICloneable
    {
        #region Protected Data

        /// <summary>
        /// Minimize advances this schedule's step counter through Next, so the schedule carries run
        /// state for everything holding this reference.
        /// </summary>
        protected AnnealingScheduleBase schedule_;
        protected RandomNumberGenerator rand_;
        protected bool keepHistory_;
        protected AnnealingHistory history_;
        /// <summary>
        /// Starts at Double.MaxValue, so ToleranceMet is false until a run has finished at least
        /// one step.
        /// </summary>
        protected double error_ = Double.MaxValue;

        #endregion

        /// <summary>
        /// Create an annealing minimizer.
        /// </summary>
        /// 
        /// <remarks>
        /// You must specify the annealing schedule, which contains the number of
        /// temperature steps to use in the minimization and the number of simplex
        /// evaluations to do at each temperature.
        /// <para>
        /// Annealing algorithms depend on using a source of random numbers.  This
        /// class uses a single, static random number generator.  By default, it is
        /// a <see cref="RandGenMTwist"/> (Mersenne Twister) generator.  The static
        /// random number generator does not get re-initialized with each new
        /// minimizer instance.
        /// </para>
        /// <para>
        /// If you want high-quality randomness, then set the
        /// <see cref="DefaultRandomNumberGenerator"/> property in a static
        /// constructor of your application.  All new annealing minimizer
        /// instances will then use your random number generator by default.
        /// </para>
        /// </remarks>
        /// <param name="schedule">
        /// The annealing schedule to follow during minimization.
        /// </param>
        public AnnealingMinimizer(AnnealingScheduleBase schedule)
        {
            schedule_ = schedule;
            // Copies the reference, not the generator. Every minimizer built with the default
            // draws from one shared sequence, and a later change to DefaultRandomNumberGenerator
            // does not reach this instance.
            rand_ = DEFAULT_RANDOM_NUMBER_GENERATOR;
        }

        /// <summary>
        /// Used only by Clone, which fills every field itself. The bool only gives this constructor
        /// a signature distinct from the public one.
        /// </summary>
        private AnnealingMinimizer( bool ignore )
        {
        }

        #region Properties

        /// <summary>
        /// Gets or sets the default random number generator used by annealing minimizers.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>
        /// This property is static.	It sets the random-number generator used in all
        /// new annealing minimizer instances.
        /// </para>
        /// </remarks>
        public static RandomNumberGenerator DefaultRandomNumberGenerator
        {
            get { return DEFAULT_RANDOM_NUMBER_GENERATOR; }
            // Affects only minimizers constructed afterwards; existing instances keep the
            // generator they captured.
            set { DEFAULT_RANDOM_NUMBER_GENERATOR = value; }
        }

        /// <summary>
        /// The random number generator to use in the minimization algorithm.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>
        /// This property gets and sets the random-number generator for <b>this</b>
        /// annealing minimizer instance.
        /// </para>
        /// </remarks>
        public RandomNumberGenerator RandomNumberGenerator
        {
            get { return rand_; }
            set { rand_ = value; }
        }

        /// <summary>
        /// The history of x- and f(x)-values evaluated.
        /// </summary>
        /// 
        /// <remarks>
        /// The history is only recorded when <see cref="KeepHistory"/> is true.
        /// </remarks>
        public AnnealingHistory History
        {
            get { return history_; }
        }

        /// <summary>
        /// The annealing schedule to follow during minimization.
        /// </summary>
        public AnnealingScheduleBase Schedule
        {
            get { return schedule_; }
            set { schedule_ = value; }
        }

        /// <summary>
        /// Switch turns on and off minimizing history record keeping.
        /// </summary>
        public bool KeepHistory
        {
            get { return keepHistory_; }
            set { keepHistory_ = value; }
        }

        /// <summary>
        /// The error of the last temperature step of the minimization.
        /// </summary>
        public double Error
        {
            get { return error_; }
        }

        /// <summary>
        /// True if the minimum error is below the tolerance.
        /// </summary>
        public bool ToleranceMet
        {
            // Uses <=, while MinimizeStep stops a step early only on a strictly smaller error.
            // Requires a non-null schedule.
            get { return error_ <= schedule_.Tolerance; }
        }

        #endregion

        #region ICloneable Interface

        /// <summary>
        /// Create a deep copy of this annealing minimizer.
        /// </summary>
        public object Clone()
        {
            AnnealingMinimizer minimizer = new AnnealingMinimizer( false );

            minimizer.schedule_ = schedule_.Clone() as AnnealingScheduleBase;
            minimizer.rand_     = rand_.Clone() as RandomNumberGenerator;

            // history_ is null until a run with KeepHistory set, and the clone keeps that.
            if ( history_ == null )
                minimizer.history_ = null;
            else
                minimizer.history_  = history_.Clone() as AnnealingHistory;

            minimizer.keepHistory_  = keepHistory_;
            minimizer.error_        = error_;

            return minimizer;
        }

        #endregion

        #region Serialization

        private const string ScheduleName    = "Schedule";
        private const string RandomName      = "Random";
        private const string KeepHistoryName = "KeepHistory";
        private const string HistoryName     = "History";
        private const string ErrorName       = "Error";

        #endregion

        #region IMultiVariableMinimizer Interface

        /// <summary>
        /// Minimize f(x) using a starting point x.
        /// </summary>
        /// 
        /// <param name="f">
        /// The function to be minimized.
        /// </param>
        /// <param name="x">
        /// A starting point in the domain of <paramref name="f"/>.
        /// </param>
        /// <returns>A minimum computed by the minimization algorithm.</returns>
        /// 
        /// <remarks>
        /// A single run of a minimization algorithm is rarely able to find a global
        /// minimum.  A good minimizer will be use different starting points to avoid
        /// finding a local minimum that is not a global minimum, or no minimum at all.
        /// <para>
        /// Although the iterations are capped at each temperature step, the <see cref="Error"/>
        /// members could exceed the <see cref="AnnealingScheduleBase.Tolerance"/> if the steps specified by the annealing
        /// schedule are not sufficient to reach a point where the error is below the tolerance.
        /// </para>
        /// </remarks>
        public DoubleVector Minimize( MultiVariableFunction f, DoubleVector x )
        {
            // Initialize our numbers based on the input vector and create the simplex
            DoubleMatrix simplex = new DoubleMatrix( x.Length + 1, x.Length  );
            // min stays null if the schedule has no steps left, or if every step stops on
            // tolerance before trying a point. Only points evaluated in reflect become a step
            // minimum; the starting vertices never do.
            DoubleVector min = null;
            double minvalue = double.MaxValue;

            // Row 0 is x, and row i is x with coordinate i-1 raised by 1.0, giving N+1 vertices.
            // For x = (3, 5) the rows are (3, 5), (4, 5), (3, 6).
            simplex.Row(0)[Slice.All] = x;
            for ( int i = 1; i < simplex.Rows; i++ )
            {
                simplex.Row(i)[Slice.All] = x;
                simplex[i,i-1] = simplex[i,i-1] + 1.0;
            }

            // Reset the history
            if ( keepHistory_ )
            {
                // With KeepHistory off, the previous run's history stays in place.
                history_ = new AnnealingHistory( f );
            }

            // The seed step only carries the starting simplex into the first call to Next.
            AnnealingHistory.Step step = new AnnealingHistory.Step();
            step.SetSimplex( simplex );

            // Next advances CurrentStep, which ends this loop. A schedule already at its last step
            // runs no step at all.
            while ( schedule_.CurrentStep < schedule_.Steps )
            {
                step = schedule_.Next( step );

                // Next hands every step the same matrix object, so without this the history would
                // show only its final state.
                if ( keepHistory_ )
                    step.SetSimplex( (DoubleMatrix)step.Simplex.Clone() );

                MinimizeStep( f, rand_, schedule_.Tolerance, step );

                if ( keepHistory_ )
                    history_.Steps.Add( step );

                // Strict < keeps the earliest step on ties. The result is the best over all
                // temperatures, not the last step's.
                if ( step.MinimumValue < minvalue )
                {
                    min = step.MinimumPoint;
                    minvalue = step.MinimumValue;
                }
            }

            // Reached only when every step returns. An exception from f skips this call and leaves
            // the schedule at the step it reached.
            schedule_.Reset();
            // Error describes the last step, which need not be the step that produced min. With no
            // steps run it stays at the seed step's Double.MaxValue.
            error_ = step.Error;

            return min;
        }
        #endregion

        #region Algorithm Specific Stuff

        /// <summary>
        /// Simulated Annealing's version of the nonlinear simplex method with random thermal fluctuations.
        /// </summary>
        /// 
        /// <param name="f">The multivariable function to be minimized.</param>
        /// <param name="rand">The random number generator to use.</param>
        /// <param name="tolerance">The error at which the step stops early.</param>
        /// <param name="step">The data for a single temperature.</param>
        internal static DoubleVector MinimizeStep( MultiVariableFunction f, RandomNumberGenerator rand, double tolerance, AnnealingHistory.Step step )
        {
            int ihi;
            int ilo;
            double estimate;
            double high;
            double low;
            double nhigh;
            double swap;
            double thermalFlux;

            // psum is the sum of the vertex rows. reflect keeps it current incrementally, and it
            // must be recomputed after any other change to the simplex.
            DoubleVector psum = NMathFunctions.Sum( step.Simplex );
            // Transposed so each vertex is a column for ApplyColumns; y[i] holds the unperturbed f
            // of row i.
            DoubleVector y = step.Simplex.Transpose().ApplyColumns( f.Function );

            // Iterations counts evaluations of f and starts at zero for each new step.
            while ( step.Iterations < step.MaximumIterations )
            {
                // Despite the names, high ends up holding the smallest perturbed value (index
                // ilo), low the largest (index ihi), and nhigh the second largest.
                ilo = 0;
                ihi = 1;
                high = y[0];

                // -T·ln(u) is non-negative for u ≤ 1, so existing vertices look worse by a random
                // amount; T = 2, u = 0.5 adds about 1.386. At T = 0 no numbers are drawn.
                if ( step.Temperature > 0 )
                    high -= step.Temperature * Math.Log( rand.NextDouble() );

                nhigh = high;
                low = y[1];

                if ( step.Temperature > 0 )
                    low -= step.Temperature * Math.Log( rand.NextDouble() );
                // Orders the first two values so the loop starts from consistent extremes.
                if ( high > low )
                {
                    ihi = 0;
                    ilo = 1;
                    nhigh = low;
                    low = high;
                    high = nhigh;
                }

                for ( int i = 2; i < y.Length; i++ )
                {
                    thermalFlux = y[i];
                    if ( step.Temperature > 0 )
                        thermalFlux -= step.Temperature * Math.Log( rand.NextDouble() );
                    
                    // Ties move ilo to the later index.
                    if ( thermalFlux <= high )
                    {
                        ilo = i;
                        high = thermalFlux;
                    }
                    if ( thermalFlux > low )
                    {
                        nhigh = low;
                        ihi = i;
                        low = thermalFlux;
                    }
                    else if ( thermalFlux > nhigh )
                        nhigh = thermalFlux;
                }

                // Compares the largest and smallest perturbed values, scaled by 10 before the
                // tolerance test.
                step.SetError( 10.0 * MinimizerBase.CalculateError( low, high ) );
                if ( step.Error < tolerance )
                {
                    // The lowest vertex is swapped into row 0 in both y and the simplex, so the
                    // returned row 0 is the best vertex. The old row 0 is cloned first because it
                    // is overwritten next.
                    swap = y[0];
                    y[0] = y[ilo];
                    y[ilo] = swap;
                    DoubleVector next = (DoubleVector)step.Simplex.Row( 0 ).Clone();
                    step.Simplex[0, Slice.All] = step.Simplex[ilo, Slice.All];
                    step.Simplex[ilo, Slice.All] = next;
                    break;
                }

                // Books two evaluations up front, for the reflection plus an expansion or
                // contraction. The final else refunds one when only the reflection ran.
                step.SetIterations( step.Iterations + 2 );
                // fac -1 reflects vertex ihi through the opposite face; 2 expands and 0.5
                // contracts along the same line.
                estimate = reflect( f, rand, ref y, ref psum, ihi, ref low, -1.0, step );

                // A reflection at or below the smallest perturbed value tries going twice as far.
                if ( estimate <= high )
                {
                    estimate = reflect( f, rand, ref y, ref psum, ihi, ref low, 2.0, step );
                }
                else if ( estimate >= nhigh )
                {
                    // low may already hold the accepted reflection's value, so the contraction is
                    // judged against that.
                    thermalFlux = low; // Save the initial value
                    estimate = reflect( f, rand, ref y, ref psum, ihi, ref low, 0.5, step );

                    // The contraction did not improve, so every vertex but ilo moves halfway
                    // toward it; (4, 5) with lowest (3, 5) becomes (3.5, 5). y is refreshed with
                    // unperturbed values.
                    if ( estimate >= thermalFlux )
                    {
                        for ( int i = 0; i < step.Simplex.Rows; i++ )
                        {
                            if ( i != ilo )
                            {
                                // psum is reused as scratch for the new vertex and becomes the sum
                                // again only after the loop.
                                psum = 0.5 * ( step.Simplex.Row(i) + step.Simplex.Row(ilo) );
                                step.Simplex[i, Slice.All] = psum;
                                y[i] = f.Evaluate( psum );
                            }
                        }

                        // The shrink costs N evaluations, one per moved vertex.
                        step.SetIterations( step.Iterations + step.Simplex.Cols );
                        psum = NMathFunctions.Sum( step.Simplex );
                    }
                }
                else
                    step.SetIterations( step.Iterations - 1 );
            }

            // We need to limit the iterations to the maximum allowed
            if ( step.Iterations > step.MaximumIterations )
                step.SetIterations( step.MaximumIterations );

            // One pass can add 2 + N evaluations after a single check, which is why the count
            // above is clamped. Row 0 is the lowest vertex only after the tolerance exit.
            return step.Simplex.Row( 0 );
        }

        #region Algorithm Specific Stuff

        /// <summary>
        /// Extrapolates by a factor fac through the face of the simplex across
        /// from the high point, tries it, and replaces the high point if the new
        /// point is better.  The simulated annealing modification using the random
        /// number generator to produce random thermal fluctuations occurs here.
        /// </summary>
        /// 
        /// <param name="f">The multivariable function to be solved.</param>
        /// <param name="rand">The random number generator to use.</param>
        /// <param name="y">A vector of the f(x) values of the simplex points.</param>
        /// <param name="psum">The sum of the simplex points.</param>
        /// <param name="ihi">The index of the highest point.</param>
        /// <param name="yhi">The value of the f(x) of the highest point.</param>
        /// <param name="fac">The extrapolation factor.</param>
        /// <param name="step">The data for a single temperature.</param>
        /// <returns>The value of the extrapolated point.</returns>
        private static double reflect( MultiVariableFunction f,
            RandomNumberGenerator rand, ref DoubleVector y,
            ref DoubleVector psum, int ihi, ref double yhi, double fac,
            AnnealingHistory.Step step )
        {
            // ptry = fac1·(psum − row) + fac·row, that is, (1 − fac) times the centroid of the
            // other N vertices plus fac times the vertex. For vertices (0,0), (1,0), (0,1), with
            // ihi at (1,0) and fac = -1: psum = (1,1), fac1 = 1, fac2 = 2, ptry = (-1,1).
            double fac1 = (1.0 - fac)/step.Simplex.Cols;
            double fac2 = fac1 - fac;

            DoubleVector ptry = ( psum * fac1 ) - ( step.Simplex.Row( ihi ) * fac2 );
            double ytry = f.Evaluate( ptry );

            // Recorded from the unperturbed value before the acceptance test, so a trial point
            // that is rejected can still become the step minimum.
            if ( ytry < step.MinimumValue )
            {
                step.SetMinimumPoint( ptry );
                step.SetMinimumValue( ytry );
            }

            double thermalFlux = ytry;
            if ( step.Temperature > 0.0 )
            {
                // ln(u) ≤ 0, so the trial value is lowered, the opposite sign to the vertex
                // fluctuation. Both push toward accepting moves.
                thermalFlux += step.Temperature * Math.Log( rand.NextDouble() );
            }

            // y keeps the unperturbed ytry, while yhi takes the perturbed value the caller
            // compares against.
            if ( thermalFlux < yhi )
            {
                y[ihi] = ytry;
                yhi = thermalFlux;
                // Must run before the row is overwritten, since it subtracts the old vertex.
                psum = psum + ( ptry - step.Simplex.Row( ihi ) );
                step.Simplex[ihi, Slice.All] = ptry;
            }

            // The perturbed value is returned whether or not the point was accepted.
            return thermalFlux;
        }
        #endregion

        /// <summary>
        /// One instance serves every minimizer created with the default.
        /// </summary>
        private static RandomNumberGenerator DEFAULT_RANDOM_NUMBER_GENERATOR =
            new RandGenMTwist();
    }

        #endregion

}
