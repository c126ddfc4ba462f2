/*
 * Turns analyzer results into an ExportTask of seven prepared lists and writes each task into
 * Excel sheets on a background thread. ExportAnalysis stores the task in _currentExportTask under
 * _lock and pulses the worker. ResultsExporter waits on that monitor, takes the task and writes
 * the metrics, land use, floor area and numeric sheets. If several tasks arrive before the worker
 * takes one, only the last is exported. Rhino document events record the current document and the
 * file name being saved, and Save copies the workbook to an .xlsx path built from that name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Chameleon.DataObjects;
using Chameleon.Export;
using Chameleon.Extensions;
using log4net;
using Microsoft.Office.Interop.Excel;
using Rhino;
using Rhino.DocObjects;

namespace Chameleon
{

    /// <summary>
    /// Holds one snapshot of analysis results, already shaped into the per-sheet lists that the
    /// sheet exporters consume.
    /// </summary>
    public class ExportTask {
        public List<FloorDistributionIterator> LandUseCategory { get; set; }
        public List<FloorDistributionIterator> LandUseFunction { get; set; }

        public List<FloorDistributionIterator> FloorDistributionCategory { get; set; }
        public List<FloorDistributionIterator> FloorDistributionFunction { get; set; }
        public List<NumericSectionIterator> NumericCategory { get; set; }
        public List<NumericSectionIterator> NumericFunction { get; set; }
        public List<MetricsIterator> Metrics { get; set; }

        /// <summary>
        /// Each list is built independently from the same results, so the order of the assignments
        /// does not matter; Metrics is built directly rather than through ExcelUtils.
        /// </summary>
        public static ExportTask FromAnalyzerResult(AnalyzerResults analyzerResults) {
            ExportTask exportTask = new ExportTask();

            // Prepare land use, floor dist and Numeric per category and per function
            exportTask.LandUseCategory = ExcelUtils.PrepareChartSectionIterator(analyzerResults, LandUseIterator.LandUseItemsFromCategoryResults);
            exportTask.LandUseFunction = ExcelUtils.PrepareChartSectionIterator(analyzerResults, LandUseIterator.LandUseItemsFromFunctionResults);
            exportTask.FloorDistributionCategory = ExcelUtils.PrepareChartSectionIterator(analyzerResults, FloorDistributionIterator.FloorDistributionItemsFromCategoryResults);
            exportTask.FloorDistributionFunction = ExcelUtils.PrepareChartSectionIterator(analyzerResults, FloorDistributionIterator.FloorDistributionItemsFromFunctionResults);
            exportTask.NumericCategory = ExcelUtils.PrepareNumericSectionIterator(analyzerResults, NumericSectionIteratorItem.NumericItemsFromCategoryResults);
            exportTask.NumericFunction = ExcelUtils.PrepareNumericSectionIterator(analyzerResults, NumericSectionIteratorItem.NumericItemsFromFunctionResults);
            exportTask.Metrics = MetricsIterator.MetricItemsFromAggregatedResults(analyzerResults); // Prepare Metrics
            return exportTask;
        }

    }


    public partial class ChameleonExporter
    {

        public string ExcelExporterError { get; private set; }

        /// <summary>
        /// The pending task shared with the worker thread; it is read and written only under _lock,
        /// and the worker sets it back to null when it takes the task.
        /// </summary>
        private ExportTask _currentExportTask;
        /// <summary>
        /// The most recent task, kept even when no workbook exists, so that enabling export can
        /// replay it.
        /// </summary>
        private ExportTask _lastExportTask;

        private RhinoDoc _currentRhinoDoc;

       
        private readonly string _perFunctionSheetName = "Results per function";
        private readonly string _perCategorySheetName = "Results per category";
        private readonly string _floorDistributionCategorySheetName = "Floor area per category";
        private readonly string _floorDistributionFunctionSheetName = "Floor area per function";
        private readonly string _landUseCategorySheetName = "Land use per category";
        private readonly string _landUseFunctionSheetName = "Land use per function";


        private readonly string _metricsSheetName = "Metrics";

        private _Application _excel = null;
        private Workbook _workBook = null;

        /// <summary>
        /// Guards _currentExportTask and serves as the monitor that ResultsExporter waits on and
        /// ExportAnalysis pulses.
        /// </summary>
        private object _lock = new object();

        private bool _isEnabled = false;

        /// <summary>
        /// Set once the user closes the workbook window; after that, exports no longer bring Excel
        /// back into view on their own.
        /// </summary>
        private bool _isManuallyClosed = false;

        private static readonly ILog log = LogManager.GetLogger(typeof(ChameleonPlugIn));


        private string _savedFileName = null;
        private string _currentFileName = null;

        /// <summary>
        /// Each sheet has its own exporter instance, used only for that sheet's PrepareSheet and
        /// ExportSheet calls.
        /// </summary>
        private FloorDistributionSheetExporter _floorDistributionPerCategoryExporter = new FloorDistributionSheetExporter();
        private FloorDistributionSheetExporter _floorDistributionPerFunctionExporter = new FloorDistributionSheetExporter();
        private LandUseSheetExporter _landUsePerCategoryExporter = new LandUseSheetExporter();
        private LandUseSheetExporter _landUsePerFunctionExporter = new LandUseSheetExporter();

        public ChameleonExporter() {
            // IsBackground lets Rhino exit while this thread is still blocked in Monitor.Wait.
            Thread exporterThread = new Thread(ResultsExporter) { IsBackground = true };
            exporterThread.Start();
            
            RhinoDoc.BeginSaveDocument += RhinoDoc_BeginSaveDocument;
            RhinoDoc.EndSaveDocument += RhinoDoc_EndSaveDocument;
            RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
            RhinoDoc.NewDocument += RhinoDoc_NewDocument;


            ChameleonPlugIn.Instance.AnalysisCalculated += ExportCurrentAnalysis;
        }

        
        private void RhinoDoc_BeginSaveDocument(object sender, Rhino.DocumentSaveEventArgs e) {

            // The name is only available between BeginSaveDocument and EndSaveDocument, so Save
            // has to run inside that window to get a target path.
            _savedFileName = e.FileName;
        }

        private void RhinoDoc_EndSaveDocument(object sender, Rhino.DocumentSaveEventArgs e) {

            _savedFileName = null;
        }

        private void RhinoDoc_EndOpenDocument(object sender, Rhino.DocumentOpenEventArgs e) {

            // Do not react to merging documents
            if (e.Merge) return;

             _currentFileName = e.FileName;

            _currentRhinoDoc = e.Document;

            if (ChameleonPlugIn.Instance.PlugInSettingsHandler.ExcelExportEnabled)
                InitExcelWorkbook();
        }

        // A new document has no file yet; otherwise it is taken over as an opened one is.
        private void RhinoDoc_NewDocument(object sender, Rhino.DocumentEventArgs e) {
            _currentFileName = null;
            _currentRhinoDoc = e.Document;

            if (ChameleonPlugIn.Instance.PlugInSettingsHandler.ExcelExportEnabled)
                InitExcelWorkbook();
        }


        #region public methods

        public bool Enabled
        {
            get => _isEnabled;
            
            set
            {
                _isEnabled = value;

                // The workbook is set up first, so the replayed task below finds a workbook;
                // ExportAnalysis returns early when there is none.
                if (value && _currentRhinoDoc != null)
                    InitExcelWorkbook();

                if (value && _lastExportTask != null)
                    ExportAnalysis(_lastExportTask);

            }
        }


        public void ShowExcelApp() {
            // Excel may already have been closed or may not respond, so a failure to show it is
            // ignored.
            try {
                if (_excel != null) {
                    _excel.Visible = true;
                }
            }
            catch (Exception) {
                
            }
        }
        

        public void ExportCurrentAnalysis() {
            ExportAnalysis(ExportTask.FromAnalyzerResult(ChameleonPlugIn.Instance.CurrentAnalysisResult));
        }

        #endregion


        #region private methods

        private void CloseWorkbook() {
            try {
                // Passing false closes the workbook without saving it; the finally block clears
                // the reference even if Close or the release throws.
                _workBook.Close(false, Type.Missing, Type.Missing);
                if (Marshal.IsComObject(_workBook)) Marshal.ReleaseComObject(_workBook);
            }
            finally {
                _workBook = null;
            }

        }

        private void WorkBook_BeforeClose(ref bool Cancel) {
            // The workbook stays open: Cancel = true stops the close and Excel is only hidden, so
            // later exports still have a workbook to write to.
            _isManuallyClosed = true;
            try {
                if (_excel != null) {
                    _excel.Visible = false;
                    // Keep the workbook open, only hide Excel
                    Cancel = true;
                }
            }
            catch (Exception) {
                // ignore 
            }
            
        }

        public void Save() {
            // Builds the path by swapping the extension, so "site.3dm" becomes "site.xlsx".
            string fileName = Path.ChangeExtension(_savedFileName, "xlsx");

            if (_excel != null && _workBook != null) {
                try {
                    // Alerts are switched off so SaveCopyAs can overwrite an existing file without
                    // a prompt; the inner finally switches them back on even when saving fails.
                    _excel.DisplayAlerts = false;
                    try {
                        _workBook.SaveCopyAs(fileName);
                    }
                    finally {
                        _excel.DisplayAlerts = true;
                    }
                    RhinoConsoleLogger.LogToUser("Excel file saved");
                }
                catch (Exception e) {
                    RhinoConsoleLogger.LogToUser($"Failed to save Excel file ({e.Message})");
                }
            }
        }

      
        private void ExportAnalysis(ExportTask exportTask) {

            // Recorded before the workbook check, so a task that arrives before any workbook
            // exists can still be replayed through Enabled.
            _lastExportTask = exportTask;

            if (_workBook is null) return;

            lock (_lock)
            {

                // Overwrites any task the worker has not yet taken, so only the newest results are
                // exported.
                _currentExportTask = exportTask;

                if (_workBook != null)
                    Monitor.Pulse(_lock);
            }
        }

        

        private void ResultsExporter() {

            while (true) {

                ExportTask exportTask;

                lock (_lock) {

                    // The worker waits only when nothing is pending, so a task queued during the
                    // previous export is taken straight away on the next pass.
                    if (_currentExportTask is null) {
                        Monitor.Wait(_lock);
                    }

                    // The task is taken and cleared inside the lock, while the slow COM work below
                    // runs outside it, so ExportAnalysis never blocks on an export in progress.
                    exportTask = _currentExportTask;
                    _currentExportTask = null;

                }

 


                // With export off the task is skipped; the thread waits for the next one.
                if (!ChameleonPlugIn.Instance.PlugInSettingsHandler.ExcelExportEnabled) continue;

                try {

                    // Excel is shown only when the setting asks for it and the user has not closed
                    // the workbook window.
                    if (ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenExcelOnLoad && !_isManuallyClosed)
                        ShowExcelApp();



                    long exportStart = DateTime.Now.Ticks;

                    // Screen updates and alerts stay off while all the sheets are written and are
                    // switched back on afterwards, or in the catch block if the export fails.
                    _excel.ScreenUpdating = false;
                    _excel.DisplayAlerts = false;

                    // Sheets without special layout pass null as the prepare callback, while the
                    // chart sheets pass their own exporter's PrepareSheet.
                    var sheet = _workBook.GetOrCreateSheet(_metricsSheetName, null);
                    MetricsSheetExporter.ExportSheet(sheet, exportTask.Metrics);

                    // Land use per category, per function or sub function
                    sheet = _workBook.GetOrCreateSheet(_landUseCategorySheetName, _landUsePerCategoryExporter.PrepareSheet);
                    _landUsePerCategoryExporter.ExportSheet(sheet, exportTask.LandUseCategory);
                    sheet = _workBook.GetOrCreateSheet(_landUseFunctionSheetName, _landUsePerFunctionExporter.PrepareSheet);
                    _landUsePerFunctionExporter.ExportSheet(sheet, exportTask.LandUseFunction);

                    // Export floor distribution
                    // floor dist - Per category
                    sheet = _workBook.GetOrCreateSheet(_floorDistributionCategorySheetName, _floorDistributionPerCategoryExporter.PrepareSheet);
                    _floorDistributionPerCategoryExporter.ExportSheet(sheet, exportTask.FloorDistributionCategory);
                    // floor dist - Per function or sub function
                    sheet = _workBook.GetOrCreateSheet(_floorDistributionFunctionSheetName, _floorDistributionPerFunctionExporter.PrepareSheet);
                    _floorDistributionPerFunctionExporter.ExportSheet(sheet, exportTask.FloorDistributionFunction);


                    // Export Numeric Results
                    // Numeric - Per category
                    sheet = _workBook.GetOrCreateSheet(_perCategorySheetName, null);
                    NumericResultsSheetExporter.ExportSheet(sheet, exportTask.NumericCategory);

                    // Numeric - Per function or sub function
                    sheet = _workBook.GetOrCreateSheet(_perFunctionSheetName, null);
                    NumericResultsSheetExporter.ExportSheet(sheet, exportTask.NumericFunction);


                    _excel.ScreenUpdating = true;
                    _excel.DisplayAlerts = true;

                    // Ticks are 100 ns units, so a difference of 2,500,000 ticks divided by
                    // TicksPerMillisecond (10,000) is logged as 250 ms.
                    RhinoConsoleLogger.Log(
                        $"Excel export done in: {(DateTime.Now.Ticks - exportStart) / TimeSpan.TicksPerMillisecond} ms");
                    
                }
                catch (Exception e) {
                    // On failure the workbook is closed and set to null, so later tasks are not
                    // exported until the workbook is opened again; Excel or the workbook may be
                    // gone already, so this must not throw off the thread.
                    try {
                        if (_excel != null) {
                            _excel.ScreenUpdating = true;
                            _excel.DisplayAlerts = true;
                        }
                        CloseWorkbook();
                    }
                    catch (Exception) {
                        // If closing also fails, the reference is still dropped so the failed
                        // workbook is not used again.
                        _workBook = null;
                    }
                    log.Error("Excel export failed", e);
                }
            }
        }
        #endregion

    }
}
