/*
 * Contract for least-squares minimizers starting at x0, also exposing a FinalResidual value.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
	public interface INonlinearLeastSqMinimizer : ICloneable
	{
		DoubleVector Minimize(
			DoubleMultiVariableFunction f, DoubleVector x0);

		double FinalResidual { get; }
	}
}
