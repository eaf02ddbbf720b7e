using System;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>
    /// Base class of the schedules that control the temperature of a simulated annealing run.
    /// </summary>
    ///
    /// <remarks>
    /// A schedule is a sequence of <see cref="Steps"/> temperature steps. Each call to
    /// <c>Next</c> hands out the following step and advances <see cref="CurrentStep"/>;
    /// <see cref="Reset"/> starts the schedule over.
    /// </remarks>
    [Serializable]
    public abstract class AnnealingScheduleBase : ICloneable
    {
        /// <summary>
        /// Default tolerance of a schedule.
        /// </summary>
        protected static double DEFAULT_TOLERANCE = 0.0000001;

        /// <summary>
        /// Gets the number of temperature steps.
        /// </summary>
        public int Steps
        {
            get { return steps_; }
        }

        /// <summary>
        /// Gets the index of the next step to be handed out.
        /// </summary>
        public int CurrentStep
        {
            get { return currentStep_; }
        }

        /// <summary>
        /// Gets the tolerance at which a temperature step stops early.
        /// </summary>
        public double Tolerance
        {
            get { return tolerance_; }
        }

        /// <summary>
        /// Gets or sets the total number of iterations over all steps.
        /// </summary>
        public abstract int TotalIterations { get; set; }

        /// <summary>
        /// Starts the schedule over from its first step.
        /// </summary>
        public void Reset()
        {
            currentStep_ = 0;
        }

        /// <summary>
        /// Deep copy of this instance.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Returns the step after <paramref name="step"/> and advances <see cref="CurrentStep"/>.
        /// </summary>
        internal abstract AnnealingHistory.Step Next( AnnealingHistory.Step step );

        #region Protected Data

        protected int steps_;
        protected int totalIters_;
        protected int currentStep_;
        protected double tolerance_;

        #endregion
    }
}
