using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>
    /// Class controlling the temperature used in an annealing minimization run.
    /// </summary>
    ///
    /// <remarks>
    /// Simulated annealing requires that the temperature is varied in a very specific manner.
    /// The schedule defines a temperature path that linearly approaches zero.
    /// <para>
    /// The number of steps as well as the number of iterations per
    /// step can be specified and dynamically changed during the
    /// annealing run.
    /// </para>
    /// </remarks>
    [Serializable]
    public class LinearAnnealingSchedule : AnnealingScheduleBase
    {
        /// <summary>
        /// Constructs a default <c>LinearAnnealingSchedule</c> given the number of steps and the number
        /// of iterations per step.
        /// </summary>
        ///
        /// <param name="steps">The number of steps in the linear schedule.</param>
        ///
        /// <param name="iterations">The number of iterations to perform at <b>each</b> step.</param>
        ///
        /// <param name="startTemperature">The temperature value to linearly approach zero. <paramref name="startTemperature"/>
        /// must be non-negative.</param>
        ///
        /// <remarks>
        /// The tolerance is set to the default tolerance of the annealing schedule.
        /// </remarks>
        public LinearAnnealingSchedule( int steps, int iterations, double startTemperature )
            : this( steps, iterations, startTemperature, DEFAULT_TOLERANCE )
        {
        }

        /// <summary>
        /// Create a new <c>LinearAnnealingSchedule</c> with the specified tolerance.
        /// </summary>
        ///
        /// <param name="steps">The number of steps in the linear schedule.</param>
        ///
        /// <param name="iterations">The number of iterations to perform at <b>each</b> step.</param>
        ///
        /// <param name="startTemperature">The temperature value to linearly approach zero. <paramref name="startTemperature"/>
        /// must be non-negative.</param>
        ///
        /// <param name="tolerance">The target tolerance for the schedule.
        /// It should be greater than zero.
        /// </param>
        public LinearAnnealingSchedule( int steps, int iterations, double startTemperature, double tolerance )
        {
            // Only steps, iterations and the start temperature are checked; tolerance is stored as
            // given.
            if ( steps < 1 )
                throw new InvalidArgumentException( "Must have at least one step." );

            if ( iterations < 1 )
                throw new InvalidArgumentException( "Must have at least one iteration." );

            if ( startTemperature < 0.0 )
                throw new InvalidArgumentException( "Must have a non-negative starting temperature." );

            iter_ = iterations;
            steps_ = steps;
            // 10 steps of 100 iterations give 1000.
            totalIters_ = steps_ * iter_;
            temp_ = startTemperature;
            tolerance_ = tolerance;
        }

        #region AnnealingScheduleBase Interface

        /// <summary>
        /// Gets or sets the total iteration count.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>Setting this property sets the iterations per step to the
        /// total divided by the number of steps, rounded down.</para>
        /// </remarks>
        public override int TotalIterations
        {
            get { return totalIters_; }
            set
            {
                if ( value < 1 )
                    throw new InvalidArgumentException( "Must have at least one iteration." );

                if ( value < steps_ )
                    throw new InvalidArgumentException( "Must have at least one iteration per step." );

                totalIters_ = value;
                // Integer division: a total of 1005 over 10 steps gives 100 per step, while
                // totalIters_ keeps 1005. A total below steps_ is rejected above, so each step runs
                // at least one iteration.
                iter_ = totalIters_ / steps_;
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the number of iterations at each temperature step.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>This is an iteration count for <b>each</b> step.  The actual
        /// maximum number of iterations in the annealing minimization
        /// is steps * iterations.</para>
        /// </remarks>
        public int Iterations
        {
            get { return iter_; }
            set
            {
                if ( value < 1 )
                    throw new InvalidArgumentException( "Must have at least one iteration." );

                iter_ = value;
                // Keeps totalIters_ equal to iter_ * steps_.
                totalIters_ = iter_ * steps_;
            }
        }

        /// <summary>
        /// Gets or sets the highest temperature step to evaluate.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>The value must be non-negative.</para>
        /// </remarks>
        public double StartingTemperature
        {
            get { return temp_; }
            set
            {
                if ( value < 0.0 )
                    throw new InvalidArgumentException( "Must have a non-negative starting temperature." );

                temp_ = value;
            }
        }

        /// <summary>
        /// Deep copy of this instance.
        /// </summary>
        public override object Clone()
        {
            // Rebuilt through the constructor, so totalIters_ becomes steps_ * iter_, dropping any
            // remainder left by the TotalIterations setter.
            return new LinearAnnealingSchedule( steps_, iter_, temp_, tolerance_ );
        }

        public override bool Equals( object o )
        {
            if ( o == null || o.GetType() != this.GetType() )
                return false;

            LinearAnnealingSchedule s = (LinearAnnealingSchedule)o;

            // Ignores tolerance and the current step.
            return ( steps_ == s.steps_ && iter_ == s.iter_ && temp_ == s.temp_ );
        }

        public override int GetHashCode()
        {
            int hc = 1;

            // Uses the same fields as Equals, so equal schedules hash alike.
            hc ^= steps_;
            hc ^= iter_;
            hc ^= temp_.GetHashCode();

            return hc;
        }

        internal override AnnealingHistory.Step Next( AnnealingHistory.Step step )
        {
            AnnealingHistory.Step nextStep = new AnnealingHistory.Step();

            nextStep.SetMaximumIterations( iter_ );
            nextStep.SetTemperature( temp_ );

            // T_k = T0 − k·T0/(steps − 1) for k = 0 … steps − 1; T0 = 10 over 5 steps gives 10,
            // 7.5, 5, 2.5, 0. The last value lands on zero up to rounding, and any value ≤ 0
            // switches the fluctuations off. A single step stays at T0 and avoids dividing by
            // zero.
            if ( steps_ > 1 )
                nextStep.SetTemperature( nextStep.Temperature - ( currentStep_ * ( temp_ / ( steps_ - 1 ) ) ) );

            // The new step shares the previous step's simplex, so the search continues from where
            // the last temperature left it.
            nextStep.SetSimplex( step.Simplex );

            // Incremented after the temperature uses it. Minimize loops until it reaches Steps.
            currentStep_++;

            return nextStep;
        }

        /// <summary>
        /// Returns a value indicating whether two instances of the
        /// <see cref="LinearAnnealingSchedule" /> type are equal.
        /// </summary>
        ///
        /// <param name="left">The instance on the left side of the equality operator.</param>
        ///
        /// <param name="right">The instance on the right side of the equality operator.</param>
        ///
        /// <returns>
        /// 	<para>This operator returns <see langword="true" /> if the values of its
        /// operands are equal, <see langword="false" /> otherwise.</para>
        /// </returns>
        public static bool operator ==( LinearAnnealingSchedule left, LinearAnnealingSchedule right )
        {
            // Cast to object so the null checks do not call this operator again.
            if ( (object)left == null )
                return ( (object)right == null ) ? true : false;

            return left.Equals( right );
        }

        /// <summary>
        /// Returns a value indicating whether two instances of the
        /// <see cref="CenterSpace.NMath.Analysis.LinearAnnealingSchedule" /> type are not equal.
        /// </summary>
        ///
        /// <param name="left">The instance of type <c>LinearAnnealingSchedule</c> on the
        /// left side of the inequality operator.</param>
        ///
        /// <param name="right">The instance of type <c>LinearAnnealingSchedule</c> on the
        /// right side of the inequality operator.</param>
        ///
        /// <returns>
        /// 	<para>This operator returns <see langword="true" /> if the values of its
        /// operands are not equal, <see langword="false" /> otherwise.</para>
        /// </returns>
        public static bool operator !=( LinearAnnealingSchedule left, LinearAnnealingSchedule right )
        {
            return !( left == right );
        }

        #region Private Data

        int iter_;
        double temp_;

        #endregion

        #region Serialization

        private const string StartingTemperatureName = "StartingTemperature";
        private const string IterationsName          = "Iterations";

        #endregion
    }
}
