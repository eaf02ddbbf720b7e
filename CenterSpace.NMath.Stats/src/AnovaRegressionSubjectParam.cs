using System;

namespace CenterSpace.NMath.Stats
{

    /// <summary>
    /// Regression parameter of an ANOVA that belongs to a subject.
    /// </summary>
    [Serializable]
    public class AnovaRegressionSubjectParam : AnovaRegressionFactorParam
    {
        private const string subjectNumberName_ = "subjectNumber";
        private int subjectNumber_;

        /// <summary>
        /// For serialization.
        /// </summary>
        //
        private AnovaRegressionSubjectParam()
        {
        }

        /// <summary>
        /// Extends the factor parameter with the number of the subject whose regression term it is.
        /// </summary>
        internal AnovaRegressionSubjectParam( LinearRegression lr, int paramIndex,
            double sumOfSquares, int subjectNumber, string factor, object factorLevel,
            int encoding )
            : base( lr, paramIndex, sumOfSquares, factor, factorLevel, encoding )
        {
            this.subjectNumber_ = subjectNumber;
        }

        /// <summary>
        /// Subject reference level
        /// </summary>
        //
        public int SubjectNumber
        {
            get
            {
                return subjectNumber_;
            }
        }

        /// <summary>
        /// Determines whether two instances are equal
        /// </summary>
        //
        // Overridden.
        //
        public override bool Equals( object other )
        {
            AnovaRegressionSubjectParam otherParam = other as AnovaRegressionSubjectParam;

            if ( otherParam == null )
            {
                return false;
            }

            // Equality takes the subject number, factor name and factor level into account. The
            // factor level uses the == operator on the field as declared in the base class.
            return this.SubjectNumber == otherParam.SubjectNumber &&
                this.factorName_ == otherParam.factorName_ &&
                this.factorLevel_ == otherParam.factorLevel_;
        }

        /// <summary>
        /// Returns the hash code.
        /// </summary>
        //
        // Overridden.
        //
        public override int GetHashCode()
        {
            // Adds the subject number to the base hash, so parameters that differ only by subject
            // usually hash apart.
            return base.GetHashCode() + this.subjectNumber_;
        }

        /// <summary>
        /// Returns a copy of this instance.
        /// </summary>
        //
        public object Clone()
        {
            // Copies the numeric state and factor fields onto a new instance built with the private
            // constructor.
            AnovaRegressionSubjectParam clone = new AnovaRegressionSubjectParam();
            clone.paramIndex_ = this.paramIndex_;
            clone.parameterValue_ = this.parameterValue_;
            clone.degreesOfFreedom_ = this.degreesOfFreedom_;
            clone.modelVariance_ = this.modelVariance_;
            clone.parameterVariance_ = this.parameterVariance_;
            clone.sumOfSquares_ = this.sumOfSquares_;
            clone.subjectNumber_ = this.subjectNumber_;
            clone.factorName_ = this.factorName_;
            clone.factorLevel_ = this.factorLevel_;
            clone.encoding_ = this.encoding_;

            return clone;
        }

        /// <summary>
        /// Returns a string representation
        /// </summary>
        //
        // Overridden.
        //
        public override string ToString()
        {
            string NL = "\r\n";
            // Prefixes the subject number line to the base text, using a CRLF line break.
            return "Subject Number: " + this.subjectNumber_ + NL + base.ToString();
        }
    }

}
