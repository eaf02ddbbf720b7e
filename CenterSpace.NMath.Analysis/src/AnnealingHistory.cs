using System;
using System.Collections;
using System.Text;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Analysis
{
    /// <summary>
    /// Class to record iteration histories of annealing minimizers.
    /// </summary>
    /// 
    /// <remarks>
    /// The storage class for the iteration histories of all the annealing
    /// minimizers.  Holds the N-dimensional x-vectors and their associated
    /// function values.
    /// </remarks>
    /// 
    /// <example>
    /// <para>
    /// This example demonstrates the use of the annealing minimizer history class.
    /// <code>
    /// AnnealingMinimizer minimizer = new AnnealingMinimizer( new LinearAnnealingSchedule( 10, 100, 1.0 ) );
    /// minimizer.KeepHistory = true;
    /// DoubleVector min = minimizer.Minimize( f, new DoubleVector( 2 ) );
    ///
    /// AnnealingHistory history = minimizer.History;
    /// DoubleMatrix points = history.MinimumPoints;
    /// DoubleVector temperatures = history.Temperatures;
    /// </code>
    /// If the goal of your search is to find the maximum of your function, use the unary minus operator
    /// to create the negative of your function and then minimize that.
    /// <code>
    /// MultiVariableFunction g = -f;
    /// </code>
    /// </para>
    /// </example>
    [Serializable]
    public class AnnealingHistory : ICloneable
    {
        private const string FunctionName = "Function";
        private const string StepsName    = "Steps";

        private MultiVariableFunction function_;
        /// <summary>
        /// Holds Step objects only by convention. Steps exposes this list itself, so whatever is
        /// added through it appears in every property below. The array properties cast with (Step)
        /// and throw on other types; the indexer uses as and returns null.
        /// </summary>
        private IList steps_ = new ArrayList();

        /// <summary>
        /// Only the minimizer creates histories, one per run with KeepHistory on.
        /// </summary>
        internal AnnealingHistory( MultiVariableFunction function )
        {
            function_ = function;
        }

        /// <summary>
        /// Used by Clone, which sets function_ and steps_ itself.
        /// </summary>
        private AnnealingHistory()
        {
        }

        /// <summary>
        /// The N-dimensional function to be minimized.
        /// </summary>
        /// 
        /// <remarks>The function to be minimized is set when the history
        /// is created.</remarks>
        /// 
        public MultiVariableFunction Function
        {
            get { return function_; }
        }

        /// <summary>
        /// A list of steps containing the history of the iterations.
        /// </summary>
        /// 
        /// <remarks>Each entry in the list corresponds to a history of a single
        /// temperature cycle.
        /// </remarks>
        /// <seealso cref="AnnealingHistory.Step"/>
        public IList Steps
        {
            // The live list, not a copy.
            get { return( steps_ ); }
        }

        /// <summary>
        /// Returns an individual step.
        /// </summary>
        ///
        /// <remarks>
        /// 	<para>The parameter <paramref name="step" /> specifies which step to
        /// retrieve.</para>
        /// </remarks>
        /// <seealso cref="Step"/>
        public Step this[int step]
        {
            // An index outside the list throws from ArrayList; a non-Step entry gives null.
            get { return steps_[step] as Step; }
        }

        /// <summary>
        /// Gets an array containing the maximum iterations per step.
        /// </summary>
        public int[] MaximumIterations
        {
            get
            {
                int[] maxIterations = new int[steps_.Count];

                for ( int i = 0; i < steps_.Count; i++ )
                {
                    maxIterations[i] = ( (Step)steps_[i] ).MaximumIterations;
                }

                return maxIterations;
            }
        }

        /// <summary>
        /// Returns a double precision vector containing the temperatures evaluated.
        /// </summary>
        /// 
        /// <remarks>
        /// The temperatures are organized by step.  That is, the first position in the
        /// vector contains the temperature of the first step evaluated, the second position contains
        /// the second evaluated temperature, and so forth.
        /// </remarks>
        /// 
        public DoubleVector Temperatures
        {
            get
            {
                DoubleVector temperatures = new DoubleVector( steps_.Count );

                for ( int i = 0; i < steps_.Count; i++ )
                {
                    temperatures[i] = ( (Step)steps_[i] ).Temperature;
                }

                return temperatures;
            }
        }

        /// <summary>
        /// Gets an array containing the iterations per step.
        /// </summary>
        /// 
        /// <remarks>
        /// The iterations are organized by step.  That is, the first position in the
        /// array contains the number of iterations made at the first evaluated temperature, 
        /// the second position contains the number of iterations made at the second evaluated temperature, 
        /// and so forth.
        /// </remarks>
        public int[] Iterations
        {
            get
            {
                int[] iterations = new int[steps_.Count];

                for ( int i = 0; i < steps_.Count; i++ )
                {
                    iterations[i] = ( (Step)steps_[i] ).Iterations;
                }

                return iterations;
            }
        }

        /// <summary>
        /// Returns an array of <c>DoubleMatrix</c>es containing the history of the
        /// simplex values.
        /// </summary>
        /// 
        /// <remarks>
        /// The array is organized by step.  That is, the first position in the
        /// array contains a copy of the simplex of the first step, 
        /// the second position contains a copy of the simplex of the second step, 
        /// and so forth.
        /// </remarks>        
        public DoubleMatrix[] Simplexes
        {
            get
            {
                int count = steps_.Count;

                // An empty history gives null here and in MinimumPoints, but empty arrays or
                // vectors from the other properties.
                if ( count == 0 )
                    return null;

                DoubleMatrix[] simplexes = new DoubleMatrix[count];
                for ( int i = 0; i < count; i++ )
                {
                    // Callers receive the clones, not the matrices the steps hold.
                    simplexes[i] = (DoubleMatrix)( (Step)steps_[i] ).Simplex.Clone();
                }

                return simplexes;
            }
        }

        /// <summary>
        /// Returns a <c>DoubleMatrix</c> containing the minimum points from the simplex evolution.
        /// </summary>
        public DoubleMatrix MinimumPoints
        {
            get
            {
                int count = steps_.Count;

                if ( count == 0 )
                    return null;

                // The width comes from the first step. A step whose MinimumPoint was never set
                // leaves it null, and this property then throws.
                DoubleMatrix minPoints = new DoubleMatrix( count, ( (Step)steps_[0] ).MinimumPoint.Length );
                for ( int i = 0; i < count; i++ )
                {
                    minPoints[i, Slice.All] = (DoubleVector)( (Step)steps_[i] ).MinimumPoint.Clone();
                }

                return minPoints;
            }
        }

        /// <summary>
        /// Returns a <c>DoubleVector</c> of function values at the minimum points.
        /// </summary>
        public DoubleVector MinimumValues
        {
            get
            {
                int count = steps_.Count;

                DoubleVector minValues = new DoubleVector( steps_.Count );
                for ( int i = 0; i < count; i++ )
                {
                    // A step that recorded no point reports Double.MaxValue.
                    minValues[i] = ( (Step)steps_[i] ).MinimumValue;
                }

                return minValues;
            }
        }

        /// <summary>
        /// Returns a <c>DoubleVector</c> of the errors computed at each step.
        /// </summary>
        public DoubleVector Errors
        {
            get
            {
                int count = steps_.Count;

                DoubleVector errors = new DoubleVector( steps_.Count );
                for ( int i = 0; i < count; i++ )
                {
                    // Double.MaxValue for a step whose iteration loop never ran.
                    errors[i] = ( (Step)steps_[i] ).Error;
                }

                return errors;
            }
        }

        #region ICloneable Interface

        /// <summary>
        /// Create a deep copy of this history.
        /// </summary>
        public object Clone()
        {
            AnnealingHistory newHistory = new AnnealingHistory();
            // Throws when function_ is null.
            newHistory.function_ = (MultiVariableFunction)function_.Clone();

            // Now copy over the actual steps...
            ArrayList steps = new ArrayList( steps_.Count );
            for ( int i = 0; i < steps_.Count; i++ )
            {
                // The new list is a separate ArrayList; each entry comes from Step.Clone.
                steps.Add( (Step)((Step)steps_[i]).Clone() );
            }
            newHistory.steps_ = steps;

            return newHistory;
        }

        #endregion

        /// <summary>
        /// A helper method to return a string representation of the object.
        /// </summary>
        public override string ToString()
        {
            // Uses CRLF on every platform; no separator follows the last step.
            string sep = "\r\n";

            StringBuilder buffer = new StringBuilder();
            for ( int i = 0; i < Steps.Count; i++ )
            {
                buffer.Append( "Step #" + i + sep );
                this[i].Append( buffer );
                if ( i < Steps.Count - 1 )
                    buffer.Append( sep );
            }

            return buffer.ToString();
        }

        #region "Steps" class to hold a History

        /// <summary>
        /// A single step in the history of an annealing minimization.
        /// </summary>
        /// 
        /// <remarks>
        /// Simulated annealing goes through temperatures cycles.  The <c>Step</c> class holds the
        /// data associated with history of a single temperature cycle.
        /// </remarks>
        /// <seealso cref="AnnealingHistory.Steps"/>
        [Serializable]
        public class Step : ICloneable
        {

            private const string MaxIterationsName  = "MaximumIterations";
            private const string TemperatureName    = "Temperature";
            private const string IterationsName     = "Iterations";
            private const string SimplexName        = "Simplex";
            private const string MinimumPointName   = "MinimumPoint";
            private const string MinimumValueName   = "MinimumValue";
            private const string ErrorName          = "Error";

            /// <summary>
            /// Steps are created only inside this assembly, by the schedule's Next.
            /// </summary>
            internal Step()
            {
            }

            /// <summary>
            /// The maximum iterations allowed at this step.
            /// </summary>
            public int MaximumIterations
            {
                get { return maxIterations_; }
            }

            /// <summary>
            /// The temperature at this step.
            /// </summary>
            public double Temperature
            {
                get { return temperature_; }
            }

            /// <summary>
            /// The number of iterations performed at this temperature.
            /// </summary>
            public int Iterations
            {
                get { return iterations_; }
            }

            /// <summary>
            /// The simplex of this step.
            /// </summary>
            public DoubleMatrix Simplex
            {
                get { return simplex_; }
            }

            /// <summary>
            /// The computed minimum point
            /// </summary>
            public DoubleVector MinimumPoint
            {
                get { return minPoint_; }
            }

            /// <summary>
            /// The function value at the minimum point.
            /// </summary>
            public double MinimumValue
            {
                get { return minValue_; }
            }

            /// <summary>
            /// The error computed at this step.
            /// </summary>
            public double Error
            {
                get { return error_; }
            }

            #region ICloneable Interface

            /// <summary>
            /// Requires both simplex_ and minPoint_ to be set; a step that never recorded a point
            /// throws here.
            /// </summary>
            public object Clone()
            {
                Step step = new Step();

                step.maxIterations_ = maxIterations_;
                step.temperature_ = temperature_;
                step.iterations_ = iterations_;
                step.simplex_ = (DoubleMatrix)simplex_.Clone();
                step.minPoint_ = (DoubleVector)minPoint_.Clone();
                step.minValue_ = minValue_;
                step.error_ = error_;

                return step;
            }

            public override string ToString()
            {
                StringBuilder buffer = new StringBuilder();
                this.Append( buffer );
                return buffer.ToString();
            }

            #endregion

            #region Mutators

            internal void SetMaximumIterations( int maxIterations )
            {
                maxIterations_ = maxIterations;
            }
            internal void SetTemperature( double temperature )
            {
                temperature_ = temperature;
            }
            internal void SetIterations( int iterations )
            {
                iterations_ = iterations;
            }
            internal void SetSimplex( DoubleMatrix simplex )
            {
                // Stores the reference. Next passes the previous step's matrix through, so
                // consecutive steps share it unless the caller replaces it.
                simplex_ = simplex;
            }
            internal void SetMinimumPoint( DoubleVector minPoint )
            {
                minPoint_ = minPoint;
            }
            internal void SetMinimumValue( double minValue )
            {
                minValue_ = minValue;
            }
            internal void SetError( double error )
            {
                error_ = error;
            }

            #endregion

            internal void Append( StringBuilder buffer )
            {
                string sep = "\r\n";

                buffer.Append( "maxIterations: " + maxIterations_ + sep );
                buffer.Append( "temperature: " + temperature_ + sep );
                buffer.Append( "iterations: " + iterations_ + sep );
                buffer.Append( "simplex: " + simplex_ + sep );
                buffer.Append( "minPoint: " + minPoint_ + sep );
                buffer.Append( "minValue: " + minValue_ + sep );
                buffer.Append( "error: " + error_ + sep );
            }

            #region Local Storage
            int maxIterations_;
            double temperature_;
            int iterations_;
            DoubleMatrix simplex_;
            DoubleVector minPoint_;
            /// <summary>
            /// Starting at Double.MaxValue lets the first finite trial value become the minimum.
            /// error likewise stays at Double.MaxValue until SetError runs.
            /// </summary>
            double minValue_ = Double.MaxValue;
            double error_ = Double.MaxValue;

            #endregion
        }
        #endregion
    }
}
