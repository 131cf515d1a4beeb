// Stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono's copy of that assembly throws NotImplementedException. A series keeps its points and every
// value set on it; the chart draws it as a plain line whatever its type, markers or labels.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Series : ChartNamedElement
    {
        readonly Dictionary<string, string> customProperties = new Dictionary<string, string>();

        public DataPointCollection Points { get; } = new DataPointCollection();
        public string ChartArea { get; set; } = "";
        public SeriesChartType ChartType { get; set; }
        public ChartValueType XValueType { get; set; }
        public Color Color { get; set; }
        public Color BorderColor { get; set; }
        public string LegendText { get; set; }
        public bool IsVisibleInLegend { get; set; } = true;
        public bool IsValueShownAsLabel { get; set; }
        public Color LabelForeColor { get; set; }
        public Color LabelBackColor { get; set; }
        public Font Font { get; set; }
        public string ToolTip { get; set; }
        public MarkerStyle MarkerStyle { get; set; }
        public int MarkerSize { get; set; }
        public Color MarkerColor { get; set; }

        /// <summary>Custom properties such as "DrawingStyle"; an unset one reads as null.</summary>
        public string this[string name]
        {
            get { return customProperties.TryGetValue(name, out string value) ? value : null; }
            set { customProperties[name] = value; }
        }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
        public string AxisLabel { get; set; } = "";
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>A string X value becomes the point's axis label and its X value stays 0.</summary>
        public int AddXY(object xValue, double yValue)
        {
            DataPoint point = new DataPoint { YValues = new[] { yValue } };
            if (xValue is string label)
                point.AxisLabel = label;
            else
                point.XValue = Convert.ToDouble(xValue);
            Add(point);
            return Count - 1;
        }

        public int AddY(double yValue)
        {
            Add(new DataPoint { YValues = new[] { yValue } });
            return Count - 1;
        }
    }
}
