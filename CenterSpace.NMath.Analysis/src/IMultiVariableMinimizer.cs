/*
 * Contract for multivariable minimizers given only f and a start point x.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    public interface IMultiVariableMinimizer : ICloneable
    {
        DoubleVector Minimize(MultiVariableFunction f, DoubleVector x);
    }
}
