// Stand-in for Excel's interop assembly: worksheets, ranges and cell formatting in memory.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.ConditionalFormatting.Contracts;
using OfficeOpenXml.Style;

namespace Microsoft.Office.Interop.Excel
{
    internal class Line { public int Weight = 2; public int? Color; }

    // A border is stored once, as the line under a cell (L[0]) or right of it (L[1]); row 0 and column 0 hold the
    // sheet's top and left edges. So an edge shared by two cells is one line, set from either side, as in Excel.
    internal class Cell
    {
        public object V; public string Fmt; public int? Fill; public bool Bold; public XlHAlign? Align;
        public readonly Line[] L = new Line[2];
        public string Text => V is double d ? d.ToString(Fmt ?? "0.##########", CultureInfo.InvariantCulture) : V?.ToString() ?? "";
    }

    public class Worksheet
    {
        internal const int MaxRow = 1048576, MaxCol = 16384;
        internal readonly Dictionary<(int, int), Cell> Map = new Dictionary<(int, int), Cell>();
        internal readonly Dictionary<int, double> Widths = new Dictionary<int, double>();
        internal readonly List<ColorScale> Scales = new List<ColorScale>();
        internal readonly ChartObjects Charts = new ChartObjects();
        internal double DefaultWidth = 8.43;

        public string Name { get; set; }
        public Microsoft.Office.Interop.Excel.Range Cells => new Microsoft.Office.Interop.Excel.Range(this, 1, 1, MaxRow, MaxCol);
        /// <summary>
        /// Columns is the same range as Cells here, so it offers no single-argument column indexing
        /// as Excel's does.
        /// </summary>
        public Microsoft.Office.Interop.Excel.Range Columns => Cells;
        public RangeIndexer Range => new RangeIndexer(this);
        public dynamic ChartObjects() => Charts;

        internal Cell Cell(int r, int c) => Map.TryGetValue((r, c), out var cell) ? cell : Map[(r, c)] = new Cell();

        // Width in characters to points, as Excel converts it for 11-point Calibri (7-pixel digits, 5 pixels padding).
        internal double WidthPt(int c) => Math.Truncate((Widths.TryGetValue(c, out var w) ? w : DefaultWidth) * 7 + 5) * 0.75;

        // Excel's named indexed property: Range["B2"], Range[cell1, cell2] with A1 addresses or ranges.
        public class RangeIndexer
        {
            readonly Worksheet _ws;
            internal RangeIndexer(Worksheet ws) => _ws = ws;

            public Microsoft.Office.Interop.Excel.Range this[object Cell1, object Cell2 = null]
            {
                get
                {
                    var a = At(Cell1); var b = Cell2 == null ? a : At(Cell2);
                    return new Microsoft.Office.Interop.Excel.Range(_ws, Math.Min(a.R1, b.R1), Math.Min(a.C1, b.C1), Math.Max(a.R2, b.R2), Math.Max(a.C2, b.C2));
                }
            }

            Microsoft.Office.Interop.Excel.Range At(object cell)
            {
                if (cell is Microsoft.Office.Interop.Excel.Range r) return r;
                // Only single-cell A1 addresses parse; a range address such as "A1:B2" or a
                // defined name, both accepted by Excel, throws FormatException here.
                string s = ((string)cell).ToUpperInvariant().Replace("$", "");
                int i = 0, col = 0;
                for (; i < s.Length && char.IsLetter(s[i]); i++) col = col * 26 + s[i] - 'A' + 1;
                int row = int.Parse(s.Substring(i), CultureInfo.InvariantCulture);
                return new Microsoft.Office.Interop.Excel.Range(_ws, row, col, row, col);
            }
        }

        internal void Render(ExcelWorksheet x, ExcelWorksheet data)
        {
            x.DefaultColWidth = DefaultWidth;
            foreach (var w in Widths) x.Column(w.Key).Width = w.Value;
            foreach (var kv in Map)
            {
                var (r, c) = kv.Key; var cell = kv.Value;
                if (r > 0 && c > 0)
                {
                    var st = x.Cells[r, c].Style;
                    x.Cells[r, c].Value = cell.V;
                    if (cell.Fmt != null) st.Numberformat.Format = cell.Fmt;
                    if (cell.Fill is int f) { st.Fill.PatternType = ExcelFillStyle.Solid; st.Fill.BackgroundColor.SetColor(ColorTranslator.FromOle(f)); }
                    if (cell.Bold) st.Font.Bold = true;
                    if (cell.Align == XlHAlign.xlHAlignRight) st.HorizontalAlignment = ExcelHorizontalAlignment.Right;
                }
                if (cell.L[0] != null && c > 0) Edge(r > 0 ? x.Cells[r, c].Style.Border.Bottom : x.Cells[1, c].Style.Border.Top, cell.L[0]);
                if (cell.L[1] != null && r > 0) Edge(c > 0 ? x.Cells[r, c].Style.Border.Right : x.Cells[r, 1].Style.Border.Left, cell.L[1]);
            }
            foreach (var s in Scales)
            {
                var a = x.Cells[s.R.R1, s.R.C1, s.R.R2, s.R.C2];
                var cols = s.ColorScaleCriteria.Items.Select(i => i.FormatColor.Color == null ? (Color?)null : ColorTranslator.FromOle(Convert.ToInt32(i.FormatColor.Color))).ToArray();
                var f = cols.Length == 3 ? x.ConditionalFormatting.AddThreeColorScale(a) : x.ConditionalFormatting.AddTwoColorScale(a);
                if (cols[0] is Color lo) f.LowValue.Color = lo;
                if (cols[cols.Length - 1] is Color hi) f.HighValue.Color = hi;
                if (f is IExcelConditionalFormattingThreeColorScale t && cols[1] is Color mid) t.MiddleValue.Color = mid;
            }
            Charts.Render(x, data);
        }

        static void Edge(ExcelBorderItem b, Line l)
        {
            // Any weight other than medium or thick, xlHairline included, is saved as thin, though
            // Excel keeps hairlines.
            b.Style = l.Weight == (int)XlBorderWeight.xlMedium ? ExcelBorderStyle.Medium : l.Weight == 4 ? ExcelBorderStyle.Thick : ExcelBorderStyle.Thin;
            if (l.Color is int c) b.Color.SetColor(ColorTranslator.FromOle(c));
        }
    }

    public class Range
    {
        internal readonly Worksheet Ws;
        internal readonly int R1, C1, R2, C2;
        internal Range(Worksheet ws, int r1, int c1, int r2, int c2) { Ws = ws; R1 = r1; C1 = c1; R2 = r2; C2 = c2; }

        internal IEnumerable<Cell> Each()
        {
            for (int r = R1; r <= R2; r++) for (int c = C1; c <= C2; c++) yield return Ws.Cell(r, c);
        }

        bool In((int r, int c) k) => k.r >= R1 && k.r <= R2 && k.c >= C1 && k.c <= C2;

        // Cells[row, column], 1-based from the range's top left.
        public dynamic this[object Row, object Column]
        {
            get
            {
                int r = R1 + Convert.ToInt32(Row) - 1, c = C1 + Convert.ToInt32(Column) - 1;
                return new Range(Ws, r, c, r, c);
            }
        }

        // A 2-D array fills the range from its [0, 0], a single value every cell. Strings are taken as if typed into
        // Excel: a number-like one becomes a number (with a thousands format if it had separators), "" empties the cell.
        // Read back: one cell's value, or a 1-based array as Excel gives.
        public dynamic Value2
        {
            get
            {
                if (R1 == R2 && C1 == C2) return Ws.Map.TryGetValue((R1, C1), out var one) ? one.V : null;
                var a = (object[,])Array.CreateInstance(typeof(object), new[] { R2 - R1 + 1, C2 - C1 + 1 }, new[] { 1, 1 });
                foreach (var kv in Ws.Map.Where(kv => In(kv.Key))) a[kv.Key.Item1 - R1 + 1, kv.Key.Item2 - C1 + 1] = kv.Value.V;
                return a;
            }
            set
            {
                var a = value as object[,];
                for (int r = R1; r <= R2; r++)
                    for (int c = C1; c <= C2; c++)
                    {
                        // Cells beyond a smaller array are emptied here, where Excel writes #N/A
                        // into them.
                        var v = a == null ? value : r - R1 < a.GetLength(0) && c - C1 < a.GetLength(1) ? a[r - R1, c - C1] : null;
                        var cell = Ws.Cell(r, c);
                        if (v is string s && double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out var d))
                        {
                            if (s.Contains(",")) cell.Fmt = s.Contains(".") ? "#,##0.00" : "#,##0";
                            v = d;
                        }
                        cell.V = v as string == "" ? null : v;
                    }
            }
        }

        // Values, formats and borders; charts stay, as in Excel.
        public object Clear()
        {
            foreach (var k in Ws.Map.Keys.Where(In).ToList()) Ws.Map.Remove(k);
            foreach (var kv in Ws.Map)
            {
                var (r, c) = kv.Key;
                if (r == R1 - 1 && c >= C1 && c <= C2) kv.Value.L[0] = null;
                if (c == C1 - 1 && r >= R1 && r <= R2) kv.Value.L[1] = null;
            }
            Ws.Scales.RemoveAll(s => In((s.R.R1, s.R.C1)));
            return true;
        }

        public Interior Interior => new Interior(this);
        public Font Font => new Font(this);
        public Borders Borders => new Borders(this);
        public FormatConditions FormatConditions => new FormatConditions(this);
        /// <summary>
        /// Write-only here, and only xlHAlignRight reaches the saved file; Excel also reads the
        /// property back and saves its other alignments.
        /// </summary>
        public object HorizontalAlignment { set { foreach (var c in Each()) c.Align = (XlHAlign)Convert.ToInt32(value); } }

        // On whole rows of columns (Worksheet.Columns) it sets the sheet's standard width.
        public object ColumnWidth
        {
            set
            {
                double w = Convert.ToDouble(value);
                if (C1 == 1 && C2 == Worksheet.MaxCol) { Ws.DefaultWidth = w; Ws.Widths.Clear(); }
                else for (int c = C1; c <= C2; c++) Ws.Widths[c] = w;
            }
        }

        // Each column holding values gets the width of its longest text (about one unit a character, more when bold).
        public object AutoFit()
        {
            // Widths here come from character counts, not from text measured in the cell's font as
            // Excel does, so they only approximate Excel's result.
            foreach (var g in Ws.Map.Where(kv => In(kv.Key) && kv.Value.V != null).GroupBy(kv => kv.Key.Item2))
                Ws.Widths[g.Key] = Math.Round(g.Max(kv => kv.Value.Text.Length * (kv.Value.Bold ? 1.1 : 1.0)) + 1.3, 2);
            return true;
        }

        // Top-left corner in points (rows of the standard 15 points).
        public double Left => Enumerable.Range(1, C1 - 1).Sum(Ws.WidthPt);
        /// <summary>
        /// Every row counts as 15 points, where Excel adds up the actual row heights, so a taller
        /// row above shifts Excel's value but not this one.
        /// </summary>
        public double Top => (R1 - 1) * 15.0;
    }

    public class Interior
    {
        readonly Range _r;
        internal Interior(Range r) => _r = r;
        public object Color { set { foreach (var c in _r.Each()) c.Fill = Convert.ToInt32(value); } }
    }

    public class Font
    {
        readonly Range _r;
        internal Font(Range r) => _r = r;
        public object Bold { set { foreach (var c in _r.Each()) c.Bold = Convert.ToBoolean(value); } }
    }

    // Lines of the range by Excel's XlBordersIndex: 7 left, 8 top, 9 bottom, 10 right edge, 11/12 inside vertical/horizontal.
    public class Border
    {
        internal readonly Range R;
        readonly int[] _idx;
        internal Border(Range r, params int[] idx) { R = r; _idx = idx; }

        /// <summary>
        /// Diagonal indexes 5 and 6 yield no lines, so borders set through them are dropped, unlike
        /// in Excel.
        /// </summary>
        IEnumerable<(Cell, int)> Lines()
        {
            foreach (int i in _idx)
                for (int r = R.R1; r <= R.R2; r++)
                    for (int c = R.C1; c <= R.C2; c++)
                    {
                        if (i == 7 && c == R.C1) yield return (R.Ws.Cell(r, c - 1), 1);
                        if (i == 10 && c == R.C2 || i == 11 && c < R.C2) yield return (R.Ws.Cell(r, c), 1);
                        if (i == 8 && r == R.R1) yield return (R.Ws.Cell(r - 1, c), 0);
                        if (i == 9 && r == R.R2 || i == 12 && r < R.R2) yield return (R.Ws.Cell(r, c), 0);
                    }
        }

        void Apply(Action<Line> set, bool remove = false)
        {
            foreach (var (cell, k) in Lines()) if (remove) cell.L[k] = null; else set(cell.L[k] ??= new Line());
        }

        // Lines are continuous (xlLineStyleNone removes them); ColorIndex is only set to automatic.
        public object LineStyle { set { Apply(l => { }, Convert.ToInt32(value) == (int)XlLineStyle.xlLineStyleNone); } }
        public object Weight { set { Apply(l => l.Weight = Convert.ToInt32(value)); } }
        public object Color { set { Apply(l => l.Color = Convert.ToInt32(value)); } }
        /// <summary>
        /// Any value clears the colour back to automatic; Excel would apply a palette index
        /// instead.
        /// </summary>
        public object ColorIndex { set { Apply(l => l.Color = null); } }
    }

    public class Borders : Border
    {
        internal Borders(Range r) : base(r, 7, 8, 9, 10, 11, 12) { }
        public Border this[XlBordersIndex Index] => new Border(R, (int)Index);
    }

    public class FormatConditions
    {
        readonly Range _r;
        internal FormatConditions(Range r) => _r = r;
        public ColorScale AddColorScale(int ColorScaleType) { var s = new ColorScale(_r, ColorScaleType); _r.Ws.Scales.Add(s); return s; }
    }

    public class ColorScale
    {
        internal readonly Range R;
        internal ColorScale(Range r, int n) { R = r; ColorScaleCriteria = new ColorScaleCriteria(n); }
        public ColorScaleCriteria ColorScaleCriteria { get; }
    }

    public class ColorScaleCriteria
    {
        internal readonly ColorScaleCriterion[] Items;
        internal ColorScaleCriteria(int n) => Items = Enumerable.Range(0, n).Select(_ => new ColorScaleCriterion()).ToArray();
        public ColorScaleCriterion this[object Index] => Items[Convert.ToInt32(Index) - 1];
    }

    /// <summary>
    /// Only the colour is kept; Excel's criterion also has a Type and Value, so thresholds cannot
    /// be set and the saved scale keeps EPPlus's own.
    /// </summary>
    public class ColorScaleCriterion { public FormatColor FormatColor { get; } = new FormatColor(); }

    public class FormatColor { public object Color { get; set; } }
}
