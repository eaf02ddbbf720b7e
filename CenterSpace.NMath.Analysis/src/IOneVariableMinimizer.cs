/*
 * Contract for one-variable minimizers without a derivative. The search region is given as an
 * Interval, ends a and c, a Bracket, or points a, b and c.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
	public interface IOneVariableMinimizer : ICloneable
	{
        double Minimize(OneVariableFunction f, Interval interval);
        double Minimize(OneVariableFunction f, double a, double c);

        double Minimize(Bracket bracket);
        double Minimize(OneVariableFunction f, double a, double b,
            double c);
    }
}
