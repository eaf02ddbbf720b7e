/*
 * Names the right, left and two-sided alternatives a hypothesis test may take.
 */
namespace CenterSpace.NMath.Stats
{
  public enum HypothesisType { Right, Left, TwoSided }
}
