/*
 * Contract for one-variable minimizers that take a derivative df. The search region is given as an
 * Interval, two ends, a Bracket or three points. This interface does not extend ICloneable.
 */
using System;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
	public interface IOneVariableDMinimizer
	{
		double Minimize(OneVariableFunction f,
			OneVariableFunction df, Interval interval);
		double Minimize(OneVariableFunction f,
			OneVariableFunction df, double a, double c);
		double Minimize(Bracket bracket, OneVariableFunction df);
		double Minimize(OneVariableFunction f,
			OneVariableFunction df, double a, double b, double c);
	}
}
