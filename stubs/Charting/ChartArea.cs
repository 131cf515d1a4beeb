// Stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono's copy of that assembly throws NotImplementedException. Chart areas and their axes only keep
// the values set on them; no axis is drawn.
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartArea : ChartNamedElement
    {
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public bool Visible { get; set; } = true;
        public ElementPosition Position { get; set; } = new ElementPosition();
        public ElementPosition InnerPlotPosition { get; set; } = new ElementPosition();
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
    }

    /// <summary>
    /// A rectangle in percent of its container. While Auto, it is the whole container.
    /// </summary>
    public class ElementPosition
    {
        public ElementPosition()
        {
        }

        public ElementPosition(float x, float y, float width, float height)
        {
            FromRectangleF(new RectangleF(x, y, width, height));
        }

        public bool Auto { get; set; } = true;
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public void FromRectangleF(RectangleF rect)
        {
            X = rect.X;
            Y = rect.Y;
            Width = rect.Width;
            Height = rect.Height;
            Auto = false;
        }

        public RectangleF ToRectangleF()
        {
            return new RectangleF(X, Y, Width, Height);
        }

        internal RectangleF Within(RectangleF container)
        {
            if (Auto)
                return container;
            return new RectangleF(container.X + container.Width * X / 100, container.Y + container.Height * Y / 100,
                container.Width * Width / 100, container.Height * Height / 100);
        }
    }

    public class Axis
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public Color TitleForeColor { get; set; }
        public AxisEnabled Enabled { get; set; }
        public Color LineColor { get; set; }
        public ChartDashStyle LineDashStyle { get; set; }
        public int LineWidth { get; set; }
        public double Interval { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        /// <summary>
        /// IsMarginVisible, IsStartedFromZero and IsLabelAutoFit start false here; in the library
        /// they start true.
        /// </summary>
        public bool IsMarginVisible { get; set; }
        public bool IsStartedFromZero { get; set; }
        public bool IsLogarithmic { get; set; }
        public bool IsLabelAutoFit { get; set; }
        public int LabelAutoFitMaxFontSize { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
        public TickMark MajorTickMark { get; } = new TickMark();
        public AxisScaleBreakStyle ScaleBreakStyle { get; } = new AxisScaleBreakStyle();
    }

    public class LabelStyle
    {
        public bool Enabled { get; set; }
        public int Angle { get; set; }
    }

    public class Grid
    {
        /// <summary>
        /// Starts false here, while the library shows the major grid and tick marks by default.
        /// </summary>
        public bool Enabled { get; set; }
        public Color LineColor { get; set; }
        public ChartDashStyle LineDashStyle { get; set; }
        public int LineWidth { get; set; }
    }

    public class TickMark : Grid
    {
    }

    public class AxisScaleBreakStyle
    {
        public bool Enabled { get; set; }
    }
}
