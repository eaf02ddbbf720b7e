using System;
using System.Collections;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// When using cross-validation of a data matrix, the algorithm computes 
  /// error statistics for an empirical distribution of the regression 
  /// functions by choosing a subsample of the data, the <c>Training
  /// Set</c>, applying the algorithm to it, and treating the rest of the 
  /// data, the <c>Testing Set</c>, as an independent sample to 
  /// compute error statistics.  This is repeated until the results are 
  /// stable.
  /// </summary>
  /// <remarks>
  /// KFoldSubsets is an implemenation of ICrossValidationSubsetts that uses 
  /// K-fold cross-validation of a data matrix when estimating the standard 
  /// error of an algorithm.  The testing subsets are randomly chosen 
  /// subsets of the data rows, based on the specified value of K, 
  /// that <i>partitions</i> the data; no row is both in the 
  /// testing set and in the training set.
  /// </remarks>
  [ Serializable ]
  public class KFoldSubsets : ICrossValidationSubsets
  {
    #region Constructors

    /// <summary>  
    /// Constructs a KFoldSubsets instance for the specified number of testing
    /// sets.
    /// </summary>
    /// <param name="k">Number of testing sets to generate.</param> 
    /// <remarks>
    /// A default random number generator is used to randomly select
    /// rows to go into the testing sets.
    /// </remarks>
    public KFoldSubsets( int k )
      : this( k, new RandGenUniform() )
    {}

    /// <summary>  
    /// Constructs a KFoldSubsets instance for the specified number of testing
    /// sets, and random number generator.
    /// </summary>
    /// <param name="k">Number of testing sets to generate.</param> 
    /// <param name="rng">Random number generator to use.</param>
    public KFoldSubsets( int k, RandGenUniform rng )
    {
      // k is stored without checking. GetSubsets divides by k_, so a value of 0 fails there rather
      // than here.
      k_ = k;
      rng_ = rng;
    }

    private KFoldSubsets()
    {}
    #endregion // Constructors

    #region Properties
    /// <summary>How many testing sets to generate.</summary>
    public int K
    {
      get
      {
        return k_;
      }
      set
      {
        // No check is made here either, so a zero or negative K only shows up at the next
        // GetTestingSubsets call.
        k_ = value;
      }
    }

    /// <summary>
    /// Number of subsets computed by <c>GetTestingSubsets</c>.  
    /// </summary>
    /// <value>
    /// If matrix has <c>n</c> rows, and K &lt; n then
    /// <list>
    /// <item>
    /// <description>
    /// if n is a multiple of K then
    /// NumSubsets is n/k.
    /// </description>
    /// </item>
    /// <item>
    /// <description>
    /// if n is not a multiple of K, then
    /// NumSubsets is n/k + 1.
    /// </description>
    /// </item>
    /// </list>
    /// </value>
    public int NumSubsets
    {
      get
      {
        return numSubsets_;
      }
    }

    /// <summary>
    /// Access to the underlying random number generator.
    /// </summary>
    public RandGenUniform RandomNumberGenerator
    {
      get
      {
        return rng_;
      }
    }
    #endregion // Properties

    #region ICrossValidationSubsets
    /// <summary>
    /// Creates a deep copy of this KFoldSubsets instance.
    /// </summary>
    /// <returns>An object that is a deep copy of this KFoldSubsets.</returns>
    public Object Clone()
    {
      KFoldSubsets myClone = new KFoldSubsets();
      myClone.k_ = k_;
      // The generator is cloned, so the copy draws its own sequence and changing its bounds does
      // not affect this instance.
      myClone.rng_ = (RandGenUniform)rng_.Clone();
      myClone.numSubsets_ = numSubsets_;
      return myClone;
    }

    /// <summary>
    /// Computes the testing subsets of row numbers to be used to estimate
    /// the standard error of an algorithm's regression function.
    /// </summary>
    /// <param name="independentData">
    /// Independent data matrix. Each row is a record of data
    /// on individuals.
    /// </param>
    /// <param name="dependentData">
    /// Dependent data matrix. Each row is a record of data
    /// on individuals.
    /// </param>
    /// <returns>Testing subsets of row numbers.</returns>
    public Subset[] GetTestingSubsets( DoubleMatrix  independentData, 
      DoubleMatrix dependentData )
    {
      // Both matrices have to describe the same rows, because the subsets hold row numbers that
      // index both of them.
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "Independent data and matrix and " +
          "dependent data matrix must have the same number of rows" );
      }
      else
      {
        return GetSubsets( independentData.Rows );
      }
    }

    /// <summary>
    /// Computes the testing subsets of row numbers to be used to estimate
    /// the standard error of an algorithm's regression function.
    /// </summary>
    /// <param name="independentData">
    /// Independent data DataFrame. Each row is a record of data
    /// on individuals.
    /// </param>
    /// <param name="dependentData">
    /// Dependent data DataFrame. Each row is a record of data
    /// on individuals.
    /// </param>
    /// <returns>Testing subsets of row numbers.</returns>
    public Subset[] GetTestingSubsets( DataFrame independentData, 
      DataFrame dependentData )
    {
      if ( independentData.Rows != dependentData.Rows )
      {
        throw new InvalidArgumentException( "Independent data and matrix and " +
          "dependent data matrix must have the same number of rows" );
      }
      else
      {
        return GetSubsets( independentData.Rows );
      }
    }
    #endregion // ICrossValidationSubsets

    #region protected Methods
    private Subset[] GetSubsets( int numData )
    {
      // The bounds are set again on every draw in GetNextRandInt. Setting them here only gives the
      // generator a starting state.
      rng_.LowerBound = 0.0;
      rng_.UpperBound = k_ - 1;

      // This is a ceiling division: it gives the number of groups of size k_. Example: 10 rows
      // with k_ = 3 gives 4 subsets with sizes 3, 3, 3 and 1.
      if ( numData % k_ == 0 )
        numSubsets_ = numData / k_;
      else
        numSubsets_ = (int)(numData / k_) + 1;

      Subset[] testing = new Subset[numSubsets_];

      // This pool holds the row indices still unassigned. Each chosen index is removed, so no row
      // appears in two subsets and every row ends up in exactly one.
      ArrayList all = new ArrayList( numData );

      for( int i = 0; i < numData; i++ )
        all.Add( i );

      for ( int sub = 0; sub < numSubsets_; sub++)
      {
        // Only the last subset can be short; it takes whatever rows remain in the pool.
        int len = Math.Min( k_, all.Count );  
        testing[sub] = new Subset( len );

        for( int j = 0; j < len; j++ )
        {
          // The argument is the highest valid position in the pool, so the returned index always
          // lies in [0, all.Count - 1].
          int testIndex = GetNextRandInt( all.Count - 1 );
          testing[sub][j] = (int)all[testIndex];
          all.RemoveAt( testIndex );
        }
      }
      return testing;
    }

    private int GetNextRandInt( int max )
    {
      // With a single row left there is only one choice, so no random draw is made.
      if ( max == 0 )
        return max;

      // A draw uniform on [0, max + 1) is mapped to an integer by finding the unit interval that
      // contains it. Example: max = 3 and a draw of 2.7 gives 2.
      rng_.UpperBound = max + 1;
      double val = rng_.NextDouble();
      // This default covers draws in [max, max + 1), which the loop never tests, so the result is
      // never above max.
      int result = max;
      for ( int i = 0; i < max; i++ )
      {
        if ( val >= i && val < i + 1)
        {
          result = i;
          break;
        }
      }
      return result;
    }
    #endregion // Protected Methods

    const string KName_ = "K";
    const string RNGName_ = "RNG";
    const string NumSubsetsName_ = "NumSubsets";

    int k_;
    RandGenUniform rng_;
    int numSubsets_;
  }
}
