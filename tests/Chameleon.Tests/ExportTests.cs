using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Office.Interop.Excel;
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

        static object At(string sheet, int row, int column) => ((dynamic)((Workbook)Exporter("_workBook")).Sheets[sheet]).Cells[row, column].Value2;

        static object[] Column(string sheet, int column, int rows) => Enumerable.Range(1, rows).Select(r => At(sheet, r, column)).ToArray();

        // The exporter writes on its own thread.
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 200; i++)
            {
                try { if (done()) return; } catch (Exception) { }
                Thread.Sleep(50);
            }
        }

        [Fact]
        public void AnAnalysisIsWrittenToTheWorkbookAndSavedBesideTheDocument()
        {
            var doc = Host.NewProjectDocument();
            doc.AddArea("Sectors", 0, 0, 100, 100);
            doc.AddBox("Housing", 10, 10, 10, 20, 9);
            doc.AddBox("Housing", 200, 0, 10, 10, 3);
            Settings.ExcelExportEnabled = true;
            Assert.True(RhinoApp.RunScript("chameleonpenexcel", false));
            Until(() => (double)At("Results per function", 5, 2) == 700);

            var sheet = "Results per category";
            Assert.Equal(new object[] { "Sectors ➞", "Sector area", "Sector objects count", "Housing", "Floor area", "Dwellings", "Residents" }, Column(sheet, 1, 7));
            Assert.Equal(new object[] { "Total results", 10000.0, 2, null, 700.0, 8.75, 19.25 }, Column(sheet, 2, 7));
            Assert.Equal(new object[] { "Out of sector", 0.0, 1, null, 100.0, 1.25, 2.75 }, Column(sheet, 4, 7));

            var path = Path.Combine(Host.Folder, "export.3dm");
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
            Settings.ExcelExportEnabled = false;
            doc.AddBox("Housing", 0, 0, 7, 10, 6);
            Host.Idle();
            Until(() => Exporter("_currentExportTask") == null);

            Settings.ExcelExportEnabled = true;
            Until(() => (double)At("Results per function", 5, 2) == 140);
            Settings.ExcelExportEnabled = false;
            Assert.Equal(140.0, At("Results per function", 5, 2));
        }

        [Fact]
        public void ANewDocumentDropsTheOldProjectAndExportsForItself()
        {
            Host.NewProjectDocument();
            var doc = RhinoDoc.Create();
            Assert.Null(Host.PlugIn.DocumentSettingsHandler.CurrentProject);

            Settings.ExcelExportEnabled = true;
            Settings.ExcelExportEnabled = false;
            Assert.Same(doc, Exporter("_currentRhinoDoc"));
            Assert.NotNull(Exporter("_workBook"));
        }
    }
}
