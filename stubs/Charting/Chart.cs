// Stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono's copy of that assembly throws NotImplementedException. It holds only what RunnerConnect's
// chart code uses, keeps every value set on it, and paints each series as a plain line.
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control
    {
        public Chart()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Printing = new PrintingManager(this);
            ChartAreas.Changed = Series.Changed = Invalidate;
        }

        public Color BorderlineColor { get; set; }
        public ChartNamedElementCollection<ChartArea> ChartAreas { get; } = new ChartNamedElementCollection<ChartArea>();
        public ChartNamedElementCollection<Series> Series { get; } = new ChartNamedElementCollection<Series>();
        public ChartNamedElementCollection<Legend> Legends { get; } = new ChartNamedElementCollection<Legend>();
        public ChartNamedElementCollection<Title> Titles { get; } = new ChartNamedElementCollection<Title>();
        public PrintingManager Printing { get; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// Each series is a line through its points in order, scaled to the values of every series
        /// in its area, inside the area's inner plot rectangle.
        /// </summary>
        internal void Draw(Graphics g, Rectangle bounds)
        {
            foreach (ChartArea area in ChartAreas)
            {
                Series[] inArea = Series.Where(s => AreaOf(s) == area).ToArray();
                double[] ys = inArea.SelectMany(s => s.Points).Select(p => p.YValues[0]).ToArray();
                int count = inArea.Select(s => s.Points.Count).DefaultIfEmpty(0).Max();
                if (!area.Visible || count < 2)
                    continue;
                double min = Math.Min(0, ys.Min());
                double range = Math.Max(ys.Max() - min, 1e-9);
                RectangleF plot = area.InnerPlotPosition.Within(area.Position.Within(bounds));
                foreach (Series s in inArea.Where(s => s.Points.Count > 1))
                {
                    PointF[] line = s.Points.Select((p, i) => new PointF(
                        plot.Left + plot.Width * i / (count - 1),
                        plot.Bottom - plot.Height * (float)((p.YValues[0] - min) / range))).ToArray();
                    using (Pen pen = new Pen(s.Color))
                        g.DrawLines(pen, line);
                }
            }
        }

        // A series with no (or an unknown) area name is drawn in the first area.
        ChartArea AreaOf(Series s)
        {
            return ChartAreas.FindByName(s.ChartArea) ?? ChartAreas.FirstOrDefault();
        }
    }

    public class PrintingManager
    {
        readonly Chart chart;

        internal PrintingManager(Chart chart)
        {
            this.chart = chart;
        }

        public PrintDocument PrintDocument { get; set; }

        public void PrintPreview()
        {
            using (PrintPreviewDialog dialog = new PrintPreviewDialog())
            {
                dialog.Document = PrintDocument;
                dialog.ShowDialog();
            }
        }

        public void PrintPaint(Graphics graphics, Rectangle position)
        {
            chart.Draw(graphics, position);
        }
    }

    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
    }

    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement, new()
    {
        // Lets the chart repaint when areas or series come and go, as when multiple axes are
        // turned on or off.
        internal Action Changed;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            Changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Changed?.Invoke();
        }

        public T this[string name]
        {
            get { return FindByName(name) ?? throw new ArgumentException("No element named '" + name + "'."); }
        }

        public T FindByName(string name)
        {
            return this.FirstOrDefault(e => e.Name == name);
        }

        public T Add(string name)
        {
            T element = new T { Name = name };
            Add(element);
            return element;
        }
    }
}
