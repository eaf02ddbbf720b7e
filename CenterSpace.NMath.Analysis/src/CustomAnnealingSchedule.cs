using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{

  /// <summary>
  /// Class for specifying a custom <see cref="AnnealingScheduleBase">annealing
  /// schedule</see>.
  /// </summary>
  /// <seealso cref="AnnealingScheduleBase"/>
  /// <seealso cref="LinearAnnealingSchedule"/>
  /// <seealso cref="ExponentialAnnealingSchedule"/>
  /// <seealso cref="LogarithmicAnnealingSchedule"/>
  [Serializable]
  public class CustomAnnealingSchedule : AnnealingScheduleBase
  {

    #region Constructors

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and using the specified number of iterations per step.
    /// </summary>
    ///
    /// <param name="iteration">Number of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="temperatures"/>
    /// is null or empty.</exception>
    /// <exception cref="InvalidArgumentException"><paramref name="iteration"/> is
    /// less than 1.</exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int iteration,
      params double[] temperatures) : this(iteration, new DoubleVector(temperatures))
    {}

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and using the specified number of iterations per step.
    /// </summary>
    ///
    /// <param name="iteration">Number of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="temperatures"/>
    /// is null or empty.</exception>
    /// <exception cref="InvalidArgumentException"><paramref name="iteration"/> is
    /// less than 1.</exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int iteration,
      DoubleVector temperatures) : this(iteration, temperatures, DEFAULT_TOLERANCE)
    {}


    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and a corresponding list of number of iterations per
    /// step.
    /// </summary>
    ///
    /// <param name="iterations">List of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="iterations"/>
    /// is null or empty.</exception>
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <paramref name="temperatures"/>
    /// differ in lenth.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int[] iterations,
      params double[] temperatures) : this(iterations, new DoubleVector(temperatures))
    {}

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and a corresponding list of number of iterations per
    /// step.
    /// </summary>
    ///
    /// <param name="iterations">List of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="iterations"/>
    /// is null or empty.</exception>
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <paramref name="temperatures"/>
    /// differ in lenth.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int[] iterations,
      DoubleVector temperatures) : this(iterations, temperatures, DEFAULT_TOLERANCE)
    {}


    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and using the specified number of iterations per step.
    /// The convergence tolerance of the sampler using this scheduler is also
    /// specified here.
    /// </summary>
    ///
    /// <param name="iteration">Number of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <param name="tolerance">Convergence tolerance.</param>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="iterations"/> is null or empty.
    /// </exception>
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <paramref name="temperatures"/>
    /// differ in lenth.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int iteration,
      double[] temperatures, double tolerance) : this(iteration,
      new DoubleVector(temperatures), tolerance)
    {}

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and using the specified number of iterations per step.
    /// The convergence tolerance of the sampler using this scheduler is also
    /// specified here.
    /// </summary>
    ///
    /// <param name="iteration">Number of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <param name="tolerance">Convergence tolerance.</param>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is null or empty.
    /// </exception>
    /// <exception cref="InvalidArgumentException"><paramref name="iteration"/> is
    /// less than 1.</exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int iteration, DoubleVector temperatures,
      double tolerance)
    {
      // The iteration count is validated before the temperatures, so an input with both problems
      // reports the iteration error.
      if (iteration < 1)
      {
        throw new InvalidArgumentException(
          "Must have at least one iteration.");
      }
      if (temperatures.Length <= 0)
      {
        throw new InvalidArgumentException(
          "Must have at least one temperature.");
      }
      // Every step gets the same count. One entry per temperature keeps Iterations and
      // Temperatures the same length, which both setters check against steps_.
      this.iters_ = new int[temperatures.Length];
      for (int i=0; i < this.iters_.Length; i++)
      {
        this.iters_[i] = iteration;
      }
      // Zero passes this check and only strictly negative values are rejected, so a schedule such
      // as {5, 0, 0} is accepted.
      if (NMathFunctions.MinValue(temperatures) < 0.0)
      {
        throw new InvalidArgumentException(
          "Temperatures must be positive.");
      }
      // This is an exact comparison, so a last value like 1e-300 is rejected. Only the final entry
      // must be zero; earlier zeros are allowed.
      if (temperatures[temperatures.Length - 1] != 0.0)
      {
        throw new InvalidArgumentException(
          "Last temperature must be zero.");
      }
      this.temps_ = temperatures;
      // Equals the sum of the per-step counts, e.g. 10 iterations over 4 temperatures gives 40. In
      // an unchecked context a product above int.MaxValue wraps around.
      this.totalIters_ = iteration * this.iters_.Length;
      // steps_ is the length the Temperatures and Iterations setters compare new vectors against.
      this.steps_ = this.temps_.Length;
      this.tolerance_ = tolerance;
    }

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a
    /// list of temperatures and a corresponding list of number of iterations per
    /// step.  The convergence tolerance of the sampler using this scheduler is
    /// also specified here.
    /// </summary>
    ///
    /// <param name="iterations">List of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <param name="tolerance">Convergence tolerance.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="iterations"/>
    /// is null or empty.</exception>
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <paramref name="temperatures"/>
    /// differ in lenth.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int[] iterations, double[] temperatures,
      double tolerance) : this(iterations, new DoubleVector(temperatures),
      tolerance)
    {}

    /// <summary>
    /// Construct a <see cref="CustomAnnealingSchedule"/> object using a list
    /// of temperatures and a corresponding list of number of iterations per
    /// step.  The convergence tolerance of the sampler using this scheduler is
    /// also specified here.
    /// </summary>
    ///
    /// <param name="iterations">List of iterations per temperature step.</param>
    /// <param name="temperatures">Scheduled temperatures.</param>
    /// <param name="tolerance">Convergence tolerance.</param>
    /// <exception cref="InvalidArgumentException"><paramref name="iterations"/>
    /// is null or empty.</exception>
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <paramref name="temperatures"/>
    /// differ in lenth.
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> contains a negative value.  (Only positive
    /// temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException">
    /// <paramref name="temperatures"/> is not zero.  (The last temperature must
    /// be zero to allow the annealing process to complete.)
    /// </exception>
    public CustomAnnealingSchedule(int[] iterations, DoubleVector temperatures,
      double tolerance)
    {
      // The lengths are compared before emptiness, so two empty inputs pass here and are rejected
      // by the next check instead.
      if (iterations.Length != temperatures.Length)
      {
        throw new MismatchedSizeException(
          "Must have same number of iterations as temperatures", iterations.Length,
          temperatures.Length);
      }
      if (iterations.Length <= 0)
      {
        throw new InvalidArgumentException(
          "Must have at least one temperature and iteration.");
      }
      int sum = 0;
      for (int i=0; i < iterations.Length; i++)
      {
        // Each step needs at least one iteration. A zero or negative entry is rejected before any
        // field is assigned, so a failed construction sets nothing.
        if (iterations[i] <= 0)
        {
          throw new InvalidArgumentException(
            "Iterations must be positive.");
        }
        sum += iterations[i];
      }
      if (NMathFunctions.MinValue(temperatures) < 0.0)
      {
        throw new InvalidArgumentException(
          "Temperatures must be positive.");
      }
      if (temperatures[temperatures.Length - 1] != 0.0)
      {
        throw new InvalidArgumentException(
          "Last temperature must be zero.");
      }
      // The caller's array is stored, not copied. Later changes to it, and writes made by the
      // TotalIterations setter, are shared with the caller.
      this.iters_ = iterations;
      this.temps_ = temperatures;
      this.totalIters_ = sum;
      this.steps_ = this.temps_.Length;
      this.tolerance_ = tolerance;
    }

    /// <summary>
    /// Don't allow users to use a 0-arg constructor.
    /// </summary>
    protected CustomAnnealingSchedule() {}

    #endregion


    #region Properties
    /// <summary>
    /// Gets or sets the list of temperatures to be scheduled.
    /// </summary>
    /// <exception cref="MismatchedSizeException"><paramref name="temperatures"/>
    /// and <see cref="Iterations"/> have different lengths.  Remember to reset 
    /// <see cref="Iterations"/> before accessing <see cref="Temperatures"/>.
    /// </exception>
    /// <exception cref="InvalidArgumentException"><paramref name="temperatures"/>
    /// contains a negative value.  (Only positive temperatures make sense.)
    /// </exception>
    /// <exception cref="InvalidArgumentException"><paramref name="temperatures"/>
    /// is not zero.  (The last temperature must be zero to allow the annealing
    /// process to complete.)
    /// </exception>
    public DoubleVector Temperatures
    {
      get { return this.temps_; }
      set
      {
        // The length must equal the current step count, so this setter cannot change how many
        // steps the schedule has.
        if (value.Length != this.steps_)
        {
          throw new MismatchedSizeException(
            "Must have same number of temperatures as iterations.", value.Length,
            this.steps_);
        }
        // The same rules as the constructors: no negative value, and the last value exactly zero.
        if (NMathFunctions.MinValue(value) < 0.0)
        {
          throw new InvalidArgumentException(
            "Temperatures must be positive.");
        }
        if (value[value.Length - 1] != 0.0)
        {
          throw new InvalidArgumentException(
            "Last temperature must be zero.");
        }
        this.temps_ = value;
        this.steps_ = this.temps_.Length;
      }
    }

    /// <summary>
    /// Gets or sets the number of iterations per temperature step.  The length of
    /// <see cref="Iterations"/> should be equal to the length of the
    /// <see cref="Temperatures"/> vector.
    /// </summary>
    ///
    /// <exception cref="MismatchedSizeException">
    /// <paramref name="iterations"/> and <see cref="Temperatures"/> have different
    /// lengths.  Remember to reset <see cref="Temperatures"/> before accessing
    /// <see cref="Temperatures"/>.
    /// </exception>
    /// <exception cref="InvalidArgumentException"><paramref name="iterations"/>
    /// contains negative values.  (We can't go backwards in time!)</exception>
    public int[] Iterations
    {
      get { return this.iters_; }
      set
      {
        if (value.Length != this.steps_)
        {
          throw new MismatchedSizeException(
            "Must have same number of iterations as temperatures.", value.Length,
            this.steps_);
        }
        // The sum is built while every entry is validated. totalIters_ and iters_ are replaced
        // only after the whole array passes, so a bad entry leaves the old state intact.
        int sum = 0;
        for (int i=0; i < value.Length; i++)
        {
          if (value[i] <= 0)
          {
            throw new InvalidArgumentException(
              "Iterations must be positive.");
          }
          sum += value[i];
        }
        this.totalIters_ = sum;
        this.iters_ = value;
        // temps_ is unchanged here, so this reassigns the same step count.
        this.steps_ = this.temps_.Length;
      }
    }

    /// <summary>
    /// Gets or sets the total number of iterations.  (I.e., the sum of
    /// the <see cref="Iterations"/> vector.)
    /// </summary>
    /// <exception cref="InvalidArgumentException"><paramref name="value"/> is
    /// zero or negative.  (We can't go backwards in time!)</exception>
    /// <remarks>Setting the total number of iterations overwrites any
    /// setting in <see cref="Iterations"/>.</remarks>
    public override int TotalIterations
    {
      get { return this.totalIters_; }
      set
      {
        if (value < 1)
        {
          throw new InvalidArgumentException(
            "Must have at least one iteration.");
        }
        if (value < this.iters_.Length)
        {
          throw new InvalidArgumentException(
            "Must have at least one iteration per step.");
        }
        // The total is spread evenly, with the remainder on the last step. For example, 10 over 3
        // steps gives 3, 3, 4.
        this.totalIters_ = value;
        int sum = this.totalIters_;
        int iterPerStep = sum/this.iters_.Length;
        // This writes into the existing iters_ array in place, so an array passed to a constructor
        // or to Iterations sees the new counts.
        for (int i=0; i < this.iters_.Length-1; i++)
        {
          this.iters_[i] = iterPerStep;
          sum -= iterPerStep;
        }
        this.iters_[this.iters_.Length-1] = sum;
      }
    }
    #endregion

    #region AnnealingScheduleBase overrides
    /// <summary>
    /// Creates a deep copy of this scheduler.
    /// </summary>
    /// <returns>A deep copy of this <see cref="CustomAnnealingSchedule"/>
    /// scheduler.</returns>
    public override Object Clone()
    {
      // The array and the vector are cloned so the copy shares neither with this instance.
      return new CustomAnnealingSchedule((int[]) this.iters_.Clone(),
                                         (DoubleVector) this.temps_.Clone(),
                                         this.tolerance_);
    }

    /// <summary>
    /// Compares this object with another.
    /// </summary>
    /// <param name="o">Object to compare to.</param>
    /// <returns><see langword="true"/> if <paramref name="o"/>
    /// equals this object in value, <see langword="false"/>
    /// otherwise.</returns>
    public override bool Equals(Object o)
    {
      // An exact type match is required, so an instance of a derived type never equals a base
      // instance.
      if (o == null || o.GetType() != GetType())
      {
        return false;
      }
      CustomAnnealingSchedule that = (CustomAnnealingSchedule) o;
      if (this.iters_.Length != that.iters_.Length)
      {
        return false;
      }
      for (int i=0; i < this.iters_.Length; i++)
      {
        if (this.iters_[i] != that.iters_[i])
        {
          return false;
        }
      }
      return (this.temps_ == that.temps_);
    }


    /// <summary>
    /// Returns the hash code for this object.
    /// </summary>
    /// <remarks>
    /// <para>The hash code for an object is used in hashing algorithms and data
    /// structures such as a hash table, that store objects in groups according
    /// to their hash code.</para>
    ///
    /// <para>Objects that compare equal must have the same hash code, which
    /// of course means that unequal objects may have the same hash code.</para>
    /// </remarks>
    /// <returns>Hash code for this object.</returns>
    public override int GetHashCode() 
    {
      // Because XOR ignores order, the iteration counts hash the same in any order. Equal pairs
      // cancel: {5, 5} contributes nothing.
      int hashcode = 1;
      hashcode ^= this.temps_.GetHashCode();
      for (int i=0; i < this.iters_.Length; i++)
      {
        hashcode ^= this.iters_[i].GetHashCode();
      }
      return hashcode;
    }
    
    /// <summary>
    /// Reads the entries at CurrentStep before advancing the counter, so each call consumes exactly
    /// one scheduled step.
    /// </summary>
    internal override AnnealingHistory.Step Next(
      AnnealingHistory.Step step)
    {
      AnnealingHistory.Step curr =
        new AnnealingHistory.Step();
      curr.SetMaximumIterations(this.Iterations[
        this.CurrentStep]);
      curr.SetTemperature(this.Temperatures[
        this.CurrentStep]);
      // The simplex is carried forward, so each temperature step continues from where the previous
      // one ended.
      curr.SetSimplex(step.Simplex);
      this.currentStep_++;
      return curr;
    }
    #endregion

    #region operators
    /// <summary>
    /// Is one CustomAnnealingSchedule object equal to another.
    /// </summary>
    /// <param name="left">The left hand side of the equality.</param>
    /// <param name="right">The right hand side of the equality.</param>
    /// <returns>True if they are equal, false otherwise.</returns>
    public static bool operator==(CustomAnnealingSchedule left,
      CustomAnnealingSchedule right) 
    {
      // Casting to Object makes the null test use reference comparison instead of calling this
      // operator again.
      if ((Object) left == null)
      {
        return (Object) right == null;
      }
      return left.Equals((Object) right);
    }

    /// <summary>
    /// Is one CustomAnnealingSchedule object not equal to another.
    /// </summary>
    /// <param name="left">The left hand side of the inequality.</param>
    /// <param name="right">The right hand side of the inequality.</param>
    /// <returns>True if they are not equal, false otherwise.</returns>
    public static bool operator!=(CustomAnnealingSchedule left,
      CustomAnnealingSchedule right) 
    {
      return !(left == right);
    }
    #endregion

    #region fields
    private const String TemperaturesName = "Temperatures";
    private const String IterationsName = "Iterations";

    private DoubleVector temps_;
    private int[] iters_;
    #endregion
  }
}
/* namespace CenterSpace.NMath.Analysis */
