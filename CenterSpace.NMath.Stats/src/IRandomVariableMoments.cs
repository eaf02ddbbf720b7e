namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// The standard first four moments of a random variable: mean, variance,
  /// skewness, and kurtosis.
  /// </summary>
  /// <seealso cref="BasicStatistics"/>
  /// <remarks>
  /// <para>
  /// <b>Mean</b>. The arithmetic average of a random variable  sample. 
  /// </para>
  /// <para>
  /// <b>Variance</b>. The square of the standard deviation.
  /// </para>
  /// <para>
  /// <b>Skewness</b>. A measure of the asymmetry of a distribution.
  /// It is defined in terms of the third central moment of a distribution.
  /// </para>
  /// <para>
  /// <b>Kurtosis</b>. A measure of the peakedness of a distribution.
  /// It is defined in terms of the fourth central moment of a distribution.
  /// </para>  
  /// </remarks>
  public interface IRandomVariableMoments
  {
    /// <summary>
    /// The arithmetic mean.
    /// </summary>
    double Mean { get; }
    /// <summary>
    /// The variance.
    /// </summary>
    double Variance { get; }
    /// <summary>
    /// Kurtosis, a measure of the flatness of the distribution.
    /// </summary>
    double Kurtosis { get; }
    /// <summary>
    /// Skewness, a measure of the asymmetry of the distribution.
    /// </summary>
    double Skewness { get; }
  }
}
