namespace CenterSpace.NMath.Core {

   using System;

   /// <summary>
   /// Represents a function of one variable that is dependent on a DoubleVector.
   /// </summary>
   ///
   [Serializable]
   public abstract class DoubleParameterizedFunction : ICloneable {

      /// <overloads>
      /// <summary>
      /// Constructs a parameterized function.
      /// </summary>
      /// </overloads>
      /// <summary>
      /// Constructs a parameterized function.
      /// </summary>
      /// 
      /// <remarks>
      /// The default <see cref="CentralDifferenceDelta"/> is used.
      /// </remarks>
      ///
      public DoubleParameterizedFunction() {
      }

      /// <summary>
      /// Constructs a function with the given central difference delta.
      /// </summary>
      ///
      /// <param name="centralDifferenceDelta">
      /// The central difference delta  (<see cref="CentralDifferenceDelta"/>)
      /// to be used in default implementation of <see cref="GradientWithRespectToParams"/>.
      /// </param>
      ///
      public DoubleParameterizedFunction(double centralDifferenceDelta) {
        // The value is stored without a check, even though it is documented as non-negative.
        centralDifferenceDelta_ = centralDifferenceDelta;
      }

      #region Properties

      /// <summary>
      /// Gets or sets the size of the step to be used for central difference
      /// gradient approximations.
      /// </summary>
      ///
      /// <remarks>
      /// Classes derived from <see cref="DoubleParameterizedFunction"/>
      /// can have their own implementation of the <see cref="GradientWithRespectToParams"/>
      /// method.  However, if a derived class simply rolls with the
      /// default <see cref="GradientWithRespectToParams"/>, it uses
      /// central difference approximation, and this is the minimum value that is used
      /// as the step.
      /// 
      /// <para>The default value is <c> 1.0e-6 </c>.</para>
      /// <para>This value must be non-negative.</para>
      /// </remarks>
      ///
      public double CentralDifferenceDelta {
        get { return(centralDifferenceDelta_); }
        set { centralDifferenceDelta_ = value; }
      }

      #endregion

      #region Evaluation by double

      /// <summary>
      /// Evaluates the function at the value <paramref name="x"/>, with the
      /// function parameterized by <paramref name="parameters"/>.
      /// </summary>
      /// 
      /// <param name="parameters">
      /// DoubleVector of parameters.
      /// </param>
      /// 
      /// <param name="x">
      /// Point at which to evaluate the function.
      /// </param>
      ///
      /// <remarks>
      /// This method must be implemented by derived classes.
      /// </remarks>
      ///
      /// <returns>
      /// Value of the function at <paramref name="x"/> with the given
      /// <paramref name="parameters"/>.
      /// </returns>
      ///
      public abstract double Evaluate(DoubleVector parameters, double x);

      #endregion

      #region Evaluation by DoubleVector
      /// <summary>
      /// Evaluates the function for each element of the input vector,
      /// and puts the result in the output vector.
      /// </summary>
      /// 
      /// <param name="parameters">
      /// DoubleVector of parameters.
      /// </param>
      /// 
      /// <param name="x">
      /// Points at which to evaluate the function
      /// </param>
      /// 
      /// <param name="y">
      /// Out parameter to hold the result of the evaluations.
      /// </param>
      ///
      /// <remarks>
      /// You can override this virtual function in derived classes for
      /// efficiency.  The default implementation simply calls the other scalar
      /// version of <see cref="Evaluate(DoubleVector, double)"/> in a loop.
      /// </remarks>
      /// 
      /// <exception cref="InvalidArgumentException">
      /// If the <i>x</i> and <i>y</i> vectors do not have the
      /// same length.
      /// </exception>
      ///
      public virtual void Evaluate(DoubleVector parameters, DoubleVector x, ref DoubleVector y) {
        // Only the lengths of x and y are checked. The parameters vector is passed through to
        // Evaluate as is.
        if(x.Length != y.Length) {
          throw new InvalidArgumentException(
            String.Format("Input vectors x and y must have the same length. Found length x = {0} and length y = {1}",
            x.Length,y.Length));
        }

        for(int i = 0; i < x.Length; i++) {
          y[i] = this.Evaluate(parameters, x[i]);
        }
      }
      #endregion

      #region Derivative using central differences with respect to the arguments
      /// <summary>
      /// Computes the derivative of this function with respect
      /// to the parameters using central differences at the given point.
      /// </summary>
      /// 
      /// <param name="parameters">
      /// Values of the parameters at which the derivative will be evaluated.
      /// </param>
      /// 
      /// <param name="x">
      /// Point at which to evaluate the parameterized function.
      /// </param>
      /// 
      /// <param name="grad">
      /// Out parameter to hold the gradient.
      /// </param>
      /// 
      /// <remarks>
      /// The value for the central difference is <paramref name="parameters"/> * 0.0001. This works
      /// well in single precision as long as the parameter is not close to zero.
      /// 
      /// <para>The minimum step used as the central
      /// difference for the derivative is <see cref="CentralDifferenceDelta"/>.
      /// </para>
      /// 
      /// <para>The gradient is a vector because parameters can be vector valued</para>
      /// </remarks>
      ///
      /// <exception cref="InvalidArgumentException">
      /// If the <paramref name="parameters"/> and <paramref name="grad"/> vectors do not have the
      /// same length.
      /// </exception>
      ///
      public virtual void GradientWithRespectToParams(DoubleVector parameters, double x, ref DoubleVector grad) {
        // The grad vector must be preallocated by the caller at the parameters' length; it is
        // filled, not resized.
        if(parameters.Length != grad.Length) {
          throw new InvalidArgumentException(
            String.Format("Parameter and gradient vectors do not have the same length. Parameters length = {0}, gradient length = {1}.",
            parameters.Length, grad.Length));
        }

        double xUp_;
        double xDown_;
        double param_;
        double delta_;

        for(int i = 0; i < parameters.Length; i++) {
          // The step is 0.0001 times the parameter, floored at CentralDifferenceDelta so that
          // parameters near zero still get a usable step. For example, a parameter of 5 gives a
          // step of 5e-4, while a parameter of 0 gives 1e-6.
          delta_ = Convert.ToDouble(0.0001) * parameters[i];
          delta_ = Math.Abs(delta_);
          if(delta_ < centralDifferenceDelta_) { delta_ = centralDifferenceDelta_; }
          param_ = parameters[i];
          // The caller's parameters vector is changed in place while Evaluate runs. Other code
          // reading that vector at the same time sees the perturbed values.
          parameters[i] -= delta_;
          xDown_ = this.Evaluate(parameters, x);

          parameters[i] = param_ + delta_;
          xUp_ = this.Evaluate(parameters, x);

          // The original value is restored before moving to the next index, so each partial
          // derivative perturbs only one parameter. If Evaluate throws, however, the vector is
          // left perturbed.
          parameters[i] = param_;

          // Here delta_ is reused to hold 1/(2h), giving the central difference (f(p+h) - f(p-h))
          // / (2h).
          delta_ = Convert.ToDouble(0.5) / delta_;
          grad[i] = (xUp_ - xDown_) * delta_;
        }
      }
      #endregion

      #region ICloneable Members

      /// <summary>
      /// Creates a copy of this function.
      /// </summary>
      ///
      /// <returns>
      /// A copy of this function.
      /// </returns>
      ///
      public virtual object Clone() {
        // The base class cannot copy derived state, so every concrete subclass has to supply its
        // own Clone.
        throw new System.NotImplementedException(
          "Classes deriving from DoubleParameterizedFunction must override Clone method");
      }

      #endregion

      #region Private Data Members

      private double centralDifferenceDelta_ = 1e-06;

      #endregion

   }
}
