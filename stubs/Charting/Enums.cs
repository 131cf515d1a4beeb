// Stand-in for the .NET Framework chart control (System.Windows.Forms.DataVisualization.Charting):
// Mono's copy of that assembly throws NotImplementedException. Only the values RunnerConnect uses.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line, Column }

    public enum ChartValueType { Auto }

    public enum MarkerStyle { None, Diamond }

    public enum ChartDashStyle { Dash, Solid }

    public enum AxisEnabled { True }

    public enum IntervalAutoMode { VariableCount }

    public enum LegendStyle { Column, Table }

    public enum LegendTableStyle { Tall }

    public enum LegendSeparatorStyle { Line }

    public enum LegendCellColumnType { Text, SeriesSymbol }

    public enum LegendCellType { Text }
}
