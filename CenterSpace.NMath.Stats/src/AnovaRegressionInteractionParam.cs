using System;

namespace CenterSpace.NMath.Stats
{

  /// <summary>
  /// Encapsulates the analysis-of-variance results related to an interaction
  /// between two factors.
  /// </summary>
  /// <remarks>
  /// The <c>AnovaRegressionInteractionParam</c> class is derived from the 
  /// <see cref="AnovaRegressionParameter"/> class. It provides
  /// anova information about an interaction between two factors.
  /// </remarks>
  [Serializable]
    public class AnovaRegressionInteractionParam : AnovaRegressionParameter
  {
    #region Fields
    private const string factorANameName_ = "factorAName";
    private const string factorALevelTypeName_ = "factorALevelType";
    private const string factorALevelName_ = "factorALevel";
    private const string factorBNameName_ = "factorBName";
    private const string factorBLevelTypeName_ = "factorBLevelType";
    private const string factorBLevelName_ = "factorBLevel";
    private string factorAName_;
    private object factorALevel_;
    private string factorBName_;
    private object factorBLevel_;
    #endregion // Fields

    #region Constructors

    private AnovaRegressionInteractionParam() { }

    internal AnovaRegressionInteractionParam( LinearRegression lr,
      int paramIndex, double sumOfSquares,
      string factorA, object factorALevel, string factorB, object factorBLevel ) :
      base( lr, paramIndex, sumOfSquares )
    {
      factorAName_ = factorA;
      factorALevel_ = factorALevel;
      factorBName_ = factorB;
      factorBLevel_ = factorBLevel;
    }
    #endregion // Constructors

    #region Properties
    /// <summary>
    /// The label assigned to the first factor.
    /// </summary>
    public string FactorAName
    {
      get { return factorAName_; }
    }

    /// <summary>
    /// The level of the first factor corresponding to the interaction parameter.
    /// </summary>
    public object FactorALevel
    {
      get { return factorALevel_; }
    }

    /// <summary>
    /// The label assigned to the second factor.
    /// </summary>
    public string FactorBName
    {
      get { return factorBName_; }
    }

    /// <summary>
    /// The level of the second factor corresponding to the interaction parameter.
    /// </summary>
    public object FactorBLevel
    {
      get { return factorBLevel_; }
    }
    #endregion // Properties

    #region Object methods

    /// <summary>
    /// Determines whether two AnovaRegressionInteractionParams are equal by 
    /// comparing their factor names and levels.
    /// </summary>
    /// <param name="obj">The object to compare.</param>
    /// <returns><c>true</c> if the AnovaRegressionInteractionParams are equal,
    /// otherwise <c>false</c>.</returns>
    public override bool Equals( object obj )
    {
      // Check for null and compare run-time types.
      AnovaRegressionInteractionParam param = obj as AnovaRegressionInteractionParam;
      if( param == null )
        return false;
      // The names and levels must be non-null here, or Equals throws.
      if( factorAName_.Equals( param.factorAName_ ) &&
        factorALevel_.Equals( param.factorALevel_ ) &&
        factorBName_.Equals( param.factorBName_ ) &&
        factorBLevel_.Equals( param.factorBLevel_ ) )
        return true;
      /*
      * Since a_level_i*a_level_j is the same as a_level_j*a_level_i, we need
      * to make sure to test for this like if we were comparing for A*b and B*a.
      */
      if( factorAName_.Equals( param.factorBName_ ) &&
        factorALevel_.Equals( param.factorBLevel_ ) &&
        factorBName_.Equals( param.factorAName_ ) &&
        factorBLevel_.Equals( param.factorALevel_ ) )
        return true;
      return false;
    }

    /// <summary>
    /// Computes a hash code based the factor names and levels.
    /// </summary>
    /// <returns>A hash code.</returns>
    public override int GetHashCode()
    {
      // Each factor's name and level are hashed together and combined without regard to order,
      // so two params that Equals matches with their factors swapped hash the same.
      return ( factorAName_ + factorALevel_ ).GetHashCode() ^ ( factorBName_ + factorBLevel_ ).GetHashCode();
    }
    #endregion // Object methods

    #region ICloneable members
    /// <summary>
    /// Creates a shallow copy, that is, the properties are copied with no clones 
    /// being created. Currently this is a deep copy because the only properties 
    /// are values, but if the implementation changes there could be references 
    /// that are copied during the creation of the clone.
    /// </summary>
    /// <returns>A shallow copy.</returns>
    public new object Clone()
    {
      // Level objects are shared with the original and not cloned.
      AnovaRegressionInteractionParam arip = new AnovaRegressionInteractionParam();
      arip.paramIndex_ = paramIndex_;
      arip.parameterValue_ = parameterValue_;
      arip.degreesOfFreedom_ = degreesOfFreedom_;
      arip.modelVariance_ = modelVariance_;
      arip.parameterVariance_ = parameterVariance_;
      arip.sumOfSquares_ = sumOfSquares_;
      arip.factorAName_ = factorAName_;
      arip.factorALevel_ = factorALevel_;
      arip.factorBName_ = factorBName_;
      arip.factorBLevel_ = factorBLevel_;
      return arip;
    }
    #endregion // ICloneable members
  }
}
