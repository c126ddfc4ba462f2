using System;
using Microsoft.Office.Interop.Excel;
using Rhino;

namespace Chameleon
{
    public partial class ChameleonExporter
    {
        /// <summary>
        /// Opens a workbook in Excel for the current document, once; on failure the error is kept for the settings panel
        /// and exports stay off until the next try.
        /// </summary>
        private void InitExcelWorkbook() {
            if (_workBook != null) return;
            try {
                _excel = _excel ?? new Application();
                _workBook = _excel.Workbooks.Add();
                _workBook.BeforeClose += WorkBook_BeforeClose;
                _isManuallyClosed = false;
                ExcelExporterError = null;
                if (ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenExcelOnLoad)
                    ShowExcelApp();
            }
            catch (Exception e) {
                _workBook = null;
                ExcelExporterError = e.Message;
                log.Error("Excel workbook failed to open", e);
            }
        }

        /// <summary>
        /// Opens the workbook for the given document and shows Excel.
        /// </summary>
        public void OpenWorkbook(RhinoDoc doc) {
            _currentRhinoDoc = doc;
            _currentFileName = doc.Path;
            InitExcelWorkbook();
            ShowExcelApp();
        }
    }
}
