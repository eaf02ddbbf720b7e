using System;
using CenterSpace.NMath.Core;

namespace CenterSpace.NMath.Stats
{
   /// <summary>
   /// Implements the repeated measures analysis of variance.
   /// </summary>
   /// 
   /// <para>
   /// In a repeated measures design, the same factors are measured on several
   /// trials. A two factor model considers one factor, A, to be the between
   /// subjects factor and another factor, B, to be the within subjects factor.
   /// Data is collected according to the design matrix below.
   /// </para>
   /// 
   /// <para>
   /// Factor B is said to be repeated since several levels of the B factor is measured
   /// for each subject. In other words, each subject has repeated data - one
   /// observation per B level. The table below shows the design:
   /// </para>
   /// <para>
   /// <table align="left" border="0" cellspacing="0" cellpadding="5">
   /// <tbody>
   /// <tr>
   ///   <td>
   ///     <br/><b>Factor A level</b>
   ///   </td>
   ///   <td>
   ///     <br/><b>Subject</b>
   ///   </td>
   ///   <td align="center" colspan="3">
   ///       <br/><b>Factor B levels</b>
   ///   </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>X<sub>1,1,1</sub></b> </td>
   ///   <td> <b>X<sub>1,1,2</sub></b> </td>
   ///   <td> <b>X<sub>1,1,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>X<sub>1,2,1</sub></b> </td>
   ///   <td> <b>X<sub>1,2,2</sub></b> </td>
   ///   <td> <b>X<sub>1,2,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>X<sub>1,3,1</sub></b> </td>
   ///   <td> <b>X<sub>1,3,2</sub></b> </td>
   ///   <td> <b>X<sub>1,3,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>4</b> </td>
   ///   <td> <b>X<sub>1,4,1</sub></b> </td>
   ///   <td> <b>X<sub>1,4,2</sub></b> </td>
   ///   <td> <b>X<sub>1,4,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>X<sub>2,1,1</sub></b> </td>
   ///   <td> <b>X<sub>2,1,2</sub></b> </td>
   ///   <td> <b>X<sub>2,1,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>X<sub>2,2,1</sub></b> </td>
   ///   <td> <b>X<sub>2,2,2</sub></b> </td>
   ///   <td> <b>X<sub>2,2,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>X<sub>2,3,1</sub></b> </td>
   ///   <td> <b>X<sub>2,3,2</sub></b> </td>
   ///   <td> <b>X<sub>2,3,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>4</b> </td>
   ///   <td> <b>X<sub>2,4,1</sub></b> </td>
   ///   <td> <b>X<sub>2,4,2</sub></b> </td>
   ///   <td> <b>X<sub>2,4,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>1</b> </td>
   ///   <td> <b>X<sub>3,1,1</sub></b> </td>
   ///   <td> <b>X<sub>3,1,2</sub></b> </td>
   ///   <td> <b>X<sub>3,1,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>2</b> </td>
   ///   <td> <b>X<sub>3,2,1</sub></b> </td>
   ///   <td> <b>X<sub>3,2,2</sub></b> </td>
   ///   <td> <b>X<sub>3,2,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>X<sub>3,3,1</sub></b> </td>
   ///   <td> <b>X<sub>3,3,2</sub></b> </td>
   ///   <td> <b>X<sub>3,3,3</sub></b> </td>
   /// </tr>
   /// <tr>
   ///   <td> <b>3</b> </td>
   ///   <td> <b>4</b> </td>
   ///   <td> <b>X<sub>3,4,1</sub></b> </td>
   ///   <td> <b>X<sub>3,4,2</sub></b> </td>
   ///   <td> <b>X<sub>3,4,3</sub></b> </td>
   /// </tr>
   /// </tbody>
   /// </table>
   /// </para>
   /// 
   /// <br/>
   /// <para><b>Model</b></para>
   /// <para>X<sub>ijk</sub> = &#956; + &#916;<sub>j</sub> + &#964;<sub>k</sub> + &#947;<sub>jk</sub> + e<sub>ijk</sub>,
   /// where i = the trial number, j = the subject number, k = the B factor number.</para>
   /// 
   /// <para><b>Homogeneity of Variances</b></para>
   /// 
   /// <para>In addition to assuming that the errors (residuals) are normally distributed with
   /// mean 0 and variance sigma^2, Repeated Measures ANOVA also assumes equal treatment 
   /// <list type="bullet">
   /// <item> treatment variabilities </item>
   /// <item> variances of all possible linear combinations of treatment means </item>
   /// </list>
   /// Equal variabilities of linear combinations of means is called <b>sphericity</b>. 
   /// Sphericity is a generalization of the assumption that the variances are equal.
   /// It is known as <b>Huynh-Feldt</b> condition. 
   /// That is, the variance of pair of means is equal to twice the variance of the 
   /// the pair - denote the variance by <b>V</b>; Then for any other two treatments, 
   /// the variance of their difference will also be V, and so on.
   /// </para>
   /// 
   /// <para>
   /// To address environments where the data does not meet the sphericity condition,
   /// we should either adjust the F-test or test the Huynh-Feldt condition directly.
   /// TwoWayRanovaTable.InteractionGreenHouseGeisserCritical and 
   /// TwoWayRandovaTable.InteractionGreenHouseGeisserCritical() adjust the
   /// F-test, according to a factor p. The closer p gets to 1, the closer
   /// the data is to meeting the sphericity condition (p = 1 meets the condition).
   /// If the data is far from meeting the condition, your calculations will seem much more
   /// significant, so we should lower the degrees of freedom using the
   /// p-factor, and is what happens in the Critical method. We could also
   /// throw out the use of the ordinary F test by calling InteractionFTest
   /// or InteractionPValue, and instead use a lesser biased test, such
   /// as InteractionMuilholland-Huynh. The use of GreenHouse-Geisser is not
   /// ideal due to its conservative nature, but it doesn't hurt anything.
   /// </para>
   /// 
   /// <para>
   /// The previous discussion needs to be more carefully grasped in
   /// order to thoroughly understand repeated measures ANOVA. If you are
   /// confused by it, please read elsewhere on the subject.
   /// </para>
   /// 
   /// <para><b>RANOVA Assumptions</b></para>
   /// 
   /// <para>The following assumptions are possibly violated by RANOVA</para>
   /// <para><list type="bullet">
   /// <item><term><b>Independence</b> - as with ANOVA, RANOVA requires that 
   /// each subject is independent of one another.  In many scenarios 
   /// this may not be strictly adhered to, but the impact appears to be minimal.  Hill and 
   /// Lewicki indicate that in some circumstances, the Type I error rates of RANOVA become 
   /// inaccurate if the independence assumption is violated.
   /// </term></item>
   /// <item><term><b>Normality</b> - this assumption is similar to that of ANOVA, and to that of 
   /// regression. The variation within the results should be normally dist
   /// bitributed, which translated to the residuals of the dependent values 
   /// (according to the Factor B levels).</term></item>
   /// 
   /// <item><term><b>Homogeneity of Variances</b> - this assumption can be very 
   /// important if you are calculating profile plots or Tukey tests 
   /// between the groups. This assumption is between the groups of trials, 
   /// requiring that the repeated measurements are homogenous.</term></item>
   /// 
   /// </list></para>
   /// 
   /// <para>
   /// <b>See</b>
   /// <a href="http://www.basic.northwestern.edu/statguidefiles/2way_rm_anova_ass_viol.html#ho_var">Repeated
   /// Measures Assumptions</a>.
   /// </para>
   [Serializable]
   public class TwoWayRanova : TwoWayAnova, ICloneable {

      /// <summary>
      ///    constructor
      /// </summary>  
      /// <param name="data">contains the dependent variable and the
      /// factor columns.</param>
      /// <param name="repeatedFactorColIndex">The index of the column in the 
      /// DataFrame which contains the repeated Factor measure.</param>
      /// <param name="nonRepeatedFactorColIndex">The index of the column in the 
      /// DataFrame which contains the non repeated Factor measure.</param>
      /// <param name="dataColIndex">The index of the column in the 
      /// DataFrame which contains the repeated measures. 
      /// Must be a numeric (of type double) column.</param>
      public TwoWayRanova(DataFrame data, int repeatedFactorColIndex, int nonRepeatedFactorColIndex, int dataColIndex) :
         base(data, repeatedFactorColIndex, nonRepeatedFactorColIndex, dataColIndex) {
      }


      /// <summary>
      ///    Protected constructor for internal use by the <c>Clone</c> method.
      /// </summary>
      protected TwoWayRanova() { }


      #region Public Accessors

      /// <summary>
      ///    TwoWayRanovaTable is the analysis of variance table. It contains the
      ///    information for factor A, factor B, the error, and their interaction.
      ///    It also has accessors for many properties.
      /// </summary>
      public TwoWayRanovaTable RanovaTable {
         // The cast succeeds only because CreateAnovaTable in this class stores a
         // TwoWayRanovaTable in anovaTable_; a base-class table here would make this getter throw
         // InvalidCastException.
         get { return (TwoWayRanovaTable)anovaTable_; }
      }

      /// <summary>
      /// Gets a regression subject parameter for each subject in our repeated measures only data.
      /// </summary>
      /// <para>
      /// This allows the user to compute their own SSE or R<sup>2</sup> 
      /// for a given subject, or to get stats from a LinearRegression 
      /// instance for said subject.
      /// </para>
      public AnovaRegressionSubjectParam[] RegressionSubjectParameters {
         get {
            // Built lazily on first access and cached, so later reads return the same array
            // instance until subjectParameters_ is reset to null.
            if (subjectParameters_ == null) {
               // One entry per subject dummy column: each factor B level with n subjects
               // contributes n - 1 entries, so the array is filled exactly by the loops below.
               subjectParameters_ = new AnovaRegressionSubjectParam[numSubjectDummyVars_];
               object level;

               // Regression column 0 is the intercept, so subject dummy columns start at index 1;
               // iV walks them in step with the entries being created.
               int iV = 1;
               int iSubject = 0;
               int numLevelsFacB = factorB_.NumberOfLevels;
               // Levels of factor B are walked from first to last, matching the order in which
               // the dummy columns were filled; reversing this loop changes that pairing.
               for (int iB = 0; iB < numLevelsFacB; iB++) {
                  level = factorB_.Levels[iB];
                  // The last subject of each B level gets no entry, because its effect is carried
                  // by the row of -1s in the subject matrix rather than by a column of its own.
                  for (int iS = 0; iS < nonRepeatedSubjectCounts_[iB] - 1; iS++) {
                     subjectParameters_[iSubject++] =
                        new AnovaRegressionSubjectParam(lr_, iV, parameterSumsOfSquares_[iV], iS,
                                                        factorB_.Name, level, 1);
                     // iV advances only when an entry is made, so after the loops it equals
                     // numSubjectDummyVars_ + 1, the first column past the subject dummies.
                     ++iV;
                  }
               }
            }
            return subjectParameters_;
         }
      }

      #endregion

      #region Public methods

      /// <summary>
      /// Clone creates a copy of this object
      /// </summary>
      /// <returns>A clone of the object it is called on</returns>
      public override object Clone() {
         // The protected parameterless constructor runs no regression, so every field
         // CreateAnovaTable and the accessors read must be copied before that call below.
         TwoWayRanova clone = new TwoWayRanova();
         clone.regressionMatrix_ = (DoubleMatrix)regressionMatrix_.Clone();
         // observations_ and parameterSumsOfSquares_ are assigned by reference, so the clone and
         // this object share those instances.
         clone.observations_ = observations_;
         clone.lr_ = (LinearRegression)lr_.Clone();
         // A new array is allocated but each cell column is copied by reference, so the
         // DFNumericColumn objects themselves are shared with this object.
         clone.cells_ = new DFNumericColumn[cells_.GetLength(0), cells_.GetLength(1)];
         for (int i = 0; i < cells_.GetLength(0); ++i) {
            for (int j = 0; j < cells_.GetLength(1); ++j) {
               clone.cells_[i, j] = cells_[i, j];
            }
         }
         clone.factorA_ = (Factor)factorA_.Clone();
         clone.factorB_ = (Factor)factorB_.Clone();
         clone.lrAnova_ = (LinearRegressionAnova)lrAnova_.Clone();
         clone.parameterSumsOfSquares_ = parameterSumsOfSquares_;
         clone.nonRepeatedSubjectCounts_ = (int[])nonRepeatedSubjectCounts_.Clone();
         clone.numSubjectDummyVars_ = numSubjectDummyVars_;
         // Must come after lrAnova_, parameterSumsOfSquares_ and numSubjectDummyVars_ are set,
         // because CreateAnovaTable slices the sums of squares by numSubjectDummyVars_ and passes
         // lrAnova_ on.
         clone.CreateAnovaTable();
         // This clears the cache on the original object, not on the clone; the clone's cache
         // starts out null anyway because the parameterless constructor leaves it unset.
         subjectParameters_ = null;
         return clone;
      }
      #endregion

      #region Protected methods

      /// <summary>
      /// Fills in the regression matrix with dummy variables. 
      /// </summary>
      /// 
      /// <remarks>
      /// <para>
      /// This method overrides the other. It calls 
      /// the base method, because for each subject the matrix is exactly the 
      /// same as in Two Way Anova. 
      /// After that, the subject matrix is filled in.
      /// </para>
      /// 
      /// <para>
      /// <b>Subject Matrix</b> - For each nonRepeated Factor, B1 and B2 for example, 
      /// 
      /// and for each subject in B1 and B2, we need to fill in a subject matrix.
      /// 
      /// There are 2 * 3 = 6 matrices.
      /// 
      /// m = number of different B levels (say 2)
      /// 
      /// X = Matrix of 1s, where j = # of subjects at this level m. 
      /// 
      /// I = the identity matrix, where it's j-1 x j-1.
      /// 
      /// Y = thje final row, -1 in each column.
      /// 
      /// Subject Matrix =
      /// X  X  X 0  0  0  0  0  0
      /// 0  0  0 X  X  X  X  0  0
      /// I  x  Y I  X  Y I  X  Y
      /// 
      /// </para>
      /// </remarks>
      protected override void FillInRegressionMatrix(DataFrame data, int repeatedFactorColIndex, int nonRepeatedFactorColIndex, int dataColIndex) {
         // The base call builds the factor A, factor B and interaction columns and fills cells_;
         // the subject counts below are read from cells_[0, i], so this call must come first.
         base.FillInRegressionMatrix(data, repeatedFactorColIndex, nonRepeatedFactorColIndex, dataColIndex);

         // there as many subject matrices as there are B levels
         int numSubjectMatrices = factorB_.NumberOfLevels;
         // The outer fill loop below repeats once per level of factor A, taking one block of rows
         // per level.
         int numRepeatedLevels = factorA_.NumberOfLevels;
         nonRepeatedSubjectCounts_ = new int[numSubjectMatrices];
         numSubjectDummyVars_ = 0;
         for (int i = 0; i < factorB_.NumberOfLevels; i++) {
            // Only the first factor A level of cells_ is read, so the code assumes every A level
            // holds the same number of subjects per B level; the row offsets below depend on that.
            nonRepeatedSubjectCounts_[i] = cells_[0, i].Count;
            // Each B level with n subjects needs n - 1 dummy columns. For example, 3 and 4
            // subjects give 2 + 3 = 5 dummy columns in total.
            numSubjectDummyVars_ += cells_[0, i].Count - 1;
         }

         // extended previous matrix - all subject columns exist, 
         // there are just 0s where they do not go
         DoubleMatrix temp = new DoubleMatrix(regressionMatrix_.Rows, regressionMatrix_.Cols + numSubjectDummyVars_);

         // The old columns go to the right-hand end of temp, so the new subject columns occupy the
         // leftmost numSubjectDummyVars_ columns.
         Slice sliceToPlaceOldMatrix = new Slice(temp.Cols - regressionMatrix_.Cols, regressionMatrix_.Cols);
         Slice allCols = Slice.All;

         // allCols and sliceToPlaceOldMatrix are reused below as moving windows, so this copy has
         // to happen while they still describe the whole old block.
         temp[allCols, sliceToPlaceOldMatrix] = regressionMatrix_;

         // currIndex moves down the rows through every block; it is never reset, so row blocks
         // follow one another across all factor A levels.
         int currIndex = 0; // grabs the current row
         // tempIndex moves across the subject dummy columns and is reset for each factor A level,
         // so every A level reuses the same subject columns.
         int tempIndex = 0; // puts the matrix together bit by bit without overwriting
         for (int i = 0; i < numRepeatedLevels; i++) {
            for (int j = 0; j < numSubjectMatrices; j++) {
               // Selects the n rows of the j-th B level's subjects and the n - 1 columns for those
               // subjects. For example, with 3 subjects the block is 3 x 2.
               allCols.Set(currIndex, nonRepeatedSubjectCounts_[j], 1);
               sliceToPlaceOldMatrix.Set(tempIndex, (nonRepeatedSubjectCounts_[j] - 1), 1);
               // Writes the identity and -1 pattern into that block of temp. Cells of temp outside
               // any block keep the zeros from allocation.
               FillInSubjectMatrix(temp[allCols, sliceToPlaceOldMatrix]);
               currIndex += nonRepeatedSubjectCounts_[j];
               tempIndex += nonRepeatedSubjectCounts_[j] - 1;
            }
            tempIndex = 0;
         }

         // Replaces the base matrix, so after this the subject dummies sit in columns 0 to
         // numSubjectDummyVars_ - 1, and the old columns follow them.
         regressionMatrix_ = temp;

      }

      /// <summary>
      /// Gets the Regressionparameters for the Factor A. 
      /// </summary>
      /// <remarks>
      /// <para>This method simply calls makeFactorParameters
      /// with a usernumDummyVars + 1 because we do not want the user to
      /// extract the subject parameters through the factor
      /// parameters - the user should use the AnovaRegressionSubjectParam
      /// class to extract information on the subjects.</para>
      /// 
      /// </remarks>
      protected override void GetRegressionFactorParameters() {
         // Factor parameters start past the intercept and all subject dummy columns, so the
         // subject columns never show up as factor A parameters.
         factorParameters_ = MakeFactorParameters(numSubjectDummyVars_ + 1);
      }

      /// <summary>
      /// Fills the subject matrix with the values it needs - the lower identity
      /// matrix, ones in the top corner, and negative ones in the bottom row.
      /// </summary>
      /// <param name="subjectMatrix">The subject matrix to fill in</param>
      protected void FillInSubjectMatrix(DoubleMatrix subjectMatrix) {
         // make the entire thing 0s first
         subjectMatrix.Set(Slice.All, Slice.All, 0);

         // Covers every row except the last; that last row gets the -1s instead.
         Slice subMatAxis = new Slice(0, subjectMatrix.Rows - 1);

         // identity matrix
         subjectMatrix.Diagonal().Set(subMatAxis, 1);

         // final row of -1s
         subjectMatrix.Row(subjectMatrix.Rows - 1).Set(Slice.All, -1);
      }

      /// <summary>
      /// Overriden to use a different accessor for the A Factor. Used by Clone too.
      /// </summary>
      protected override void CreateAnovaTable() {
         // Both ranges assume parameter sums of squares are laid out as intercept, then subject
         // dummies, then the rest, matching the column order built in FillInRegressionMatrix.
         Range columnOfInterestA = new Range(1, numSubjectDummyVars_);
         Range columnOfInterestAB =
            new Range((numSubjectDummyVars_ + 1), parameterSumsOfSquares_.Length - 1);

         anovaTable_ = new TwoWayRanovaTable(factorA_, factorB_,
                                              parameterSumsOfSquares_[columnOfInterestA],
                                              parameterSumsOfSquares_[columnOfInterestAB],
                                              lrAnova_);
      }


      /// <summary>
      /// Find regression interaction parameters 
      /// Sets the class field to the interaction parameters.
      /// </summary>
      protected override void GetRegressionInteractionParameters() {
         // Interaction parameters begin after the intercept, the subject dummies, (levels of A -
         // 1) and (levels of B - 1) factor columns. For example, 5 dummies with 3 and 2 levels
         // give 5 + 3 + 2 - 1 = 9.
         int startIndex = numSubjectDummyVars_ + factorA_.NumberOfLevels + factorB_.NumberOfLevels - 1;
         interactionParameters_ = MakeInteractionParameters(startIndex);
      }

      #endregion

      #region Private Methods

      // Saves the number of levels in the data that are not repeated. 
      // For example, in a two way Ranova, each subject's data is repeated, 
      // but those subjects may come from different factors. These nonRepeated factors
      // are boiled down into unique integers per subject per factor.
      private const string nonRepeatedSubjectCountsName_ = "nonRepeatedSubjectCounts";

      // Saves the number of dummy variables needed.
      private const string numSubjectDummyVarsName_ = "numSubjectDummyVars";

      #endregion

      #region Private Variables

      // Saves the number of levels in the data that are not repeated. 
      // For example, in a two way Ranova, each subject's data is repeated, 
      // but those subjects may come from different factors. These nonRepeated factors
      // are boiled down into unique integers per subject per factor.
      private int[] nonRepeatedSubjectCounts_;

      // The number of dummy variables needed.
      private int numSubjectDummyVars_;


      private AnovaRegressionSubjectParam[] subjectParameters_;
      #endregion

   }

}
