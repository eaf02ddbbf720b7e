namespace Modulus
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using Beltetro.Instrument;

    /// <summary>
    /// The WellGraph class defines an image of a graph in a well
    /// </summary>
    internal class WellGraph
    {
        /// <summary>
        /// The Protocol object
        /// </summary>
        private Protocol protocol;

        /// <summary>
        /// Index of the well in the plate
        /// </summary>
        public int wellIndex;

        /// <summary>
        /// The graph's back color in the well
        /// </summary>
        public Color backColor;

        /// <summary>
        /// The graph's width in the well
        /// </summary>
        private const int imageWidth = 46;

        /// <summary>
        /// The graph's height in the well
        /// </summary>
        private const int imageHeight = 25;

        /// <summary>
        /// Ratio = result points count / well graph pixels count
        /// </summary>
        private float pointsRatio;

        /// <summary>
        /// Points presentation in last graph image after last update graph. it is 0 if no update has been made.
        /// </summary>
        private int lastPixelIndex;

        /// <summary>The generated bitmap used as the graph's back ground.
        /// </summary>
        private Bitmap image;

        /// <summary>
        /// Last point presentation in last graph image after last update graph. it is 0 if no update has been made.
        /// </summary>
        public int LastPixelIndex
        {
            // Returns the column count of the last drawn graph, which UpdateImage compares against
            // to decide whether anything new can be drawn.
            get { return(this.lastPixelIndex); }
            set { this.lastPixelIndex = 0; }
        }

        /// <summary>
        /// Width property depends on tha plate
        /// </summary>
        public int ImageWidth
        {
            // Widths scale with the column count so the row of graphs keeps one overall width: 3 x
            // 184 = 12 x 46 = 8 x 69 = 552 pixels.
            get
            {
                switch (protocol.GetCurrProtocolSerobj().PlateColumns)
                {
                    case 3:
                        return 184;
                    case 4:
                        return 138;
                    case 6:
                        return 92;
                    case 8:
                        return 69;
                    case 12:
                        return 46;
                    // Column counts not listed get the 12-column width, the same as the imageWidth
                    // constant.
                    default:
                        return 46;
                }
            }
        }

        /// <summary>
        /// Height property depends on the plate
        /// </summary>
        public int ImageHeight
        {
            // Heights shrink as the plate gets more columns, from 100 pixels at 3 columns to 25 at
            // 12. Other counts fall back to 25, the imageHeight constant.
            get
            {
                switch (protocol.GetCurrProtocolSerobj().PlateColumns)
                {
                    case 3:
                        return 100;
                    case 4:
                        return 67;
                    case 6:
                        return 50;
                    case 8:
                        return 33;
                    case 12:
                        return 25;
                    default:
                        return 25;
                }
            }
        }

        /// <summary>
        /// Constructor to be used only for calculation
        /// </summary>
        /// <param name="protocol">Protocol to be used</param>
        public WellGraph(Protocol protocol, int runIndex)
        {
            this.protocol = protocol;

            // A plain protocol takes its kinetic point count from the protocol itself. A multiplex
            // protocol takes it from the run at runIndex, so runIndex must be a valid index into
            // MultiplexProtocolList.
            if(protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
            {
                this.pointsRatio = (float)protocol.GetCurrProtocolSerobj().KineticCount /(float)ImageWidth;
            }
            else
            {
                this.pointsRatio = (float)((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).kineticCount / (float)ImageWidth;
            }

            // Result points per pixel column. For example, 200 points over 46 pixels gives about
            // 4.35, so pixel 10 reads point 43. The ratio is clamped to at least 1, so short runs
            // take one point per pixel and the curve ends where the data ends.
            this.pointsRatio = Math.Max(1.0f, this.pointsRatio);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="protocol">Protocol to be used</param>
        /// <param name="index">Well index in line</param>
        public WellGraph(Protocol protocol, int index, Color graphBackColor, int runIndex)
        {
            this.protocol = protocol;
            this.wellIndex = index;
            this.backColor = graphBackColor;

            // Same ratio rule as the calculation-only constructor.
            if(protocol.GetCurrProtocolSerobj().MultiplexProtocolList.Count == 0)
            {
                this.pointsRatio = (float)protocol.GetCurrProtocolSerobj().KineticCount / (float)ImageWidth;
            }
            else
            {
                this.pointsRatio = (float)((MultiplexProtocol)protocol.GetCurrProtocolSerobj().MultiplexProtocolList[runIndex]).kineticCount / (float)ImageWidth;
            }

            this.pointsRatio = Math.Max(1.0f, this.pointsRatio);
        }

        /// <summary>
        /// Gets the graphs back ground image
        /// </summary>
        public Bitmap Image
        {
            get { return (this.image); }
        }

        /// <summary>
        /// Update the graph image.
        /// </summary>
        /// <returns>true if updated</returns>
        public bool UpdateImage(int runIndex)
        {
            int nextPixelIndex;
            float nextPlotY;
            float oldY = 0.0f; // keep last Y for drawing lines
            float maxPlotY = float.MinValue;
            float minPlotY = float.MaxValue;

            // Holds at most one log-scaled value per pixel column.
            float [] plotYValues = new float[ImageWidth];

            Color color = System.Drawing.Color.Blue;
            Pen pen = new Pen(color);

            int width = this.ImageWidth;
            int height = this.ImageHeight;

            // A new bitmap is made on every call, so Image always refers to the latest drawing.
            Bitmap newImage = new Bitmap(width, height);
            Graphics graphics = Graphics.FromImage(newImage);

            // Calculate the plot values of the available points
            for (nextPixelIndex = 0; nextPixelIndex < ImageWidth; nextPixelIndex++)
            {
                float currPlotY;
                // The loop stops at the first column without data, so nextPixelIndex ends as the
                // number of columns that can be drawn.
                if (!this.CalcPlotY(runIndex, nextPixelIndex, out currPlotY))
                {
                    break; // Data is no longer available
                }

                plotYValues[nextPixelIndex] = currPlotY;
                minPlotY = Math.Min(minPlotY, currPlotY);
                maxPlotY = Math.Max(maxPlotY, currPlotY);
            }

            // Redrawing happens only when more columns are available than at the last draw;
            // otherwise the previous image is kept and false is returned.
            if (nextPixelIndex <= this.lastPixelIndex)
            {
                pen.Dispose();
                graphics.Dispose();
                newImage.Dispose();
                return (false); // No new data
            }

            graphics.Clear(this.backColor);
            this.image = newImage;

            this.lastPixelIndex = nextPixelIndex;

            // >= min, else division by 0

            float range = maxPlotY - minPlotY;
            // The vertical span is at least 2 log units (a 100-fold change), so nearly flat curves
            // stay low and noise is not stretched to the full height. This also prevents division
            // by zero when all values are equal.
            if (range < 2){ range = 2; }

            for (int i = 0; i < nextPixelIndex; i++)
            {
                // Maps the value into 1 .. ImageHeight-0.1 within the graph. The minimum sits at 1
                // and the maximum just below the top edge.
                float imageY = 1+ (plotYValues[i] - minPlotY)/range*(ImageHeight-1.1f);
                    
 
                //
                // Draw line if not 1st point and if difference > 1
                //

                if (i > 0 && Math.Abs(imageY - oldY) > 1)
                {
                    float fromY, toY;

                    // Deside which y is to and which is from to start drawing the line
                    // after that set line x value to first one

                    if (imageY >= oldY)
                    {
                        fromY = ImageHeight - oldY;
                        toY = ImageHeight - imageY;
                        nextPlotY = i;
                    }
                    else
                    {
                        fromY = ImageHeight - imageY;
                        toY = ImageHeight - oldY;
                        nextPlotY = i - 1;
                    }

                    int from = (int)Math.Floor(toY);   // Floor because double of the system has rounding errors
                    int to = (int)Math.Floor(fromY) - 1;	// -1 is required to avoid overlaps with well boundary line
                    graphics.DrawLine(pen, (int)nextPlotY, from, (int)nextPlotY, to);
                }

                // Floor keeps the pixel row inside the bitmap. The top value of ImageHeight-0.1
                // maps to row 0.
                float lastY = ImageHeight - imageY;
                lastY = (float)Math.Floor(lastY);   // Floor because double of the system has rounding errors
                this.image.SetPixel(i, (int)lastY, color);
                oldY = imageY;
            }

            pen.Dispose();
            graphics.Dispose();

            return (true);
        }

        /// <summary>
        /// Calculates the y-axis plot value (logarithmic) of a point of the well
        /// </summary>
        /// <param name="runIndex">Run index</param>
        /// <param name="index">Pixel index</param>
        /// <param name="plotY">Plot value</param>
        /// <returns>true if succeed, otherwise false</returns>
        private bool CalcPlotY(int runIndex, int index, out float plotY)
        {
            float imageY;
            // Results are read from the protocol step for runIndex, using this graph's wellIndex.
            ProtocolSerializable protocolSerializable = this.protocol.GetProtocolStep(runIndex);

            System.Collections.Generic.List<WellDetails> wellList = protocolSerializable.WellList;
            plotY = 0.0f;

            // A well without results, or a pixel past the last point, reports no data so the
            // caller stops drawing.
            if (wellList[wellIndex].Result != null)
            {
                index = (int)(index * pointsRatio);			// POINTS / PIXEL for the well diagram

                if (index < wellList[wellIndex].Result.Count)
                {
                    imageY = Convert.ToSingle(wellList[wellIndex].Result[index]);
                    // Values are clamped to 1 before log10, so zero or negative readings plot as 0
                    // instead of producing an infinite or NaN result.
                    imageY = Math.Max(1.0f, imageY);

                    plotY = (float)Math.Log10(imageY);
                    return true;
                }

            }

            return false;

        }
    }
}
