/*
 * Names the bias choices; Natural is an alias with the same value as Biased.
 */
namespace CenterSpace.NMath.Stats
{
  public enum BiasType { Biased, Unbiased, Natural = Biased }
}
