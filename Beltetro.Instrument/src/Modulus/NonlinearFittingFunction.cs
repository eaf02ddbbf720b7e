/*
 * Adapts a delegate that takes a parameter vector and x into an NMath parameterized function, so
 * OneVariableFunctionFitter can fit its parameters. Evaluate passes both arguments to the delegate
 * stored by the constructor or the EvaluateDelegate property.
 */
using CenterSpace.NMath.Core;
using CenterSpace.NMath.Analysis;

namespace Modulus
{
    public class NonlinearFittingFunction : DoubleParameterizedFunction
    {
        private NMathFunctions.GeneralizedDoubleUnaryFunction evaluateDelegate;

        private NonlinearFittingFunction()
        {
        }

        public NonlinearFittingFunction(
            NMathFunctions.GeneralizedDoubleUnaryFunction evalFunction)
        {
            evaluateDelegate = evalFunction;
        }

        public NMathFunctions.GeneralizedDoubleUnaryFunction EvaluateDelegate
        {
            get { return evaluateDelegate; }
            set { evaluateDelegate = value; }
        }

        public override double Evaluate(DoubleVector p, double x)
        {
            return evaluateDelegate(p, x);
        }

    }
}
