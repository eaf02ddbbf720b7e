/*
 * Contract for multivariable minimizers that take an array of functions df alongside f.
 */
using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    public interface IMultiVariableDMinimizer : ICloneable
    {
        DoubleVector Minimize(MultiVariableFunction f,
            MultiVariableFunction[] df, DoubleVector x);
    }
}
