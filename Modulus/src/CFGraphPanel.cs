/*
 * Builds and shows a curve-fit chart inside a fixed-size control. Each CalculateXYArrays overload
 * pads either the symbol-point lists or the curve data until they share a length. It then packs
 * the curves into two-dimensional x and y arrays, with the symbol points as the last row, and
 * passes them to PlotGraph. PlotGraph creates one Graph child on its first call and reuses it
 * afterwards. It draws every row but the last as a line, draws the last row as triangle markers,
 * and labels the x-axis with the fitting model equation plus optional units.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Mooseworks.GI;

namespace Modulus
{
    /// <summary>
    /// A UI user control/panel for viewing endpoint results.
    /// </summary>
    public class CFGraphPanel : Control
    {
        #region Private member variables
        /// <summary>
        /// Stays null until the first PlotGraph call, so CFGraph returns null before any data has
        /// been plotted.
        /// </summary>
        private Graph cFGraph;

        #endregion        
        public Graph CFGraph
        {
            get { return cFGraph; }
        }

        public CFGraphPanel()
        {
        }

        /// <summary>
        /// Places the panel at the given offset with a fixed 700x244 size and adds it to the
        /// parent's Controls.
        /// </summary>
        public CFGraphPanel(Control parent, int left, int top)
        {            
            Location = new Point(left, top);
            Size = new Size(700, 244);
            parent.Controls.Add(this);
        }

        private void PlotGraph(double[,] xValues, double[,] yValues, Analysis cfAnalysis, string units)
        {
            //if not already plotted previously once, then add curvefitted graph 
            if(cFGraph==null)
            {
                // Created only on the first plot; later calls replace the series values on this
                // same Graph.
                cFGraph = new Graph();
                cFGraph.Size = new System.Drawing.Size(600, 234);
                cFGraph.Location = new System.Drawing.Point(10, 10);
                this.Controls.Add(cFGraph);
            }

            cFGraph.XSeriesValues = xValues;
            cFGraph.YValues = yValues;
            // Rows 0 to n-2 are fitted curves. With the two-row arrays from the single-analysis
            // overload, only row 0 becomes a line.
            for (int i = 0; i < xValues.GetLength(0)-1; i++)
            {
                cFGraph.Plots[i].PlotType = PlotType.Line;
            }            
            // The last row always holds the symbol points, so it is drawn as unconnected triangle
            // markers.
            cFGraph.Plots[xValues.GetLength(0) - 1].PlotType = PlotType.XY;
            cFGraph.Plots[xValues.GetLength(0) - 1].Symbol = Symbol.TriangleUp;

            cFGraph.XAxis.Label = cfAnalysis.FittingModelEquation;
            // Units are appended with no space, so an equation label "y=a+bx" with units "ng"
            // becomes "y=a+bx(ng)".
            if (!string.IsNullOrEmpty(units))
                cFGraph.XAxis.Label = cFGraph.XAxis.Label + "(" + units + ")";

            cFGraph.XAxis.LabelFont = new Font("Tahoma", 10, FontStyle.Regular);
            cFGraph.Operate();           
            cFGraph.Invalidate();
            cFGraph.ResumeLayout();
            this.Show();
        }

        ///replicate std and result sample x values to length of y values(plate size 2x or 4x)
        public void CalculateXYArrays(Analysis CFAnalysis, ArrayList xSymbolPoints, ArrayList ySymbolPoints, string units)
        {
            //Lengthen x and y arrays to plate size by copying a coulmn from std or smapled wells to all plate size
            int dataLength = CFAnalysis.XValuesToEvaluate.Length;
            // The lists are padded with copies of their first point, not their last. For example,
            // 8 data points and 2 symbol points add 6 copies of element 0, giving 8. An empty
            // symbol list throws when index 0 is read.
            int symbolsLength = xSymbolPoints.Count;
            if (dataLength > symbolsLength)
            {
                for (int i = 0; i < dataLength - symbolsLength; i++)
                {
                    xSymbolPoints.Add(xSymbolPoints[0]);
                    ySymbolPoints.Add(ySymbolPoints[0]);
                }
            }
            else if (dataLength < symbolsLength)
            {
                for (int i = 0; i < symbolsLength - dataLength; i++)
                {
                    // If there are more symbol points than data points, the curve data is padded
                    // instead, by repeating its last x and y values.
                    CFAnalysis.XValuesToEvaluate.Append(CFAnalysis.XValuesToEvaluate[CFAnalysis.XValuesToEvaluate.Length - 1]);
                    CFAnalysis.YValuesAfterEvaluate.Add(CFAnalysis.YValuesAfterEvaluate[CFAnalysis.YValuesAfterEvaluate.Count - 1]);
                }
            }
            // Row 0 is the evaluated curve and row 1 the symbol points; both rows share the padded
            // data length.
            double[,] xvaluesArray = new double[2, CFAnalysis.XValuesToEvaluate.Length];
            double[,]yValuesArray = new double[2, CFAnalysis.XValuesToEvaluate.Length];
            for (int i = 0; i < CFAnalysis.YValuesAfterEvaluate.Count; i++)
            {
                xvaluesArray[0, i] = CFAnalysis.XValuesToEvaluate[i];
                yValuesArray[0, i] = Convert.ToDouble(CFAnalysis.YValuesAfterEvaluate[i]);
            }

            for (int i = 0; i < xSymbolPoints.Count; i++)
            {
                xvaluesArray[1, i] = Convert.ToDouble(xSymbolPoints[i]);
                yValuesArray[1, i] = Convert.ToDouble(ySymbolPoints[i]);
            }

            PlotGraph(xvaluesArray, yValuesArray, CFAnalysis, units);
        }

        ///replicate std and result sample x values to length of y values(plate size 2x or 4x)
        public void CalculateXYArrays(ArrayList xvaluesArray, ArrayList yValuesArray, Analysis CFAnalysis, ArrayList xSymbolPoints, ArrayList ySymbolPoints, string units)
        {
            // An empty curve list is rejected up front, because the code below reads element 0 to
            // get the data length.
            if (xvaluesArray.Count == 0)//If string empty then crash
            {
                throw new Exception("Input data is not correct for curve fitting.");
            }

            //Lengthen x and y arrays to plate size by copying a coulmn from std or smapled wells to all plate size
            int dataLength = ((double[])xvaluesArray[0]).Length;
            // The data length is taken from the first curve only; all curves are assumed to share
            // it.
            int symbolsLength = xSymbolPoints.Count;
            if (dataLength > symbolsLength)
            {
                for (int i = 0; i < dataLength - symbolsLength; i++)
                {
                    xSymbolPoints.Add(xSymbolPoints[0]);
                    ySymbolPoints.Add(ySymbolPoints[0]);
                }
            }
            else if (dataLength < symbolsLength)
            {
                // Each curve is copied into ArrayLists, extended by repeating its last value, and
                // written back as a new double array in the caller's list. For example, 4-point
                // curves with 6 symbol points each gain 2 copies of their final x and y.
                for (int i = 0; i < xvaluesArray.Count; i++)
                {
                    ArrayList xall = new ArrayList();                    
                    ArrayList yall = new ArrayList();
                    for (int j = 0; j < ((double[])xvaluesArray[i]).Length; j++)
                    {
                        xall.Add(((double[])xvaluesArray[i]).GetValue(j));
                        yall.Add(((double[])yValuesArray[i]).GetValue(j));
                    }
                    
                    for (int p = 0; p < symbolsLength - dataLength; p++)
                    {
                        xall.Add(Convert.ToDouble(xall[xall.Count - 1]));
                        yall.Add(Convert.ToDouble(yall[yall.Count - 1]));
                    }

                    xvaluesArray[i] = new double[xall.Count];
                    yValuesArray[i] = new double[yall.Count];
                    for (int q = 0; q < xall.Count; q++)
                    {
                        ((double[])xvaluesArray[i]).SetValue(xall[q], q);
                        ((double[])yValuesArray[i]).SetValue(yall[q], q);
                    }
                }
            }

            // One extra row is reserved for the symbol points after all the curve rows.
            double[,] xValue = new double[xvaluesArray.Count + 1, ((double[])xvaluesArray[0]).Length];
            double[,] yValue = new double[xvaluesArray.Count + 1, ((double[])xvaluesArray[0]).Length];
            for (int i = 0; i < xvaluesArray.Count; i++)
            {
                for (int j = 0; j < ((double[])xvaluesArray[0]).Length; j++)
                {
                    xValue[i, j] = (double)((double[])xvaluesArray[i])[j];
                    yValue[i, j] = (double)((double[])yValuesArray[i])[j];
                }
            }

            //last row is the samples points of whole data.
            for (int i = 0; i < xSymbolPoints.Count; i++)
            {
                // The symbol points go in row xvaluesArray.Count, the last row, which PlotGraph
                // draws as markers.
                xValue[xvaluesArray.Count, i] = Convert.ToDouble(xSymbolPoints[i]);
                yValue[xvaluesArray.Count, i] = Convert.ToDouble(ySymbolPoints[i]);
            }

            PlotGraph(xValue, yValue, CFAnalysis, units);
        }
    }
}
