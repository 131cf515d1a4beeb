// Stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono's copy of that assembly throws NotImplementedException. Legends and titles only keep the
// values, columns, items and cells set on them; none is drawn.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Legend : ChartNamedElement
    {
        public ElementPosition Position { get; } = new ElementPosition();
        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public StringAlignment Alignment { get; set; }
        public LegendStyle LegendStyle { get; set; }
        public LegendTableStyle TableStyle { get; set; }
        public Color BackColor { get; set; }
        public Color BorderColor { get; set; }
        public ChartDashStyle BorderDashStyle { get; set; }
        public int BorderWidth { get; set; }
        /// <summary>
        /// IsTextAutoFit starts false in this stub, unlike the .NET Framework chart control, where
        /// it starts true.
        /// </summary>
        public bool IsTextAutoFit { get; set; }
        public int AutoFitMinFontSize { get; set; }
        public bool IsEquallySpacedItems { get; set; }
        public int MaximumAutoSize { get; set; }
        /// <summary>
        /// TextWrapThreshold starts at 0 here; the chart control's starts at 25.
        /// </summary>
        public int TextWrapThreshold { get; set; }
        public int ItemColumnSpacing { get; set; }
        public LegendSeparatorStyle ItemColumnSeparator { get; set; }
        public LegendSeparatorStyle HeaderSeparator { get; set; }
        public Color HeaderSeparatorColor { get; set; }
        public Collection<LegendCellColumn> CellColumns { get; } = new Collection<LegendCellColumn>();
        public Collection<LegendItem> CustomItems { get; } = new Collection<LegendItem>();
    }

    public class LegendCellColumn
    {
        public string Name { get; set; }
        public LegendCellColumnType ColumnType { get; set; }
        public string Text { get; set; }
        public string HeaderText { get; set; }
        public Color HeaderBackColor { get; set; }
    }

    public class LegendItem
    {
        public LegendCellCollection Cells { get; } = new LegendCellCollection();
    }

    public class LegendCell
    {
        public LegendCellType CellType { get; set; }
        public string Text { get; set; }
        public ContentAlignment Alignment { get; set; }
    }

    public class LegendCellCollection : Collection<LegendCell>
    {
        public int Add(LegendCellType cellType, string text, ContentAlignment alignment)
        {
            Add(new LegendCell { CellType = cellType, Text = text, Alignment = alignment });
            return Count - 1;
        }
    }

    public class Title : ChartNamedElement
    {
        public Title()
        {
        }

        public Title(string text)
        {
            Text = text;
        }

        public string Text { get; set; }
        public Font Font { get; set; }
        public Color ForeColor { get; set; }
        public ContentAlignment Alignment { get; set; }
        public ElementPosition Position { get; set; } = new ElementPosition();
    }
}
