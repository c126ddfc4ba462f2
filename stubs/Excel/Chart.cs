// Stand-in for Excel's interop assembly: embedded charts in memory, drawn into the .xlsx through EPPlus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Xml;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;

namespace Microsoft.Office.Interop.Excel
{
    public class ChartObjects
    {
        const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        internal readonly List<ChartObject> List = new List<ChartObject>();

        // Place and size in points.
        public ChartObject Add(double Left, double Top, double Width, double Height)
        {
            var co = new ChartObject(this) { Left = Left, Top = Top, Width = Width, Height = Height };
            List.Add(co);
            return co;
        }

        internal void Render(ExcelWorksheet x, ExcelWorksheet data)
        {
            var ns = new XmlNamespaceManager(new NameTable());
            ns.AddNamespace("c", C);
            foreach (var co in List)
            {
                var ch = co.Chart;
                // Any chart type other than xlDoughnut is saved as a clustered bar chart, where
                // Excel would draw the type that was set.
                var xc = x.Drawings.AddChart("Chart " + (List.IndexOf(co) + 1), ch.ChartType == XlChartType.xlDoughnut ? eChartType.Doughnut : eChartType.BarClustered);
                xc.SetPosition((int)(co.Top / .75), (int)(co.Left / .75));
                xc.SetSize((int)(co.Width / .75), (int)(co.Height / .75));
                var drawn = new List<Series>();
                foreach (var s in ch.Series.List)
                {
                    var vs = ((IEnumerable)s.Values)?.Cast<object>().ToList();
                    if (vs == null || vs.Count == 0) continue;
                    var xs = ((IEnumerable)s.XValues)?.Cast<object>().ToList() ?? new List<object>();
                    int col = (data.Dimension?.End.Column ?? 0) + 1;
                    for (int i = 0; i < xs.Count; i++) data.Cells[i + 1, col].Value = xs[i]?.ToString();
                    for (int i = 0; i < vs.Count; i++) data.Cells[i + 1, col + 1].Value = Convert.ToDouble(vs[i], CultureInfo.InvariantCulture);
                    xc.Series.Add(data.Cells[1, col + 1, vs.Count, col + 1].FullAddressAbsolute,
                        xs.Count == 0 ? null : data.Cells[1, col, xs.Count, col].FullAddressAbsolute).Header = "Series" + (ch.Series.List.IndexOf(s) + 1);
                    drawn.Add(s);
                }
                if (!ch.HasLegend) xc.Legend.Remove();
                else if (ch.Legend.Position == XlLegendPosition.xlLegendPositionBottom) xc.Legend.Position = eLegendPosition.Bottom;
                if (ch.ChartType == XlChartType.xlBarClustered)
                {
                    if (ch.Category.ReversePlotOrder) xc.XAxis.Orientation = eAxisOrientation.MaxMin;
                    if (ch.Category.TickLabelPosition == XlTickLabelPosition.xlTickLabelPositionNone) xc.XAxis.TickLabelPosition = eTickLabelPosition.None;
                }

                // What EPPlus 4 has no API for: text categories, per-point fills, no automatic title, manual places.
                var doc = xc.ChartXml;
                var sers = doc.SelectNodes("//c:ser", ns);
                for (int k = 0; k < sers.Count; k++)
                {
                    if (sers[k].SelectSingleNode("c:cat/c:numRef", ns) is XmlNode num)
                    {
                        var str = doc.CreateElement("c", "strRef", C);
                        while (num.HasChildNodes) str.AppendChild(num.FirstChild);
                        num.ParentNode.ReplaceChild(str, num);
                    }
                    foreach (var p in drawn[k].Colors.OrderBy(p => p.Key))
                    {
                        var dPt = sers[k].InsertBefore(doc.CreateElement("c", "dPt", C), sers[k].SelectSingleNode("c:dLbls|c:cat|c:val", ns));
                        var rgb = ColorTranslator.FromOle(p.Value);
                        dPt.InnerXml = $"<c:idx val=\"{p.Key - 1}\"/><c:spPr><a:solidFill><a:srgbClr val=\"{rgb.R:X2}{rgb.G:X2}{rgb.B:X2}\"/></a:solidFill></c:spPr>";
                    }
                }
                var chart = doc.SelectSingleNode("//c:chart", ns);
                if (!ch.HasTitle) chart.PrependChild(doc.CreateElement("c", "autoTitleDeleted", C)).Attributes.Append(doc.CreateAttribute("val")).Value = "1";
                if (ch.HasLegend && !double.IsNaN(ch.Legend.Top + ch.Legend.Left))
                    Layout(chart.SelectSingleNode("c:legend", ns), ns, ch.Legend.Left / co.Width, ch.Legend.Top / co.Height);
                if (ch.PlotArea.Position == XlChartElementPosition.xlChartElementPositionCustom)
                {
                    // Only Top is given: the plot area is kept square, 90% of the chart's width, above a placed legend.
                    double side = Math.Min(co.Width * 0.9, double.IsNaN(ch.Legend.Top) ? co.Height : ch.Legend.Top - ch.PlotArea.Top - 5);
                    Layout(chart.SelectSingleNode("c:plotArea", ns), ns, (co.Width - side) / 2 / co.Width, ch.PlotArea.Top / co.Height, side / co.Width, side / co.Height);
                }
            }
        }

        // Fractions of the chart; w and h only for the plot area (its inner part).
        static void Layout(XmlNode parent, XmlNamespaceManager ns, params double[] xywh)
        {
            var layout = parent.SelectSingleNode("c:layout", ns) ?? parent.PrependChild(parent.OwnerDocument.CreateElement("c", "layout", C));
            layout.InnerXml = "<c:manualLayout>" + (xywh.Length > 2 ? "<c:layoutTarget val=\"inner\"/>" : "") + "<c:xMode val=\"edge\"/><c:yMode val=\"edge\"/>"
                + string.Concat(xywh.Select((v, i) => $"<c:{"xywh"[i]} val=\"{Math.Max(0, Math.Min(1, v)).ToString(CultureInfo.InvariantCulture)}\"/>")) + "</c:manualLayout>";
        }
    }

    public class ChartObject
    {
        readonly ChartObjects _owner;
        internal double Left, Width, Height;
        internal ChartObject(ChartObjects owner) => _owner = owner;
        public Chart Chart { get; } = new Chart();
        public double Top { get; set; }
        public object Delete() => _owner.List.Remove(this);
    }

    public class Chart
    {
        internal readonly SeriesCollection Series = new SeriesCollection();
        internal readonly Axis Category = new Axis(), Value = new Axis();
        public XlChartType ChartType { get; set; }
        public bool HasTitle { get; set; }
        public bool HasLegend { get; set; }
        public Legend Legend { get; } = new Legend();
        public PlotArea PlotArea { get; } = new PlotArea();
        public dynamic SeriesCollection() => Series;
        /// <summary>
        /// AxisGroup is ignored, and every type but xlCategory gives the one value axis, whereas
        /// Excel keeps primary and secondary axes apart.
        /// </summary>
        public dynamic Axes(object Type, XlAxisGroup AxisGroup = XlAxisGroup.xlPrimary) => Convert.ToInt32(Type) == (int)XlAxisType.xlCategory ? Category : Value;
    }

    // Top and Left in points within the chart; NaN while Excel places the legend itself.
    public class Legend
    {
        public XlLegendPosition Position { get; set; }
        public double Top { get; set; } = double.NaN;
        public double Left { get; set; } = double.NaN;
    }

    public class PlotArea
    {
        public XlChartElementPosition Position { get; set; }
        public double Top { get; set; }
    }

    public class Axis
    {
        /// <summary>
        /// An axis title is only kept and never drawn into the saved chart, where Excel shows one
        /// when HasTitle is true.
        /// </summary>
        public bool HasTitle { get; set; }
        public XlTickLabelPosition TickLabelPosition { get; set; }
        public bool ReversePlotOrder { get; set; }
    }

    public class SeriesCollection
    {
        internal readonly List<Series> List = new List<Series>();
        public int Count => List.Count;
        /// <summary>
        /// Takes only a 1-based number; a series name, which Excel accepts, throws FormatException
        /// here.
        /// </summary>
        public Series Item(object Index) => List[Convert.ToInt32(Index) - 1];
        public Series NewSeries() { var s = new Series(List); List.Add(s); return s; }
    }

    public class Series
    {
        readonly List<Series> _owner;
        internal readonly Dictionary<int, int> Colors = new Dictionary<int, int>();
        internal Series(List<Series> owner) => _owner = owner;
        public object XValues { get; set; }
        public object Values { get; set; }
        public object Delete() => _owner.Remove(this);
        /// <summary>
        /// The index is not checked against the series' values, so a colour can be set for a point
        /// that does not exist, which Excel rejects.
        /// </summary>
        public dynamic Points(object Index) => new Point(this, Convert.ToInt32(Index));
    }

    // Points(i).Format.Fill.ForeColor.RGB: the fill of point i (1-based) as an OLE colour.
    public class Point
    {
        internal Point(Series s, int i) => Format = new ChartFormat { Fill = new FillFormat { ForeColor = new ColorFormat(s, i) } };
        public ChartFormat Format { get; }
    }

    public class ChartFormat { public FillFormat Fill { get; internal set; } }

    public class FillFormat { public ColorFormat ForeColor { get; internal set; } }

    public class ColorFormat
    {
        readonly Series _s; readonly int _i;
        internal ColorFormat(Series s, int i) { _s = s; _i = i; }
        /// <summary>
        /// An unset point reads as 0 (black) here, while Excel reports the automatic fill actually
        /// shown.
        /// </summary>
        public int RGB { get => _s.Colors.TryGetValue(_i, out var c) ? c : 0; set => _s.Colors[_i] = value; }
    }
}
