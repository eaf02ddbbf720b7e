// Stand-in for Mooseworks.GI, the third-party chart control that draws the curve-fit graph of the
// Results tab (Modulus CFGraphPanel, ResultsTabPanel). Only the members those callers use: a Graph
// control fed X/Y series (one row per plot), drawn as lines or as triangle symbols, on linear or
// logarithmic axes with an X axis label. It scales and draws the plots itself.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mooseworks.GI
{
    public enum PlotType
    {
        Line,
        XY
    }

    public enum Symbol
    {
        TriangleUp
    }

    public enum AxisType
    {
        Linear,
        Logarithmic
    }

    /// <summary>
    /// How one row of the series is drawn.
    /// </summary>
    public class Plot
    {
        public PlotType PlotType = PlotType.Line;
        public Symbol Symbol = Symbol.TriangleUp;
    }

    public class Axis
    {
        public string Label = "";
        public Font LabelFont = new Font("Tahoma", 8, FontStyle.Regular);
        public AxisType AxisType = AxisType.Linear;

        /// <summary>
        /// Value as drawn: its base 10 logarithm on a logarithmic axis.
        /// </summary>
        internal double Scale(double value)
        {
            return AxisType == AxisType.Logarithmic ? Math.Log10(value) : value;
        }

        internal bool CanShow(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value) && (AxisType == AxisType.Linear || value > 0);
        }
    }

    /// <summary>
    /// XY chart: row i of XSeriesValues and YValues is plot i.
    /// </summary>
    public class Graph : Control
    {
        #region Private member variables
        private const int marginLeft = 60;
        private const int marginRight = 15;
        private const int marginTop = 10;
        private const int marginBottom = 45;
        private const int tickLength = 4;
        private const int symbolSize = 5;
        private static readonly Color[] plotColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal };

        private double[,] xValues = new double[0, 0];
        private double[,] yValues = new double[0, 0];
        private Plot[] plots = new Plot[0];
        private Axis xAxis = new Axis();
        private Axis yLeftAxis = new Axis();
        private Font tickFont = new Font("Tahoma", 8, FontStyle.Regular);
        #endregion

        public Graph()
        {
            BackColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        public double[,] XSeriesValues
        {
            set
            {
                xValues = value;
                // One plot per row; plots already set up keep their type and symbol.
                Plot[] newPlots = new Plot[value.GetLength(0)];
                for (int i = 0; i < newPlots.Length; i++)
                {
                    newPlots[i] = i < plots.Length ? plots[i] : new Plot();
                }
                plots = newPlots;
            }
        }

        public double[,] YValues
        {
            set { yValues = value; }
        }

        public Plot[] Plots
        {
            get { return plots; }
        }

        public Axis XAxis
        {
            get { return xAxis; }
        }

        public Axis YLeftAxis
        {
            get { return yLeftAxis; }
        }

        /// <summary>
        /// Takes the series set so far and redraws the graph.
        /// </summary>
        public void Operate()
        {
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            Rectangle area = new Rectangle(marginLeft, marginTop, Width - marginLeft - marginRight, Height - marginTop - marginBottom);
            if (area.Width <= 0 || area.Height <= 0)
            {
                return;
            }

            double xMin, xMax, yMin, yMax;
            bool any = Range(out xMin, out xMax, out yMin, out yMax);
            if (!any)
            {
                xMin = yMin = 0;
                xMax = yMax = 1;
            }
            Widen(ref xMin, ref xMax);
            Widen(ref yMin, ref yMax);

            DrawAxes(g, area, xMin, xMax, yMin, yMax);
            if (!any)
            {
                return;
            }

            int rows = Math.Min(xValues.GetLength(0), yValues.GetLength(0));
            int columns = Math.Min(xValues.GetLength(1), yValues.GetLength(1));
            g.SetClip(new Rectangle(area.Left - symbolSize, area.Top - symbolSize, area.Width + 2 * symbolSize + 1, area.Height + 2 * symbolSize + 1));
            for (int row = 0; row < rows && row < plots.Length; row++)
            {
                Color color = plotColors[row % plotColors.Length];
                using (Pen pen = new Pen(color, 2))
                using (Brush brush = new SolidBrush(color))
                {
                    PointF last = PointF.Empty;
                    bool haveLast = false;
                    for (int col = 0; col < columns; col++)
                    {
                        double x = xValues[row, col];
                        double y = yValues[row, col];
                        if (!xAxis.CanShow(x) || !yLeftAxis.CanShow(y))
                        {
                            haveLast = false;
                            continue;
                        }
                        PointF p = new PointF(ToPixel(xAxis.Scale(x), xMin, xMax, area.Left, area.Right),
                                              ToPixel(yLeftAxis.Scale(y), yMin, yMax, area.Bottom, area.Top));
                        if (plots[row].PlotType == PlotType.Line)
                        {
                            if (haveLast)
                            {
                                g.DrawLine(pen, last, p);
                            }
                            last = p;
                            haveLast = true;
                        }
                        else
                        {
                            DrawSymbol(g, brush, plots[row].Symbol, p);
                        }
                    }
                }
            }
            g.ResetClip();
        }

        #region Private Methods
        /// <summary>
        /// Range of the drawable values in axis units; false when there is nothing to draw.
        /// </summary>
        private bool Range(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = yMin = double.MaxValue;
            xMax = yMax = double.MinValue;
            bool any = false;
            int rows = Math.Min(xValues.GetLength(0), yValues.GetLength(0));
            int columns = Math.Min(xValues.GetLength(1), yValues.GetLength(1));
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    if (!xAxis.CanShow(xValues[row, col]) || !yLeftAxis.CanShow(yValues[row, col]))
                    {
                        continue;
                    }
                    double x = xAxis.Scale(xValues[row, col]);
                    double y = yLeftAxis.Scale(yValues[row, col]);
                    xMin = Math.Min(xMin, x);
                    xMax = Math.Max(xMax, x);
                    yMin = Math.Min(yMin, y);
                    yMax = Math.Max(yMax, y);
                    any = true;
                }
            }
            return any;
        }

        /// <summary>
        /// Gives a flat range some height, and every range a 5% border.
        /// </summary>
        private static void Widen(ref double min, ref double max)
        {
            if (max - min < 1e-12)
            {
                double half = Math.Abs(min) > 1e-12 ? Math.Abs(min) * 0.1 : 1;
                min -= half;
                max += half;
            }
            double border = (max - min) * 0.05;
            min -= border;
            max += border;
        }

        private static float ToPixel(double value, double min, double max, int pixelMin, int pixelMax)
        {
            return (float)(pixelMin + (value - min) / (max - min) * (pixelMax - pixelMin));
        }

        private void DrawAxes(Graphics g, Rectangle area, double xMin, double xMax, double yMin, double yMax)
        {
            Brush textBrush = new SolidBrush(ForeColor);
            g.DrawRectangle(Pens.Black, area);

            foreach (double tick in Ticks(xMin, xMax, xAxis.AxisType))
            {
                float x = ToPixel(tick, xMin, xMax, area.Left, area.Right);
                g.DrawLine(Pens.Black, x, area.Bottom, x, area.Bottom + tickLength);
                string text = TickText(tick, xAxis.AxisType);
                SizeF size = g.MeasureString(text, tickFont);
                g.DrawString(text, tickFont, textBrush, x - size.Width / 2, area.Bottom + tickLength);
            }
            foreach (double tick in Ticks(yMin, yMax, yLeftAxis.AxisType))
            {
                float y = ToPixel(tick, yMin, yMax, area.Bottom, area.Top);
                g.DrawLine(Pens.Black, area.Left - tickLength, y, area.Left, y);
                string text = TickText(tick, yLeftAxis.AxisType);
                SizeF size = g.MeasureString(text, tickFont);
                g.DrawString(text, tickFont, textBrush, area.Left - tickLength - size.Width, y - size.Height / 2);
            }

            if (!string.IsNullOrEmpty(xAxis.Label))
            {
                SizeF size = g.MeasureString(xAxis.Label, xAxis.LabelFont);
                g.DrawString(xAxis.Label, xAxis.LabelFont, textBrush, area.Left + (area.Width - size.Width) / 2, Height - size.Height - 2);
            }
            textBrush.Dispose();
        }

        /// <summary>
        /// About five round steps across a linear axis; whole decades on a logarithmic one.
        /// </summary>
        private static double[] Ticks(double min, double max, AxisType type)
        {
            double step;
            if (type == AxisType.Logarithmic)
            {
                step = Math.Max(1, Math.Ceiling((max - min) / 6));
            }
            else
            {
                double rough = (max - min) / 5;
                double power = Math.Pow(10, Math.Floor(Math.Log10(rough)));
                double fraction = rough / power;
                step = (fraction < 1.5 ? 1 : fraction < 3 ? 2 : fraction < 7 ? 5 : 10) * power;
            }
            double first = Math.Ceiling(min / step) * step;
            int count = (int)Math.Floor((max - first) / step) + 1;
            double[] ticks = new double[Math.Max(count, 0)];
            for (int i = 0; i < ticks.Length; i++)
            {
                ticks[i] = first + i * step;
            }
            return ticks;
        }

        private static string TickText(double tick, AxisType type)
        {
            double value = type == AxisType.Logarithmic ? Math.Pow(10, tick) : tick;
            if (Math.Abs(value) < 1e-9)
            {
                return "0";
            }
            return Math.Abs(value) >= 10000 || Math.Abs(value) < 0.001 ? value.ToString("0.##E+0") : value.ToString("0.###");
        }

        private static void DrawSymbol(Graphics g, Brush brush, Symbol symbol, PointF p)
        {
            // TriangleUp is the only symbol.
            PointF[] triangle =
            {
                new PointF(p.X, p.Y - symbolSize),
                new PointF(p.X - symbolSize, p.Y + symbolSize),
                new PointF(p.X + symbolSize, p.Y + symbolSize)
            };
            g.FillPolygon(brush, triangle);
        }
        #endregion
    }
}
