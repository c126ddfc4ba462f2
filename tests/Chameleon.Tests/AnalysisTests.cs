/*
 * Tests the plugin through the Host harness. Most tests build a fresh project document, add boxes
 * and areas on category layers and run Host.Idle, which is when the plugin publishes its analysis.
 * They then read per-object, per-sector and total results from the plugin. WithData edits the
 * served web app data file and downloads it again, so a test runs against changed functions,
 * metrics or projects, and the original is restored afterwards. Other tests call a function
 * calculation directly, check download failure and project sync state, and confirm that the
 * licence gates publishing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino;
using Rhino.DocObjects;
using Xunit;

namespace Chameleon.Tests
{
    public class AnalysisTests
    {
        static ChameleonPlugIn PlugIn => Host.PlugIn;

        /// <summary>
        /// Looks the identifier up across all of the object's category results; Single throws when
        /// it occurs in none or in more than one, so the test fails here rather than reading a
        /// wrong value.
        /// </summary>
        static double Calculation(Guid id, string identifier) =>
            PlugIn.GetCurrentObjectCalculation(id).CategoryResults.SelectMany(c => c.Calculations).Single(c => c.Expression.Identifier == identifier).Result;

        // Serves an edited copy of the web app data while the action runs.
        static void WithData(Func<string, string> edit, Action action)
        {
            var original = File.ReadAllText(Host.DataFile);
            try
            {
                File.WriteAllText(Host.DataFile, edit(original));
                // The client works from its last download, so the edited file has effect only
                // after this call.
                PlugIn.WebAppClient.DownloadWebAppData();
                action();
            }
            finally
            {
                // Writing the original back and downloading again runs even when edit or the
                // action throws, so later tests see the served data unchanged.
                File.WriteAllText(Host.DataFile, original);
                PlugIn.WebAppClient.DownloadWebAppData();
            }
        }

        /// <summary>
        /// The 10 by 20 footprint is 200, and the 9 high box yields 600, three floors of it.
        /// </summary>
        [Fact]
        public void ABuildingOfASimpleCategoryIsSlicedIntoFloorsAndItsFunctionCalculated()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddBox("Housing", 0, 0, 10, 20, 9);
            Host.Idle();

            var result = PlugIn.GetCurrentObjectCalculation(id);
            var housing = result.CategoryResults.Single();
            Assert.Equal(600, housing.Area, 6);
            Assert.Equal(7.5, housing.Calculations.Single(c => c.Expression.Identifier == "dwellings").Result, 6);
        }

        /// <summary>
        /// The 10 by 20 area gives 200 and 8 spaces; no height is involved.
        /// </summary>
        [Fact]
        public void AnAreaOfAnAreaCategoryGetsItsAreaAndFunction()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddArea("Parking", 0, 0, 10, 20);
            Host.Idle();

            Assert.Equal(200, PlugIn.GetCurrentObjectCalculation(id).CategoryResults.Single().Area, 6);
            Assert.Equal(8, Calculation(id, "spaces"), 6);
        }

        /// <summary>
        /// A height of 4.5 + 3 * 3 = 13.5 over a 10 by 10 footprint (100) splits into one floor of
        /// Shops and offices (100) and three floors of Housing (300); the 4 jobs come from the
        /// commercial part.
        /// </summary>
        [Fact]
        public void ABuildingOfAComposedCategoryIsSlicedIntoFloorsOfItsCategories()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddBox("Mixed-use block", 0, 0, 10, 10, 4.5 + 3 * 3);
            Host.Idle();

            var areas = PlugIn.GetCurrentObjectCalculation(id).CategoryResults.ToDictionary(c => c.Category.Name, c => c.Area);
            Assert.Equal(100, areas["Shops and offices"], 6);
            Assert.Equal(300, areas["Housing"], 6);
            Assert.Equal(4, Calculation(id, "jobs"), 6);
        }

        /// <summary>
        /// The 100 by 100 sector (10000) contains the box at 10,10 but not the one at 200,200;
        /// objects outside every sector are counted under Guid.Empty, so each bucket holds one
        /// object.
        /// </summary>
        [Fact]
        public void AnObjectInsideASectorCurveGetsTheSectorAndOneOutsideNone()
        {
            var doc = Host.NewProjectDocument();
            var sector = doc.AddArea("Sectors", 0, 0, 100, 100);
            var inside = doc.AddBox("Housing", 10, 10, 10, 20, 9);
            var outside = doc.AddBox("Housing", 200, 200, 10, 20, 9);
            Host.Idle();

            Assert.Equal(sector, PlugIn.GetCurrentObjectCalculation(inside).SectorId);
            Assert.Equal(Guid.Empty, PlugIn.GetCurrentObjectCalculation(outside).SectorId);
            var results = PlugIn.CurrentAnalysisResult;
            Assert.Equal(10000, results.GetSectorResults(sector).SectorsArea, 6);
            Assert.Equal(1, results.GetSectorResults(sector).ObjectsCount);
            Assert.Equal(1, results.GetSectorResults(Guid.Empty).ObjectsCount);
        }

        /// <summary>
        /// Floor space index 0.06 is the housing floor area 600 over the sector area 10000, against
        /// the constant goal 2.5; the 200 parking area gives 8 spaces, and the calculated goal is
        /// 7.5 + 0 / 4.
        /// </summary>
        [Fact]
        public void MetricsAreCalculatedAgainstConstantAndCalculatedGoals()
        {
            var doc = Host.NewProjectDocument();
            var sector = doc.AddArea("Sectors", 0, 0, 100, 100);
            doc.AddBox("Housing", 10, 10, 10, 20, 9);
            doc.AddArea("Parking", 50, 50, 10, 20);
            Host.Idle();

            var metrics = PlugIn.CurrentAnalysisResult.MetricsResults.ToDictionary(m => m.Metric.Name);
            var fsi = metrics["Floor space index"];
            Assert.Equal((0.06, (double?)2.5), (fsi.TotalResult, fsi.TotalGoal));
            Assert.Equal((sector, 0.06, (double?)2.5), fsi.SectorResults.Single());
            // Goal: RESIDENTIAL.dwellings + COMMERCIAL.jobs / 4, no commercial floor area here.
            Assert.Equal((8, (double?)7.5), (metrics["Parking spaces"].TotalResult, metrics["Parking spaces"].TotalGoal));
        }

        [Fact]
        public void AMetricWithADecimalLiteralIsCalculated()
        {
            // Multiplying the metric by 0.5 halves the 8 spaces to 4, which shows that the decimal
            // literal is parsed.
            WithData(d => d.Replace("\"PARKING.spaces\"", "\"PARKING.spaces * 0.5\""), () =>
            {
                var doc = Host.NewProjectDocument();
                doc.AddArea("Parking", 0, 0, 10, 20);
                Host.Idle();

                Assert.Equal(4, PlugIn.CurrentAnalysisResult.MetricsResults.Single(m => m.Metric.Name == "Parking spaces").TotalResult, 6);
            });
        }

        [Fact]
        public void DownloadingWebAppDataShowsEditsAndKeepsTheListsOnFailure()
        {
            var client = PlugIn.WebAppClient;
            WithData(d => d.Replace("Sample district", "Edited district"), () =>
            {
                Assert.True(client.DataDownloaded);
                Assert.Equal("Edited district", client.Projects.Single().Name);

                // Invalid JSON makes the download fail and set an error, but Projects keeps the
                // last good list.
                File.WriteAllText(Host.DataFile, "{ not json");
                client.DownloadWebAppData();
                Assert.False(client.DataDownloaded);
                Assert.NotNull(client.DataDownloadError);
                Assert.Equal("Edited district", client.Projects.Single().Name);
            });
        }

        // The chosen project is compared with the one the web app serves after a download: a building composition's order
        // counts, and an account missing from the served accounts is compared as none; the served one is then taken.
        [Theory]
        [InlineData("^$", "", "IN_SYNC")]
        [InlineData("\"accountId\": \"demo-account\"", "\"accountId\": \"another-account\"", "OUT_OF_SYNC")]
        [InlineData("(\\{ \"categoryId\": \"c1000000-0000-4000-8000-000000000002\"[^}]*}),(\\s*)(\\{[^}]*})", "$3,$2$1", "OUT_OF_SYNC")]
        public void ADownloadComparesTheChosenProjectWithTheServedOne(string pattern, string replacement, string state)
        {
            var settings = PlugIn.DocumentSettingsHandler;
            Host.NewProjectDocument();
            var chosen = settings.CurrentProject;
            WithData(d => Regex.Replace(d, pattern, replacement), () =>
            {
                // chosen was picked before the edit: ^$ matches nothing in the non-empty file, so
                // it stays in sync, while the account change and the swap of the entry with that
                // categoryId with the entry after it put it out of sync.
                chosen.UpdateProjectState();
                Assert.Equal(state, chosen.ProjectState.ToString());

                // Taking the served project as current gives IN_SYNC in every case, and that
                // project must still serialize to JSON.
                settings.CurrentProject = PlugIn.WebAppClient.Projects.Single();
                settings.CurrentProject.UpdateProjectState();
                Assert.Equal("IN_SYNC", settings.CurrentProject.ProjectState.ToString());
                Assert.NotNull(UI.Serializers.ToJson(settings.CurrentProject));
            });
        }

        [Fact]
        public void WithoutALicenceIdlePublishesNoAnalysis()
        {
            var doc = Host.NewProjectDocument();
            var before = PlugIn.CurrentAnalysisResult;
            // before is read with the licence on; with it off, Idle leaves that very result object
            // and computes nothing for the new box, and the finally turns the licence back on for
            // the later tests.
            Host.License(false);
            try
            {
                var id = doc.AddBox("Housing", 0, 0, 10, 20, 9);
                Host.Idle();
                Assert.Same(before, PlugIn.CurrentAnalysisResult);
                Assert.Null(PlugIn.GetCurrentObjectCalculation(id));
            }
            finally { Host.License(true); }
        }

        /// <summary>
        /// A flat size of 0 gives NaN with a message; a missing one takes the default 75, so 600 /
        /// 75 = 8 with no message.
        /// </summary>
        [Theory]
        [InlineData(0.0, double.NaN, true)]
        [InlineData(null, 600 / 75.0, false)]
        public void AFunctionCalculationTakesTheDefaultForAMissingValueAndGivesNaNWithItsMessageOnError(double? flatSize, double expected, bool error)
        {
            var residential = PlugIn.WebAppClient.ObjectFunctions.Single(f => f.Identifier == "RESIDENTIAL");
            var dwellings = residential.Calculate(new Dictionary<string, double?> { ["flat_size"] = flatSize }, 600)[0];
            Assert.Equal(expected, dwellings.Result, 6);
            Assert.Equal(error, dwellings.ErrorMessage != null);
        }

        // A value without default that an earlier calculation had is not taken again.
        [Fact]
        public void AFunctionCalculationLackingAValueWithoutDefaultGivesNaNAfterOneThatHadIt()
        {
            WithData(d => d.Replace("\"defaultValue\": 75", "\"defaultValue\": null"), () =>
            {
                var residential = PlugIn.WebAppClient.ObjectFunctions.Single(f => f.Identifier == "RESIDENTIAL");
                // With the default removed, 80 gives 600 / 80 = 7.5; the next call lacks flat_size
                // and gets NaN and a message rather than 80.
                Assert.Equal(7.5, residential.Calculate(new Dictionary<string, double?> { ["flat_size"] = 80 }, 600)[0].Result, 6);
                var dwellings = residential.Calculate(new Dictionary<string, double?>(), 600)[0];
                Assert.Equal(double.NaN, dwellings.Result);
                Assert.NotNull(dwellings.ErrorMessage);
            });
        }

        // The Eto palette holds the same opaque neons as the System.Drawing one.
        [Fact]
        public void TheEtoNeonsAreTheCategoryNeons()
        {
            // The type and its static fields are reached by name through reflection; the ARGB
            // values are compared in order, so a different count or order also fails.
            var palettes = typeof(ChameleonPlugIn).Assembly.GetType("Chameleon.DataObjects.ColorPalettes");
            var neons = (List<Eto.Drawing.Color>)palettes.GetField("Neons").GetValue(null);
            var categories = (List<System.Drawing.Color>)palettes.GetField("Categories").GetValue(null);
            Assert.Equal(categories.Select(c => c.ToArgb()), neons.Select(c => c.ToArgb()));
        }

        [Fact]
        public void UncategorizedObjectsAreNotCountedAndInvalidGeometryGivesErrors()
        {
            var doc = Host.NewProjectDocument();
            // The box on Buildings has no category, the area on Housing is not a valid object for
            // that building category, and the box on Sectors is not a planar curve.
            var uncategorized = doc.AddBox("Buildings", 0, 0, 10, 20, 9);
            var flat = doc.AddArea("Housing", 0, 0, 10, 20);
            var sector = doc.AddBox("Sectors", 0, 0, 10, 20, 9);
            Host.Idle();

            Assert.Null(PlugIn.GetCurrentObjectCalculation(uncategorized));
            Assert.StartsWith("Invalid object for building category", PlugIn.GetCurrentObjectCalculation(flat).Error);
            Assert.Equal("Sector must be planar curve", PlugIn.GetCurrentSectorCalculation(sector).Error);
            var total = PlugIn.CurrentAnalysisResult.GetTotalResults();
            // The uncategorized box adds to no count: one object, the invalid area, plus one
            // invalid sector.
            Assert.Equal((1, 1, 1.0), (total.ObjectsCount, total.InvalidObjectsCount, total.InvalidSectorsCount));
        }

        [Fact]
        public void ASectorCurveMovedToACategoryLayerIsCalculatedAsAnObject()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddArea("Sectors", 0, 0, 10, 20);
            Host.Idle();
            // Moving the curve to the Parking layer and running Idle again drops its sector
            // calculation, and it is calculated as a 200 area with 8 spaces.
            doc.Objects.ModifyAttributes(id, new ObjectAttributes { LayerIndex = doc.Layer("Parking").Index }, true);
            Host.Idle();

            Assert.Null(PlugIn.GetCurrentSectorCalculation(id));
            Assert.Equal(8, Calculation(id, "spaces"), 6);
        }

        [Fact]
        public void SectorsOfAClosedDocumentAreNotCarriedIntoTheNext()
        {
            Host.NewProjectDocument().AddArea("Sectors", 0, 0, 100, 100);
            Host.Idle();
            RhinoDoc.ActiveDoc.Close();

            var doc = Host.NewProjectDocument();
            // The box at 10,10 lies inside the 100 by 100 sector of the closed document, so
            // Guid.Empty shows that this sector was dropped on close.
            var id = doc.AddBox("Housing", 10, 10, 10, 20, 9);
            Host.Idle();
            Assert.Equal(Guid.Empty, PlugIn.GetCurrentObjectCalculation(id).SectorId);
        }
    }
}
