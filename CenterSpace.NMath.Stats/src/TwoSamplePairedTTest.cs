using System;
using System.Collections;
using System.Text;

using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Performs a paired t Test on two samples.
   /// </summary>
   /// <remarks>
   /// <para>
   /// Assumes that the difference of the means is normal.
   /// For smaller samples, the test is fairly robust to departures from normality.
   /// </para>
   /// <para>
   /// <B>Hypothesis</B>
   /// <UL>
   /// <LI>Null hypothesis: mean of difference = 0</LI>
   /// <LI>One-sided alternate hypothesis (left):  
   /// mean of difference &lt; 0</LI>
   /// <LI>One-sided alternate hypothesis (right):  
   /// mean of difference &gt; 0</LI>
   /// <LI>Two-sided alternate hypothesis: mean of difference != 0</LI>
   /// </UL>
   /// </para>
   /// <para>
   /// Contructors for TwoSamplePairedTTest initialize the properties <see cref="Alpha"/>
   /// and <see cref="Type"/> to defaults.  
   /// You can change these properties directly after the object is constructed. 
   /// Changing <see cref="Type"/> does not affect the difference data, or the 
   /// computed properties. 
   /// The following statistics are automatically computed when the 
   /// TwoSamplePairedTTest object is constructed and when the test parameters are
   /// updated with new data:
   /// <see cref="LeftCriticalValue"/>,
   /// <see cref="RightCriticalValue"/>,
   /// <see cref="LowerConfidenceLimit"/>,
   /// <see cref="UpperConfidenceLimit"/>,
   /// <see cref="LeftProbability"/>,
   /// <see cref="RightProbability"/>,
   /// <see cref="P"/>,
   /// <see cref="Reject"/>.
   /// </para>
   ///	<para>
   /// The observed t statistic is computed using
   /// <i>t</i> = (<i>x</i>-<b>m</b>) / <i>SEM</i> 
   /// where <i>x</i> is the mean of the differences, <b>m</b> is 0, the 
   /// sample standard deviation of the differences, and <i>SEM</i> = 
   /// <i>s</i> /square root of <i>n</i> (the standard error of the mean).
   /// The degrees of freedom is equal to <i>n-1</i>, where <i>n</i> is the 
   /// sample size (number of pairs).
   /// </para>
   /// </remarks>
   /// <testname>TwoSamplePairedTTest</testname>
   /// <param>References: </param>
   /// <param>Various. Google "paired t test".</param>
   ///
   [Serializable]
   public class TwoSamplePairedTTest : ICloneable
   {
      #region Properties

      /// <summary>
      /// Tthe underlying <c>TDistribution</c> that corresponds to the t test.
      /// </summary>
      public TDistribution Distribution{ get { return test_.Distribution; } }

      /// <summary>
      /// Degrees of freedom.
      /// </summary>
      /// <remarks>
      /// <see cref="DegreesOfFreedom"/> = <see cref="N"/> - 1.
      /// </remarks>
      public int DegreesOfFreedom{ get { return test_.DegreesOfFreedom; } }

      /// <summary>
      /// Significance level (1 - confidence level) used in rejecting 
      /// the null hypothesis. 
      /// </summary>
      /// <remarks>
      /// <para>
      /// An alpha of 0.05 corresponds to a 95% confidence level. 
      /// Defaults to value set with the <see cref="DefaultAlpha"/> property.
      /// </para>
      /// <para>
      /// Value is usually between 
      /// zero and one, though not limited to this range.
      /// </para>
      /// </remarks>
      public double Alpha { get { return test_.Alpha; } set { test_.Alpha = value; } }

      /// <summary>
      /// Type of the hypothesis test (one-sided or two-sided)
      /// </summary>
      /// <remarks>
      /// <para>
      /// Defaults to value set with the <see cref="DefaultType"/> property.
      /// </para>
      /// </remarks>
      public HypothesisType Type { get { return test_.Type; } set { test_.Type = value; } }

      /// <summary>
      /// Sample Mean.
      /// </summary>      
      public double Xbar{ get { return test_.Xbar; } }

      /// <summary>
      /// Sample standard deviation of the differences (not of the means).
      /// </summary>      
      public double S{ get { return test_.S; } }

      /// <summary>
      /// Sample size, equal to the number of pairs.
      /// </summary>      
      public int N{ get { return test_.N; } }

      /// <summary>
      /// t statistic for the data. 
      /// </summary>      
      public double Statistic{ get { return test_.Statistic; } }

      /// <summary>
      /// Standard error of the mean; computed to be S / sqrt(N).
      /// </summary>      
      public double SEM{ get { return test_.SEM; } }

      /// <summary>
      /// Left critical value for the given significance level and type. 
      /// </summary>
      /// <returns>
      /// <see cref="double.NegativeInfinity"/> when <see cref="Type"/> is 
      /// <see cref="HypothesisType.Right"/>.
      /// </returns>
      public double LeftCriticalValue{ get { return test_.LeftCriticalValue; } }

      /// <summary>
      /// Right critical value for given significance level and type.
      /// </summary>
      /// <returns>
      /// <see cref="double.PositiveInfinity"/> when <see cref="Type"/> is 
      /// <see cref="HypothesisType.Left"/>.
      /// </returns>
      public double RightCriticalValue{ get { return test_.RightCriticalValue; } }

      /// <summary>
      /// Left confidence limit for the mean of the differences, computed using 
      /// the current <see cref="Alpha"/> value.
      /// </summary>
      public double LowerConfidenceLimit{ get { return test_.LowerConfidenceLimit; } }

      /// <summary>
      /// Right confidence limit for the mean of the differences, computed using 
      /// the current <see cref="Alpha"/> value.
      /// </summary>
      public double UpperConfidenceLimit{ get { return test_.UpperConfidenceLimit; } }

      /// <summary>
      /// Left area under the <c>TDistribution</c> to the left of the given <see cref="Statistic"/>.
      /// </summary>      
      public double LeftProbability{ get { return test_.LeftProbability; } }

      /// <summary>
      /// Right area under the <c>TDistribution</c> to the right of the given <see cref="Statistic"/>.
      /// </summary>      
      public double RightProbability{ get { return test_.RightProbability; } }

      /// <summary>
      /// The <i>p</i>-value.  
      /// </summary>
      public double P{ get { return test_.P; } } 

      /// <summary>
      /// Indicates whether the null hypothesis should be rejected 
      /// based on the <i>p</i>-value and the <see cref="Alpha"/>.
      /// </summary>
      public bool Reject{ get { return test_.Reject; } } 

      /// <summary>
      /// The default alpha value. 
      /// </summary>
      /// <remarks>
      /// <para>
      /// The DefaultAlpha value is used to set the <see cref="Alpha"/> property 
      /// in all TwoSamplePairedTTest constructors. 
      /// </para>
      /// </remarks>
      public static double DefaultAlpha{ get { return DEFAULT_ALPHA; } set { DEFAULT_ALPHA = value; } }

      /// <summary>
      /// The default hypothesis type.
      /// </summary>
      /// <remarks>
      /// <para>
      /// The DefaultType value is used to set the <see cref="Type"/> property 
      /// in all TwoSamplePairedTTest constructors. 
      /// </para>
      /// </remarks>
      public static HypothesisType DefaultType{ get { return DEFAULT_TYPE; } set { DEFAULT_TYPE = value; } }

      #endregion

      #region Constructors

      /// <summary>
      /// Constructs an TwoSamplePairedTTest assuming a population mean of zero and using 
      /// given values for mean, standard deviation, and sample size.
      /// </summary>
      public TwoSamplePairedTTest() : this(DEFAULT_MEAN,DEFAULT_STANDARD_DEVIATION,DEFAULT_SAMPLE_SIZE) {}

      /// <summary>
      /// Constructs an TwoSamplePairedTTest assuming a population mean of zero and using 
      /// given values for mean, standard deviation, and sample size.
      /// </summary>
      /// <param name="xbar">Difference mean to use for the test.</param>
      /// <param name="s">Difference standard deviation to use for the test.</param>
      /// <param name="n">Number of samples used to compute the mean, 
      /// standard deviation and standard error.
      /// </param>
      /// <remarks>
      /// <see cref="Alpha"/> and <see cref="Type"/> are set to default values
      /// (see <see cref="DefaultAlpha"/> and <see cref="DefaultType"/>).
      /// </remarks>
      public TwoSamplePairedTTest( double xbar, double s, int n )
         : this(xbar,s,n,DEFAULT_ALPHA,DEFAULT_TYPE) {}

      /// <summary>
      /// Constructs an TwoSamplePairedTTest assuming a population mean of zero and using 
      /// the given values for mean, standard devation, sample size, 
      /// significance level, and hypothesis type.
      /// </summary>
      /// <param name="xbar">Difference mean to use for the test.</param>
      /// <param name="s">Difference standard deviation to use for the test.</param>
      /// <param name="n">Number of samples used to compute the mean, 
      /// standard deviation and standard error.
      /// </param>
      /// <param name="alpha">Significance level (1 - confidence level) used in 
      /// rejecting the null hypothesis.
      /// </param>
      /// <param name="type">
      /// Type of hypothesis test.
      /// <para>
      /// See <see cref="HypothesisType"/> for a description of the choices.
      /// </para>
      /// </param>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if <paramref name="n"/>
      /// is less than 2, if <paramref name="s"/> is not greater than zero, and
      /// if <paramref name="alpha"/> is less than zero or greater than one.
      /// </exception>
      public TwoSamplePairedTTest( double xbar, double s, int n, double alpha, HypothesisType type)
      {
         // A paired test is a one-sample t test on the differences against population mean 0. All
         // validation and statistics come from OneSampleTTest.
         test_ = new OneSampleTTest(xbar,s,n,POPULATION_MEAN,alpha,type);
      }


      /// <summary>
      /// Constructs a TwoSamplePairedTTest given two arrays of data.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <remarks>
      /// <see cref="Alpha"/> and <see cref="Type"/> are set to default values
      /// (see <see cref="DefaultAlpha"/> and <see cref="DefaultType"/>).
      /// </remarks>
      public TwoSamplePairedTTest( DoubleVector data1, DoubleVector data2 )
         : this(data1,data2,DEFAULT_ALPHA,DEFAULT_TYPE) {}

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given data and significance information.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="alpha">Significance level (1 - confidence level) used in 
      /// rejecting the null hypothesis.
      /// </param>
      /// <param name="type">
      /// Type of hypothesis test.
      /// <para>
      /// See <see cref="HypothesisType"/> for a description of the choices.
      /// </para>
      /// </param>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if there are not at least 2 
      /// pairs, if <paramref name="alpha"/> is less than zero or greater than one.
      /// </exception>
      /// <remarks>
      /// <para>
      /// The data arrays are copied before any state is computed.  Thus the values given
      /// in <c>data1</c> and <c>data2</c> may be changed subsequently without affecting the data
      /// set used by this object to compute the t Test.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      public TwoSamplePairedTTest( DoubleVector data1, DoubleVector data2, double alpha, HypothesisType type)
      {
         // Differences are formed before the test is built. Any NaN-pair filtering and length
         // truncation happen in GetDifferences.
         test_ = new OneSampleTTest(GetDifferences(data1,data2),
                                    POPULATION_MEAN,alpha,type);
      }

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given two arrays of data.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <remarks>
      /// <see cref="Alpha"/> and <see cref="Type"/> are set to default values
      /// (see <see cref="DefaultAlpha"/> and <see cref="DefaultType"/>).
      /// </remarks>
      public TwoSamplePairedTTest( double[] data1, double[] data2 )
         : this(data1,data2,DEFAULT_ALPHA,DEFAULT_TYPE) {}

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given data and significance information.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="alpha">Significance level (1 - confidence level) used in 
      /// rejecting the null hypothesis.
      /// </param>
      /// <param name="type">
      /// Type of hypothesis test.
      /// <para>
      /// See <see cref="HypothesisType"/> for a description of the choices.
      /// </para>
      /// </param>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if there are not at least 2 
      /// pairs, if <paramref name="alpha"/> is less than zero or greater than one.
      /// </exception>
      /// <remarks>
      /// <para>
      /// The data arrays are copied before any state is computed.  Thus the values given
      /// in <c>data1</c> and <c>data2</c> may be changed subsequently without affecting the data
      /// set used by this object to compute the t Test.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      public TwoSamplePairedTTest( double[] data1, double[] data2, double alpha, HypothesisType type)
      {
         test_ = new OneSampleTTest(GetDifferences(data1,data2),
                                    POPULATION_MEAN,alpha,type);
      }

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given two arrays of data.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <remarks>
      /// <see cref="Alpha"/> and <see cref="Type"/> are set to default values
      /// (see <see cref="DefaultAlpha"/> and <see cref="DefaultType"/>).
      /// </remarks>
      public TwoSamplePairedTTest( int[] data1, int[] data2 )
         : this(data1,data2,DEFAULT_ALPHA,DEFAULT_TYPE) {}

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given data and significance information.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="alpha">Significance level (1 - confidence level) used in 
      /// rejecting the null hypothesis.
      /// </param>
      /// <param name="type">
      /// Type of hypothesis test.
      /// <para>
      /// See <see cref="HypothesisType"/> for a description of the choices.
      /// </para>
      /// </param>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if there are not at least 2 
      /// pairs, if <paramref name="alpha"/> is less than zero or greater than one.
      /// </exception>
      /// <remarks>
      /// <para>
      /// The data arrays are copied before any state is computed.  Thus the values given
      /// in <c>data1</c> and <c>data2</c> may be changed subsequently without affecting the data
      /// set used by this object to compute the t Test.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      public TwoSamplePairedTTest( int[] data1, int[] data2, double alpha, HypothesisType type)
      {
         test_ = new OneSampleTTest(GetDifferences(data1,data2),
                                    POPULATION_MEAN,alpha,type);
      }

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given two arrays of data.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <remarks>
      /// <see cref="Alpha"/> and <see cref="Type"/> are set to default values
      /// (see <see cref="DefaultAlpha"/> and <see cref="DefaultType"/>).
      /// </remarks>
      public TwoSamplePairedTTest( IDFColumn data1, IDFColumn data2 )
         : this(data1,data2,DEFAULT_ALPHA,DEFAULT_TYPE) {}

      /// <summary>
      /// Constructs a TwoSamplePairedTTest given data and significance information.
      /// </summary>
      /// <param name="data1"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="data2"> 
      /// Data sample. The arrays need not be the same length, but pairs are
      /// formed using the smaller of the two.
      /// </param>
      /// <param name="alpha">Significance level (1 - confidence level) used in 
      /// rejecting the null hypothesis.
      /// </param>
      /// <param name="type">
      /// Type of hypothesis test.
      /// <para>
      /// See <see cref="HypothesisType"/> for a description of the choices.
      /// </para>
      /// </param>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if there are not at least 2 
      /// pairs, if <paramref name="alpha"/> is less than zero or greater than one.
      /// </exception>
      /// <remarks>
      /// <para>
      /// The data arrays are copied before any state is computed.  Thus the values given
      /// in <c>data1</c> and <c>data2</c> may be changed subsequently without affecting the data
      /// set used by this object to compute the t Test.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      public TwoSamplePairedTTest( IDFColumn data1, IDFColumn data2, double alpha, HypothesisType type)
      {
         test_ = new OneSampleTTest(GetDifferences(data1,data2),
                                    POPULATION_MEAN,alpha,type);
      }
      #endregion

      #region Methods

      /// <summary>
      /// Resets the difference mean, standard deviation, and sample size, maintaining the previous
      /// value of the population mean.
      /// </summary>
      /// <param name="xbar">New difference mean to use for the test.</param>
      /// <param name="s">New difference standard deviation to use for the test.</param>
      /// <param name="n">New number of pairs to use for the test.</param>
      /// <remarks>
      /// <para>
      /// The number of degrees of freedom, the CriticalValue(s), the ConfidenceLimit(s),
      /// the Probabilities, and the <i>p</i>-value are recomputed.
      /// </para>
      /// <para>
      /// State variables that are not recomputed are left unchagend.
      /// </para>
      /// </remarks>
      public void Update(double xbar, double s, int n)
      {
         test_.Update(xbar,s,n);
      }

      /// <summary>
      /// Updates the differnce mean, difference standard deviation, and number of pairs
      /// using two arrays of data.
      /// </summary>
      /// <param name="data1">New data, or pairs are formed using the smaller of the two.</param>
      /// <param name="data2">New data, or pairs are formed using the smaller of the two.</param>
      /// <remarks>
      /// <para>
      /// The means and standard deviations for <c>data1</c> and <c>data2</c> are computed
      /// along with the number of degrees of freedom, the CriticalValue(s), the Confidence(s),
      /// the Probabilities, and the <i>p</i>-value.
      /// </para>
      /// <para>
      /// State variables that are not recomputed are left unchagend.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if the length of
      /// <paramref name="data1"/> is less than 2, or (2) the length of
      /// <paramref name="data2"/> is less than 2.
      /// </exception>
      public void Update(DoubleVector data1, DoubleVector data2)
      {
         test_.Update(GetDifferences(data1,data2));
      }

      /// <summary>
      /// Updates the differnce mean, difference standard deviation, and number of pairs
      /// using two arrays of data.
      /// </summary>
      /// <param name="data1">New data, or pairs are formed using the smaller of the two.</param>
      /// <param name="data2">New data, or pairs are formed using the smaller of the two.</param>
      /// <remarks>
      /// <para>
      /// The means and standard deviations for <c>data1</c> and <c>data2</c> are computed
      /// along with the number of degrees of freedom, the CriticalValue(s), the Confidence(s),
      /// the Probabilities, and the <i>p</i>-value.
      /// </para>
      /// <para>
      /// State variables that are not recomputed are left unchagend.
      /// </para>
      /// </remarks>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if the length of
      /// <paramref name="data1"/> is less than 2, or (2) the length of
      /// <paramref name="data2"/> is less than 2.
      /// </exception>
      public void Update(double[] data1, double[] data2)
      {
         test_.Update(GetDifferences(data1,data2));
      }

      /// <summary>
      /// Updates the differnce mean, difference standard deviation, and number of pairs
      /// using two arrays of data.
      /// </summary>
      /// <param name="data1">New data, or pairs are formed using the smaller of the two.</param>
      /// <param name="data2">New data, or pairs are formed using the smaller of the two.</param>
      /// <remarks>
      /// <para>
      /// The means and standard deviations for <c>data1</c> and <c>data2</c> are computed
      /// along with the number of degrees of freedom, the CriticalValue(s), the Confidence(s),
      /// the Probabilities, and the <i>p</i>-value.
      /// </para>
      /// <para>
      /// State variables that are not recomputed are left unchagend.
      /// </para>
      /// </remarks>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if the length of
      /// <paramref name="data1"/> is less than 2, or (2) the length of
      /// <paramref name="data2"/> is less than 2.
      /// </exception>
      public void Update(int[] data1, int[] data2)
      {
         test_.Update(GetDifferences(data1,data2));
      }

      /// <summary>
      /// Updates the differnce mean, difference standard deviation, and number of pairs
      /// using two arrays of data.
      /// </summary>
      /// <param name="data1">New data, or pairs are formed using the smaller of the two.</param>
      /// <param name="data2">New data, or pairs are formed using the smaller of the two.</param>
      /// <remarks>
      /// <para>
      /// The means and standard deviations for <c>data1</c> and <c>data2</c> are computed
      /// along with the number of degrees of freedom, the CriticalValue(s), the Confidence(s),
      /// the Probabilities, and the <i>p</i>-value.
      /// </para>
      /// <para>
      /// State variables that are not recomputed are left unchagend.
      /// </para>
      /// <para>
      /// A pair of elements from eath array is skipped if one of the elements of the pair
      /// is NaN.
      /// </para>
      /// </remarks>
      /// <exception cref="InvalidArgumentException">
      /// <see cref="InvalidArgumentException"/> is thrown if the length of
      /// <paramref name="data1"/> is less than 2, or (2) the length of
      /// <paramref name="data2"/> is less than 2.
      /// </exception>
      public void Update(IDFColumn data1, IDFColumn data2)
      {
         test_.Update(GetDifferences(data1,data2));
      }

      /// <summary>
      /// Creates a deep copy of the TwoSamplePairedTTest.
      /// </summary>
      /// <returns>An identical but distinct copy of the TwoSamplePairedTTest.</returns>
      public object Clone()
      {
         // The default constructor builds a throwaway inner test, and then a cloned copy replaces
         // it. This way the copy carries the source's Alpha, Type and data, not the defaults.
         TwoSamplePairedTTest result = new TwoSamplePairedTTest();
         result.test_ = (OneSampleTTest)test_.Clone();
         return result;
      }

      /// <summary>
      /// Returns a string representation of the test.
      /// </summary>
      /// <returns>
      /// The hypothesis being tested is an easily readable form and the
      /// statistic is reported along with a statement containing the result.
      /// </returns>
      public override string ToString()
      {
         String NewLine = "\r\n";
         StringBuilder sB = new StringBuilder();
         sB.Append(NewLine);
         sB.Append("Two Sample t Test (Paired)" + NewLine );
         sB.Append("--------------------------" + NewLine );
         sB.Append(NewLine);
         sB.Append("Mean of differences between pairs = " +
                   test_.Xbar + NewLine);
         sB.Append("Standard deviation of differences between pairs = " +
                   test_.S + NewLine);
         sB.Append("Sample size (number of pairs) = " +
                   test_.N + NewLine);
         sB.Append("Computed t statistic: " + test_.Statistic +
                   ", df = " + test_.DegreesOfFreedom + NewLine);
         
         sB.Append(NewLine);
         // Any HypothesisType value other than these three makes ToString throw.
         switch ( test_.Type )
         {
            case HypothesisType.Left:
               sB.Append("Hypothesis type: one-sided to the left" + NewLine);
               sB.Append("Null hypothesis: true mean of differences between pairs = 0" + NewLine);
               sB.Append("Alt hypothesis: true mean of differences between pairs < 0" + NewLine);
               break;
            case HypothesisType.Right:
               sB.Append("Hypothesis type: one-sided to the right" + NewLine);
               sB.Append("Null hypothesis: true mean of differences between pairs = 0" + NewLine);
               sB.Append("Alt hypothesis: true mean of differences between pairs > 0" + NewLine);
               break;
            case HypothesisType.TwoSided:
               sB.Append("Hypothesis type: two-sided" + NewLine);
               sB.Append("Null hypothesis: true mean of differences between pairs = 0" + NewLine);
               sB.Append("Alt hypothesis: true mean of differences between pairs != 0" + NewLine);
               break;
            default:
               throw new InvalidArgumentException("Unknown HypothesisType enumerated value.");
         }
         sB.Append("P-value: " + test_.P + NewLine);
         sB.Append((Reject ? "REJECT " : "RETAIN ") +
                   "the null hypothesis for alpha = " +
                   test_.Alpha + NewLine);
         // The confidence level is printed as 1 - Alpha. For example, Alpha 0.01 prints 0.99.
         sB.Append(1.0 - test_.Alpha + " confidence interval: " +
                   test_.LowerConfidenceLimit + " " +
                   test_.UpperConfidenceLimit + NewLine);
      
         return sB.ToString();
      }

      #endregion

      #region privates

      /// <summary>
      /// Pairs are taken only up to the shorter array's length. Index i is kept only when both
      /// values are non-NaN, despite the list's name. For example, {1,NaN,5} with {0,2,3,9} gives
      /// differences {1,2}.
      /// </summary>
      private DoubleVector GetDifferences(double[] data1, double[] data2)
      {
         int length = data1.Length < data2.Length ? data1.Length : data2.Length;
         ArrayList iSkip = new ArrayList();
         int i;
         for ( i = 0; i < length; ++i )
         {
            if ( !double.IsNaN(data1[i]) && !double.IsNaN(data2[i]) )
            {
               iSkip.Add(i);
            }
         }
         // Only zero usable pairs is rejected here. A single pair passes and is left for
         // OneSampleTTest to judge.
         if ( iSkip.Count == 0 )
         {
            throw new InvalidArgumentException("Data in TwoSamplePairedTTest " +
                                               "has zero non-NaN pairs.");
         }
         DoubleVector result = new DoubleVector(iSkip.Count);
         for ( int j = 0; j < iSkip.Count; ++j )
         {
            result[j] = data1[(int)iSkip[j]] - data2[(int)iSkip[j]];
         }
         return result;
      }

      /// <summary>
      /// Ints cannot be NaN, so every pair within the shorter length is used. The subtraction is
      /// done in int before widening, so it can overflow for extreme values.
      /// </summary>
      private DoubleVector GetDifferences(int[] data1, int[] data2)
      {
         int length = data1.Length < data2.Length ? data1.Length : data2.Length;
         if ( length == 0 )
         {
            throw new InvalidArgumentException("Data in TwoSamplePairedTTest " +
                                               "has zero pairs.");
         }
         DoubleVector result = new DoubleVector(length);
         for ( int i = 0; i < length; ++i )
         {
            result[i] = data1[i] - data2[i];
         }
         return result;
      }

      private DoubleVector GetDifferences(DoubleVector data1, DoubleVector data2)
      {
         int length = data1.Length < data2.Length ? data1.Length : data2.Length;
         ArrayList iSkip = new ArrayList();
         int i;
         for ( i = 0; i < length; ++i )
         {
            if ( !double.IsNaN(data1[i]) && !double.IsNaN(data2[i]) )
            {
               iSkip.Add(i);
            }
         }
         if ( iSkip.Count == 0 )
         {
            throw new InvalidArgumentException("Data in TwoSamplePairedTTest " +
                                               "has zero non-NaN pairs.");
         }
         DoubleVector result = new DoubleVector(iSkip.Count);
         for ( int j = 0; j < iSkip.Count; ++j )
         {
            result[j] = data1[(int)iSkip[j]] - data2[(int)iSkip[j]];
         }
         return result;
      }

      /// <summary>
      /// Pairs with a missing entry in either column are dropped. Values that cannot be converted
      /// surface as a FormatException, which is turned into InvalidArgumentException.
      /// </summary>
      private DoubleVector GetDifferences(IDFColumn data1, IDFColumn data2)
      {
         int length = data1.Count < data2.Count ? data1.Count : data2.Count;
         ArrayList iSkip = new ArrayList();
         int i;
         for ( i = 0; i < length; ++i )
         {
            if ( !data1.IsMissing(i) && !data2.IsMissing(i) )
            {
               iSkip.Add(i);
            }
         }
         if ( iSkip.Count == 0 )
         {
            throw new InvalidArgumentException("Data in TwoSamplePairedTTest " +
                                               "has zero non-NaN pairs.");
         }
         DoubleVector result = new DoubleVector(iSkip.Count);
         try
         {
            for ( int j = 0; j < iSkip.Count; ++j )
            {
               result[j] = StatsFunctions.ConvertToDouble(data1[(int)iSkip[j]]) - StatsFunctions.ConvertToDouble(data2[(int)iSkip[j]]);
            }
         } catch(FormatException)
         {
            throw new InvalidArgumentException("Data in TwoSamplePairedTTest " +
                                               "is not numeric.");
         }
         return result;
      }
      #endregion

      #region Private

      private static double DEFAULT_MEAN = 0.0;
      private static double DEFAULT_STANDARD_DEVIATION = 1.0;
      private static int DEFAULT_SAMPLE_SIZE = 2;
      /// <summary>
      /// These statics are shared by every instance. Setting DefaultAlpha or DefaultType affects
      /// all tests constructed afterwards.
      /// </summary>
      private static double DEFAULT_ALPHA = 0.01;
      private static double POPULATION_MEAN = 0.0;       // Hypothesized value of population mean
      private static HypothesisType DEFAULT_TYPE = HypothesisType.TwoSided;

      #endregion Private

      #region Private Members
      private const string testName_ = "Test"; 
      private OneSampleTTest test_;
      #endregion Private Members
   }
}
