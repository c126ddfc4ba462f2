/*
 * Tests for the Excel export. The exporter works on its own thread, and tests reach its private
 * fields by reflection to read the workbook and document or to hand it tasks. Posting follows a
 * lock-and-pulse handshake on the exporter's lock object, and the thread clears the task field
 * when it takes a task up. Because results reach the workbook later, assertions first poll with
 * Until and then read single cells through Value2. Turning ExcelExportEnabled on and off is what
 * starts and stops exporting between steps.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Chameleon.DataObjects;
using Chameleon.Export;
using Chameleon.MainCalculator.ObjectFunctions;
using Chameleon.WebAppClient.VersonedDataObjects;
using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using OfficeOpenXml;
using Rhino;
using Xunit;

namespace Chameleon.Tests
{
    public class ExportTests
    {
        static Settings.PluginSettingsHandler Settings => Host.PlugIn.PlugInSettingsHandler;

        // The exporter keeps its workbook and document to itself.
        static object Exporter(string field) =>
            typeof(ChameleonExporter).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.PlugIn.Exporter);

        /// <summary>
        /// This is the write counterpart of Exporter; it replaces a private instance field of the
        /// plug-in's exporter.
        /// </summary>
        static void Set(string field, object value) =>
            typeof(ChameleonExporter).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Host.PlugIn.Exporter, value);

        // Hands a task to the exporter thread as ExportAnalysis does, and waits until the thread takes it up.
        static void Post(ExportTask task)
        {
            // The same object the exporter thread locks on. Monitor.Pulse has to be called while
            // that lock is held, and it wakes a thread waiting on it.
            var exporterLock = Exporter("_lock");
            lock (exporterLock)
            {
                Set("_currentExportTask", task);
                Monitor.Pulse(exporterLock);
            }
            // The thread clears the field when it takes the task, so an empty field means the task
            // was taken up. It does not mean the task finished.
            Until(() => Exporter("_currentExportTask") == null);
        }

        /// <summary>
        /// The sheet is found by name and the cell by 1-based row and column, through dynamic.
        /// Value2 gives numbers back as double, which is why the asserts compare against 700.0
        /// rather than 700.
        /// </summary>
        static object At(string sheet, int row, int column) => ((dynamic)((Workbook)Exporter("_workBook")).Sheets[sheet]).Cells[row, column].Value2;

        /// <summary>
        /// Reads rows 1 to rows of one column into an array, so a whole labelled section can be
        /// compared in one Assert.Equal.
        /// </summary>
        static object[] Column(string sheet, int column, int rows) => Enumerable.Range(1, rows).Select(r => At(sheet, r, column)).ToArray();

        // The exporter writes on its own thread.
        static void Until(Func<bool> done)
        {
            // That is 200 tries at 50 ms, about 10 seconds. An exception from done, such as a
            // missing workbook or an empty cell cast to double, counts as not yet done. When time
            // runs out the method returns without failing, so the asserts after it report the
            // fault.
            for (int i = 0; i < 200; i++)
            {
                try { if (done()) return; } catch (Exception) { }
                Thread.Sleep(50);
            }
        }

        /// <summary>
        /// Worked numbers: the sector is 100 × 100, giving 10000. The 10 × 20 box gives 600 and the
        /// 10 × 10 box gives 100, for 700 in total. The second box starts at x 200, outside the
        /// sector, so "Out of sector" holds 100, and its 1.25 and 2.75 are one seventh of the 8.75
        /// and 19.25 totals.
        /// </summary>
        [Fact]
        public void AnAnalysisIsWrittenToTheWorkbookAndSavedBesideTheDocument()
        {
            var doc = Host.NewProjectDocument();
            doc.AddArea("Sectors", 0, 0, 100, 100);
            doc.AddBox("Housing", 10, 10, 10, 20, 9);
            doc.AddBox("Housing", 200, 0, 10, 10, 3);
            Settings.ExcelExportEnabled = true;
            Assert.True(RhinoApp.RunScript("chameleonpenexcel", false));
            // Waits until row 5, column 2 of the per-function sheet holds the 700 total.
            Until(() => (double)At("Results per function", 5, 2) == 700);

            var sheet = "Results per category";
            Assert.Equal(new object[] { "Sectors ➞", "Sector area", "Sector objects count", "Housing", "Floor area", "Dwellings", "Residents" }, Column(sheet, 1, 7));
            Assert.Equal(new object[] { "Total results", 10000.0, 2, null, 700.0, 8.75, 19.25 }, Column(sheet, 2, 7));
            Assert.Equal(new object[] { "Out of sector", 0.0, 1, null, 100.0, 1.25, 2.75 }, Column(sheet, 4, 7));

            var path = Path.Combine(Host.Folder, "export.3dm");
            // Saving the document also writes the workbook beside it, with the same name and an
            // xlsx extension, which is read back here with EPPlus.
            doc.SaveAs(path);
            Settings.ExcelExportEnabled = false;
            using (var saved = new ExcelPackage(new FileInfo(Path.ChangeExtension(path, "xlsx"))))
                Assert.Equal(700.0, saved.Workbook.Worksheets["Results per function"].Cells[5, 2].Value);
        }

        [Fact]
        public void TurningExportBackOnReplaysTheAnalysisMadeWhileItWasOff()
        {
            var doc = Host.NewProjectDocument();
            Settings.ExcelExportEnabled = true;
            RhinoApp.RunScript("chameleonpenexcel", false);
            // From here the analysis runs with export off. The 7 × 10 box gives 140, twice its
            // footprint.
            Settings.ExcelExportEnabled = false;
            doc.AddBox("Housing", 0, 0, 7, 10, 6);
            Host.Idle();
            // Makes sure any task posted while export was off has already been taken up. The 140
            // can then only arrive through the replay when export is turned back on.
            Until(() => Exporter("_currentExportTask") == null);

            Settings.ExcelExportEnabled = true;
            Until(() => (double)At("Results per function", 5, 2) == 140);
            Settings.ExcelExportEnabled = false;
            Assert.Equal(140.0, At("Results per function", 5, 2));
        }

        [Fact]
        public void AnExportThatFindsTheWorkbookGoneFailsOnItsOwnAndLaterExportsStillRun()
        {
            var doc = Host.NewProjectDocument();
            Settings.ExcelExportEnabled = true;
            RhinoApp.RunScript("chameleonpenexcel", false);
            // The exporter takes up a task with the workbook gone, as after a failed export with the next task waiting.
            Set("_workBook", null);
            // This task fails because the workbook is gone. The next Post waits until the exporter
            // thread has taken it up.
            Post(ExportTask.FromAnalyzerResult(Host.PlugIn.CurrentAnalysisResult));
            // A task taken up with export off is skipped, once the failed one is done.
            Settings.ExcelExportEnabled = false;
            Post(ExportTask.FromAnalyzerResult(Host.PlugIn.CurrentAnalysisResult));

            // A fresh analysis after both tasks must still arrive: the 10 × 10 box gives 200, so
            // the exporter thread is still running.
            Settings.ExcelExportEnabled = true;
            doc.AddBox("Housing", 0, 0, 10, 10, 6);
            Host.Idle();
            Until(() => (double)At("Results per function", 5, 2) == 200);
            Settings.ExcelExportEnabled = false;
            Assert.Equal(200.0, At("Results per function", 5, 2));
        }

        // A point function has no area: no area row under its name, in the labels and in the values alike.
        [Fact]
        public void APointFunctionsCalculationsStayOnTheirOwnRows()
        {
            // The point function is built from JSON with single-quoted strings, which Newtonsoft
            // accepts. It has one calculation and no area, while Residential gets an area of 700.
            var trees = new ObjectFunction(JsonConvert.DeserializeObject<ObjectFunctionV1>(
                "{'id':'a1000000-0000-4000-8000-000000000009','name':'Trees','type':'Point','color':'#5CB85C','identifier':'TREES','variables':[]," +
                "'calculations':[{'id':'a9200000-0000-4000-8000-000000000001','name':'Trees planted','identifier':'trees','expression':'1'}]}"));
            var residential = Host.PlugIn.WebAppClient.ObjectFunctions.Single(f => f.Identifier == "RESIDENTIAL");
            var results = new AnalyzerResults();
            results.GetTotalResults().FunctionResults[residential] = new FunctionCalculations { Area = 700 };
            results.GetTotalResults().FunctionResults[trees] = new FunctionCalculations();
            results.GetTotalResults().FunctionResults[trees].AddCalculationResult(trees.Calculations[0], 12);

            var numeric = new Worksheet();
            NumericResultsSheetExporter.ExportSheet(numeric, ExportTask.FromAnalyzerResult(results).NumericFunction);
            var sections = new Worksheet();
            ExcelSheetExporter.ExportSheet(sections, results, SectionIterator.FromFunctionAggregationResults(results));
            // Both exporters must give the same rows 4 to 7: each function name on its own row
            // with no value, then its first figure. That is Floor area 700 for Residential and
            // Trees planted 12 for Trees.
            foreach (var sheet in new[] { numeric, sections })
            {
                object[] Rows(int column) => Enumerable.Range(4, 4).Select(r => (object)((dynamic)sheet).Cells[r, column].Value2).ToArray();
                Assert.Equal(new object[] { "Residential", "Floor area", "Trees", "Trees planted" }, Rows(1));
                Assert.Equal(new object[] { null, 700.0, null, 12.0 }, Rows(2));
            }
        }

        [Fact]
        public void ANewDocumentDropsTheOldProjectAndExportsForItself()
        {
            Host.NewProjectDocument();
            // Creating a new document clears the project chosen for the previous one.
            var doc = RhinoDoc.Create();
            Assert.Null(Host.PlugIn.DocumentSettingsHandler.CurrentProject);

            // Toggling export makes the exporter bind to the active document and create its
            // workbook, even though the document has no project.
            Settings.ExcelExportEnabled = true;
            Settings.ExcelExportEnabled = false;
            Assert.Same(doc, Exporter("_currentRhinoDoc"));
            Assert.NotNull(Exporter("_workBook"));
        }
    }
}
