// Stand-in for Excel's interop assembly: the application, workbooks and sheets in memory; SaveCopyAs writes an .xlsx.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlLineStyle { xlContinuous = 1, xlLineStyleNone = -4142 }
    public enum XlBorderWeight { xlMedium = -4138 }
    public enum XlColorIndex { xlColorIndexAutomatic = -4105 }
    public enum XlBordersIndex { xlEdgeLeft = 7, xlEdgeTop = 8, xlEdgeBottom = 9, xlEdgeRight = 10, xlInsideVertical = 11 }
    public enum XlHAlign { xlHAlignRight = -4152 }
    public enum XlChartType { xlDoughnut = -4120, xlBarClustered = 57 }
    public enum XlLegendPosition { xlLegendPositionBottom = -4107 }
    public enum XlChartElementPosition { xlChartElementPositionCustom = -4114 }
    public enum XlAxisType { xlCategory = 1 }
    public enum XlAxisGroup { xlPrimary = 1 }
    public enum XlTickLabelPosition { xlTickLabelPositionNone = -4142 }

    public delegate void WorkbookEvents_BeforeCloseEventHandler(ref bool Cancel);

    // There is no Excel window: Visible, ScreenUpdating and DisplayAlerts are only kept.
    public class _Application
    {
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; } = true;
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Application : _Application { }

    public class Workbooks
    {
        internal readonly List<Workbook> List = new List<Workbook>();
        public Workbook Add() { var wb = new Workbook(this); List.Add(wb); return wb; }
    }

    public class Workbook
    {
        readonly Workbooks _owner;
        internal Worksheet Active;
        internal Workbook(Workbooks owner) { _owner = owner; Sheets = new Sheets(this); Sheets.Add(null, null, null, null); }

        public event WorkbookEvents_BeforeCloseEventHandler BeforeClose;
        public Sheets Sheets { get; }
        public Sheets Worksheets => Sheets;

        // Called with SaveChanges = false: nothing is written. A BeforeClose handler may cancel the close.
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            bool cancel = false;
            BeforeClose?.Invoke(ref cancel);
            if (!cancel) _owner.List.Remove(this);
        }

        // A fresh package each time (EPPlus closes one once saved); chart series read a hidden sheet.
        public void SaveCopyAs(object Filename)
        {
            using (var p = new ExcelPackage())
            {
                var sheets = Sheets.List.Select(s => p.Workbook.Worksheets.Add(s.Name)).ToList();
                var data = p.Workbook.Worksheets.Add("_chartdata");
                data.Hidden = eWorkSheetHidden.Hidden;
                for (int i = 0; i < sheets.Count; i++) Sheets.List[i].Render(sheets[i], data);
                if (data.Dimension == null) p.Workbook.Worksheets.Delete(data);
                p.Workbook.View.ActiveTab = Sheets.List.IndexOf(Active);
                p.SaveAs(new FileInfo(Path.GetFullPath((string)Filename)));
            }
        }
    }

    public class Sheets
    {
        readonly Workbook _wb;
        int _made;
        internal readonly List<Worksheet> List = new List<Worksheet>();
        internal Sheets(Workbook wb) => _wb = wb;

        // By name, case-insensitive; a missing sheet throws as through COM. Object results are dynamic here, as the
        // interop assembly's are when its types are embedded.
        public dynamic this[object Index] =>
            List.FirstOrDefault(s => string.Equals(s.Name, Index as string, System.StringComparison.OrdinalIgnoreCase))
            ?? throw new COMException("Invalid index.", unchecked((int)0x8002000B));

        // Called with every argument missing: as in Excel, the new sheet goes before the active one and becomes active.
        public dynamic Add(object Before, object After, object Count, object Type)
        {
            var sheet = new Worksheet { Name = "Sheet" + ++_made };
            List.Insert(_wb.Active == null ? 0 : List.IndexOf(_wb.Active), sheet);
            return _wb.Active = sheet;
        }
    }
}
