namespace CenterSpace.NMath.Stats
{
  /// <summary>
  /// Ascending or descending order for simple sorts using <c>Sort()</c>.
  /// </summary>
  public enum SortingType
  {
    /// <summary>
    /// Sort elements into in increasing order.
    /// </summary>
    Ascending,
    /// <summary>
    /// Sort elements into descending order.
    /// </summary>
    Descending
  }
}
