/*
 * Keeps the older class name working as a thin subclass of DoublePCA, with each constructor
 * forwarding to the matching base one. Clone hides the base method with new and copies the same
 * protected fields into a PrincipalComponentAnalysis so copies keep this type; a call through a
 * DoublePCA reference still runs the base Clone.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
[Obsolete("Use DoublePCA for double-precision principal component analysis.")]
[Serializable]
public class PrincipalComponentAnalysis : DoublePCA, ICloneable {
  private PrincipalComponentAnalysis() {
  }

  public PrincipalComponentAnalysis(DoubleMatrix data) : base(data) {
  }

  public PrincipalComponentAnalysis(DoubleMatrix data, bool center, bool scale) : base(data, center, scale) {
  }

  public PrincipalComponentAnalysis(DataFrame data) : base(data) {
  }

  public PrincipalComponentAnalysis(DataFrame data, bool center, bool scale) : base(data, center, scale) {
  }

  public new object Clone() {
    PrincipalComponentAnalysis result = new PrincipalComponentAnalysis();
    result.x_ = (DoubleMatrix) x_.Clone();
    result.v_ = (DoubleMatrix) v_.Clone();
    result.d_ = (DoubleVector) d_.Clone();
    result.center_ = center_;
    result.scale_ = scale_;
    result.means_ = (DoubleVector) means_.Clone();
    result.norms_ = (DoubleVector) norms_.Clone();
    return result;
  }
}
}
