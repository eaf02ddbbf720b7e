/*
 * Root-finding contracts for one-variable functions, with the range given as an Interval or as
 * lower and upper bounds. The first contract also receives a derivative df.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
	public interface IOneVariableDRootFinder : ICloneable
	{
        double Find(OneVariableFunction f, OneVariableFunction df,
            Interval interval);
        double Find(OneVariableFunction f, OneVariableFunction df,
            double lower, double upper);
    }

    public interface IOneVariableRootFinder : ICloneable
    {
        double Find(OneVariableFunction f, Interval interval);
        double Find(OneVariableFunction f, double lower, double upper);
    }
}
