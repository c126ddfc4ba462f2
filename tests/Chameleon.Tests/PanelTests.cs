/*
 * Tests of the panels and dialogs run on the headless Eto platform. A panel is opened through
 * Panels and its WebView is found. A click in the page is simulated by navigating to an "action:"
 * URI, and the state the C# side sends back is read from the last update script it ran. Each modal
 * dialog the code opens takes the next queued answer, and its HTML is recorded for later checks.
 * Other tests check statically that each named HTML view exists and handles the actions the C#
 * sources compare against, and one writes a small shapefile to test GIS import.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using Chameleon.Extensions;
using Chameleon.UI.Panels;
using Eto.Forms;
using Eto.Headless;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;
using Xunit;

namespace Chameleon.Tests
{
    // The panels and dialogs as the plug-in opens them; a dialog is answered by navigating its WebView to its save URI.
    public class PanelTests : IDisposable
    {
        /// <summary>
        /// Metric ids as the served data and the panel states name them. They are used as keys in
        /// goal and hidden settings and matched against result entries.
        /// </summary>
        const string Fsi = "d1000000-0000-4000-8000-000000000001", Residents = "d1000000-0000-4000-8000-000000000002";
        /// <summary>
        /// One queued navigation per dialog the test expects, used in order.
        /// </summary>
        readonly Queue<string> _answers = new Queue<string>();
        /// <summary>
        /// The HTML of each answered dialog, in the order the dialogs were shown.
        /// </summary>
        readonly List<string> _shown = new List<string>();

        /// <summary>
        /// xUnit makes a new instance for each test, so each test installs its own hook. A dialog
        /// without WebView content, or one opened with no answer queued, is left without
        /// navigation. The HTML is recorded before navigating so it shows the dialog as opened.
        /// </summary>
        public PanelTests() => HeadlessPlatform.OnShowModal = d =>
        {
            var v = d.Content as WebView;
            if (v == null || _answers.Count == 0) return;
            _shown.Add(HeadlessPlatform.Html(v));
            HeadlessPlatform.Navigate(v, _answers.Dequeue());
        };

        /// <summary>
        /// The hooks are static on HeadlessPlatform, so clearing them keeps one test's answers and
        /// handlers out of the next.
        /// </summary>
        public void Dispose() { HeadlessPlatform.OnShowModal = null; HeadlessPlatform.OnMessageBox = null; }

        /// <summary>
        /// Opens the panel by its type's GUID. Single then requires exactly one instance of that
        /// panel for the document.
        /// </summary>
        static T Open<T>(RhinoDoc doc) where T : Control
        {
            Panels.OpenPanel(typeof(T).GUID);
            return Panels.GetPanels<T>(doc).Single();
        }

        /// <summary>
        /// Only direct children are searched, and each panel is expected to hold exactly one
        /// WebView.
        /// </summary>
        static WebView View(Control panel) => ((Panel)panel).Children.OfType<WebView>().Single();

        // A click in the page.
        static void Act(WebView v, string action) => HeadlessPlatform.Navigate(v, "action:" + action);

        // The state the page was loaded with.
        static JObject Loaded(string html) =>
            (JObject)JToken.ReadFrom(new JsonTextReader(new StringReader(html.Substring(html.IndexOf("var state = ") + 12))) { SupportMultipleContent = true });

        // The state of the last update script, its literal decoded as the page's script would.
        static JObject State(WebView v)
        {
            // The script has the form return document.updateContent("…"); with a JSON string
            // literal inside. It is decoded twice: first as a string literal, then as an object.
            // For example, return document.updateContent("{\"a\":1}"); gives {"a":1}.
            var s = HeadlessPlatform.Scripts(v).Last();
            const string head = "return document.updateContent(";
            Assert.StartsWith(head, s);
            Assert.EndsWith(");", s);
            // The substring starts after the head and drops it together with the two characters of
            // the trailing ");".
            return JObject.Parse(JsonConvert.DeserializeObject<string>(s.Substring(head.Length, s.Length - head.Length - 2)));
        }

        /// <summary>
        /// With input, the object is serialized to JSON and URL-escaped. For example,
        /// Answer("save", new { x = 1 }) queues action:save?input=%7B%22x%22%3A1%7D, and without
        /// input only action:save is queued.
        /// </summary>
        void Answer(string action, object input = null) =>
            _answers.Enqueue("action:" + action + (input == null ? "" : "?input=" + Uri.EscapeDataString(JsonConvert.SerializeObject(input))));

        static void Select(RhinoDoc doc, params Guid[] ids)
        {
            doc.Objects.Select(ids);
            // The sleep gives the panels time to follow the selection before their state is read.
            Thread.Sleep(300);
        }

        [Fact]
        public void SettingsPanelImportsTheChosenProjectAndCreatesItsLayers()
        {
            // The new document has no project yet, so the page first loads with a null
            // selectedProject.
            Host.License(true);
            var doc = RhinoDoc.Create();
            var v = View(Open<ChameleonSettingsPanel>(doc));
            var loaded = Loaded(HeadlessPlatform.Html(v));
            Assert.Equal(JTokenType.Null, loaded["selectedProject"].Type);
            Assert.True((bool)loaded["isLicensed"]);
            // A sync with no project chosen yet is done with, so the next action runs.
            var mine = doc.Layers[doc.Layers.Add(new Layer { Name = "Mine" })];
            Act(v, "syncWebAppData/true");
            Act(v, "selectLayer/" + mine.Id);
            Assert.Equal(mine.Id, doc.Layers.CurrentLayer.Id);

            var project = Host.PlugIn.WebAppClient.Projects[0];
            // The dialog's answer picks the first served project and asks for its layers. The
            // dialog's own HTML is then checked for the project list it offered.
            Answer("save", new { selectedProjectId = project.Id, createLayers = true, doNotShowAgain = false });
            Act(v, "selectProject");

            Assert.Equal("Sample district", (string)Loaded(_shown.Single())["projects"][0]["Name"]);
            Assert.Same(project, Host.PlugIn.DocumentSettingsHandler.CurrentProject);
            var state = State(v);
            Assert.Equal("Sample district", (string)state["selectedProject"]["Name"]);
            Assert.Equal(doc.Layer("Sectors").Id, (Guid)state["sectorsLayerId"]);
            // After layers are created, each category's SelectedLayerId names a layer carrying the
            // category's name.
            foreach (var c in state["selectedProject"]["SimpleCategories"])
                Assert.Equal((string)c["Name"], doc.Layers.FindId((Guid)c["SelectedLayerId"]).Name);
        }

        [Fact]
        public void SettingsPanelAssignsLayersUndoably()
        {
            var doc = Host.NewProjectDocument();
            var v = View(Open<ChameleonSettingsPanel>(doc));
            doc.Layers.Add(new Layer { Name = "Mine" });
            var mine = doc.Layer("Mine");
            var settings = Host.PlugIn.DocumentSettingsHandler.ProjectSettings;
            var housing = Host.PlugIn.DocumentSettingsHandler.CurrentProject.SimpleCategories.Single(c => c.Name == "Housing").Id;
            var before = settings.CategoryLayerAssignment[housing];
            // Assigns the new "Mine" layer as the sectors layer and as Housing's layer. The dialog
            // must have listed "Mine" among its layers.
            Answer("save", new { SectorsLayerId = mine.Id, CategoryLayerAssignment = new Dictionary<Guid, Guid> { [housing] = mine.Id } });
            Act(v, "assignLayers");

            Assert.Contains("\"Mine\"", _shown.Single());
            Assert.Equal(mine.Id, settings.SectorsLayerId);
            Assert.Equal(mine.Id, settings.CategoryLayerAssignment[housing]);
            Assert.Equal(mine.Id, (Guid)State(v)["sectorsLayerId"]);
            doc.Undo();
            // Read again from the handler after the undo, and Housing's layer must be back to the
            // one it had before.
            Assert.Equal(before, Host.PlugIn.DocumentSettingsHandler.ProjectSettings.CategoryLayerAssignment[housing]);
        }

        [Fact]
        public void SettingsPanelVersionActionsRunTheirCommands()
        {
            var doc = Host.NewProjectDocument();
            var v = View(Open<ChameleonSettingsPanel>(doc));
            var settings = Host.PlugIn.DocumentSettingsHandler.ProjectSettings;
            var first = settings.SelectedVersion;
            // Names come from the panel state rather than from the settings, so each check also
            // checks what the page was sent.
            string Names() => string.Join(",", ((JArray)State(v)["versions"]).Select(x => (string)x["Name"]));

            // Trace: "Second" is created with layers and selected. Undo leaves only the first
            // version and no live "Second" layer, and redo brings back both.
            Answer("save", new { versionName = "Second", initializeLayers = true });
            Act(v, "createVersion");
            Assert.Equal("Second", settings.SelectedVersion.Name);
            Assert.Contains(doc.Layers, l => l.Name == "Second");
            doc.Undo();
            Assert.Equal(first.Name, Names());
            Assert.DoesNotContain(doc.Layers, l => !l.IsDeleted && l.Name == "Second");
            doc.Redo();
            Assert.Equal($"{first.Name},Second", Names());
            Answer("save", new { versionName = "Third", initializeLayers = false });
            Act(v, "copyVersion");
            // The rename answer carries its name as a URL-escaped path segment rather than as
            // ?input= JSON. The rename dialog must have shown the old name.
            Answer("save/Third%20renamed");
            Act(v, "renameVersion");
            Assert.Contains("\"Third\"", _shown.Last());
            Assert.Equal($"{first.Name},Second,Third renamed", Names());
            Assert.Equal("Third renamed", (string)State(v)["versions"].Single(x => (Guid)x["Id"] == (Guid)State(v)["selectedVersionId"])["Name"]);

            Act(v, "selectVersion/" + first.Id);
            Assert.Equal(first.Id, settings.SelectedVersion.Id);
            // The confirmation names the first version. Deleting it leaves "Second,Third renamed".
            Answer("confirmed/true");
            Act(v, "deleteVersion");
            Assert.Contains(first.Name, _shown.Last());
            Assert.Equal("Second,Third renamed", Names());
        }

        /// <summary>
        /// Each row gives the page action, the key in the page state and the settings property. The
        /// names differ in places, such as openDesignSetupModal and OpenDesignInitModal.
        /// </summary>
        [Theory]
        [InlineData("setDisplayFloors", "displayFloors", "DisplayFloors")]
        [InlineData("setDisplayObjectInfo", "displayObjectInfo", "DisplayObjectInfo")]
        [InlineData("setDisplayErrors", "displayErrors", "DisplayErrors")]
        [InlineData("setExcelExportEnabled", "excelExportEnabled", "ExcelExportEnabled")]
        [InlineData("setOpenExcelOnLoad", "openExcelOnLoad", "OpenExcelOnLoad")]
        [InlineData("setOpenDesignSetupModal", "openDesignSetupModal", "OpenDesignInitModal")]
        [InlineData("setVisualizationOpacity", "floorOpacity", "FloorOpacity")]
        [InlineData("setGroupByFunction", "groupByFunction", "GroupResultsByFunction")]
        public void SettingsPanelSetActionsChangeTheSettingAndShowIt(string action, string key, string property)
        {
            var v = View(Open<ChameleonSettingsPanel>(Host.NewProjectDocument()));
            var settings = Host.PlugIn.PlugInSettingsHandler;
            var p = settings.GetType().GetProperty(property);
            var old = p.GetValue(settings);
            Assert.Equal(old, Loaded(HeadlessPlatform.Html(v))[key].ToObject(old.GetType()));
            // Sends a changed value and then the old one, so the shared settings end as they
            // started. A bool is negated and a number has 1 added, for example 81 goes to 82 and
            // back to 81. The cast needs numeric settings to be doubles, and ToString().ToLower()
            // sends "true" or "false" for bools.
            foreach (var value in new[] { old is bool b ? !b : (object)((double)old + 1), old })
            {
                Act(v, action + "/" + value.ToString().ToLower());
                Assert.Equal(value, p.GetValue(settings));
                Assert.Equal(value, State(v)[key].ToObject(value.GetType()));
            }
        }

        [Fact]
        public void SettingsPanelSyncsSelectsALayerDismissesTheUpdateAndKeepsCollapsedSections()
        {
            var doc = Host.NewProjectDocument();
            var v = View(Open<ChameleonSettingsPanel>(doc));
            var project = Host.PlugIn.DocumentSettingsHandler.CurrentProject;
            // A sync replaces the project object with a fresh one whose state is "IN_SYNC".
            Act(v, "syncWebAppData/true");
            Assert.NotSame(project, Host.PlugIn.DocumentSettingsHandler.CurrentProject);
            Assert.Equal("IN_SYNC", (string)State(v)["selectedProject"]["ProjectState"]);

            var housing = doc.Layer("Housing");
            Act(v, "selectLayer/" + housing.Id);
            Assert.Equal(housing.Id, doc.Layers.CurrentLayer.Id);
            Assert.Equal(housing.Id, (Guid)State(v)["selectedLayerId"]);

            // With the assignment emptied and the Parking layer deleted, initializeLayers must
            // create Parking again and assign it.
            Host.PlugIn.DocumentSettingsHandler.ProjectSettings.CategoryLayerAssignment = new Dictionary<Guid, Guid>();
            Assert.True(doc.Layers.Delete(doc.Layer("Parking"), true));
            Act(v, "initializeLayers");
            var parking = State(v)["selectedProject"]["SimpleCategories"].Single(c => (string)c["Name"] == "Parking");
            Assert.Equal("Parking", doc.Layers.FindId((Guid)parking["SelectedLayerId"]).Name);

            Act(v, "dismissCurrentVersion");
            Assert.Equal("1.0.0.0", (string)State(v)["lastDismissedVersion"]);

            // The collapsed flag is shared through the plug-in settings, so another panel's page
            // is loaded with it. Setting it false removes the entry and leaves the map empty.
            Act(v, "persistCollapsed/layers/true");
            Assert.Contains("col = {\"layers\":true}", HeadlessPlatform.Html(View(Open<MetricsPanel>(doc))));
            Act(v, "persistCollapsed/layers/false");
            Assert.Empty(Host.PlugIn.PlugInSettingsHandler.CollapsedSections);
        }

        // A category whose function is not set yet is still sent to the view.
        [Fact]
        public void AnIncompleteCategoryIsSerializedForTheView()
        {
            Host.NewProjectDocument();
            // A category with only a name is deserialized. The serializer must still produce JSON
            // for it, with ObjectFunctionName null.
            var draft = JsonConvert.DeserializeObject<MainCalculator.ObjectCategories.SimpleCategory>("{\"Name\":\"Draft\"}");
            var json = JObject.FromObject(UI.Serializers.ToJson(draft));
            Assert.Equal("Draft", (string)json["Name"]);
            Assert.Equal(JTokenType.Null, json["ObjectFunctionName"].Type);
        }

        [Fact]
        public void MetricsPanelChoosesEnabledMetricsAndEditsGoals()
        {
            var doc = Host.NewProjectDocument();
            var sector = doc.AddArea("Sectors", 0, 0, 100, 100);
            doc.AddBox("Housing", 10, 10, 10, 20, 9);
            Host.Idle();
            var v = View(Open<MetricsPanel>(doc));
            Assert.Contains(Loaded(HeadlessPlatform.Html(v))["MetricsResults"], r => (string)r["Metric"]["Id"] == Residents);

            // The enabled-metrics dialog answers with Residents hidden. Afterwards the state marks
            // it hidden and its entry is gone from the results.
            Answer("save", new { DialogResult = "Ok", HidenMetricsSetting = new Dictionary<string, bool> { [Residents] = true } });
            Act(v, "editEnabledMetrics");
            Host.Idle();
            Assert.Contains("Green area per resident", _shown.Last());
            Assert.True((bool)State(v)["MetricsHiddenSetting"][Residents]);
            Assert.DoesNotContain(State(v)["MetricsResults"], r => (string)r["Metric"]["Id"] == Residents);

            // The goal dialog sets a global goal of 3.5 and a goal of 1.5 for the sector. The
            // global goal goes to the settings, and the sector goal is stored as an override on
            // the sector object.
            Answer("save", new { MetricGlobalGoal = 3.5, SectorSpecificGoals = new Dictionary<Guid, double?> { [sector] = 1.5 } });
            Act(v, "editMetricGoals/" + Fsi);
            Assert.Contains("Floor space index", _shown.Last());
            Assert.Equal(3.5, (double)State(v)["MetricsGoalSetting"][Fsi]);
            Assert.Equal(1.5, doc.Objects.FindId(sector).GetMetricsOverrides()[Guid.Parse(Fsi)]);
            var fsi = State(v)["MetricsResults"].Single(r => (string)r["Metric"]["Id"] == Fsi);
            Assert.Equal(3.5, (double)fsi["TotalGoal"]);
            Assert.Equal(1.5, (double)fsi["Results"].Single(r => (Guid)r["Id"] == sector)["Goal"]);
        }

        [Fact]
        public void SelectionPanelsFollowTheSelectionUnlessLocked()
        {
            var doc = Host.NewProjectDocument();
            var sector = doc.AddArea("Sectors", 0, 0, 100, 100);
            var box = doc.AddBox("Housing", 10, 10, 10, 20, 9);
            Host.Idle();
            var area = View(Open<AreaDistributionPanel>(doc));
            var calc = View(Open<ObjectCalculationsPanel>(doc));
            Assert.Equal("TOTAL", (string)Loaded(HeadlessPlatform.Html(area))["ResultType"]);
            Assert.Equal("TOTAL", (string)Loaded(HeadlessPlatform.Html(calc))["objectType"]);

            // With the box selected, the area panel shows OBJECTS, and 600 is the 10 × 20
            // footprint three times over.
            Select(doc, box);
            Assert.Equal("OBJECTS", (string)State(area)["ResultType"]);
            Assert.Equal(600, (double)State(area)["FloorDistributionsItemsFromCategoryResults"].Single()["TotalArea"], 6);
            Assert.Equal("Housing", (string)State(calc)["category"]);

            // A lock set in one panel shows in the other, so the lock is shared. While locked,
            // selecting the sector leaves the area panel on OBJECTS. Unlocking from the other
            // panel makes both take the current selection, SECTORS.
            Act(area, "lockView/true");
            Assert.True((bool)State(calc)["isLocked"]);
            Select(doc, sector);
            Assert.Equal("OBJECTS", (string)State(area)["ResultType"]);
            Act(calc, "lockView/false");
            Assert.False((bool)State(area)["IsViewLocked"]);
            Assert.Equal("SECTORS", (string)State(area)["ResultType"]);
            Assert.Equal("SECTORS", (string)State(calc)["objectType"]);
        }

        [Fact]
        public void ObjectCalculationsPanelRenamesASectorAndShowsANameWithQuotes()
        {
            var doc = Host.NewProjectDocument();
            var sector = doc.AddArea("Sectors", 0, 0, 100, 100);
            Host.Idle();
            var v = View(Open<ObjectCalculationsPanel>(doc));
            Select(doc, sector);
            // The name holds single and double quotes and a backslash. It has to survive URL
            // escaping in the answer and the string literal in the update script.
            var name = "North 'A' \"old\" \\ town";
            Answer("save/" + Uri.EscapeDataString(name));
            Act(v, "renameSector/" + sector);

            Assert.Equal(sector, (Guid)Loaded(_shown.Single())["sectorId"]);
            Assert.Equal(name, Host.PlugIn.GetCurrentSectorCalculation(sector).Name);
            Assert.Equal(name, (string)State(v)["sectors"].Single()["name"]);
        }

        [Fact]
        public void OpeningADocumentWhileLockedUnlocksAndFollowsTheSelectionOnce()
        {
            var doc = Host.NewProjectDocument();
            var file = Path.Combine(Host.Folder, "locked.3dm");
            doc.SaveAs(file);
            // The view is locked before the saved file is opened. The panel for the opened
            // document must start unlocked and follow the selection.
            Act(View(Open<AreaDistributionPanel>(doc)), "lockView/true");
            doc = RhinoDoc.Open(file);
            var v = View(Open<AreaDistributionPanel>(doc));
            Assert.False((bool)Loaded(HeadlessPlatform.Html(v))["IsViewLocked"]);
            var boxes = new[] { doc.AddBox("Housing", 0, 0, 10, 10, 3), doc.AddBox("Housing", 20, 0, 10, 10, 3) };
            Host.Idle();
            Select(doc, boxes[0]);
            Assert.Equal("OBJECTS", (string)State(v)["ResultType"]);

            Act(v, "lockView/false");
            // After unlocking, adding the second box to the selection must cause exactly one
            // update, reporting two selected objects.
            var updates = HeadlessPlatform.Scripts(v).Count();
            Select(doc, boxes[1]);
            Assert.Equal(2, (int)State(v)["NumberOfSelectedObjects"]);
            Assert.Equal(updates + 1, HeadlessPlatform.Scripts(v).Count());
        }

        [Theory]
        [InlineData(1)]
        [InlineData(5)]
        [InlineData(31)]
        public void ChameleonPanelImportsAShapefileIntoALayer(int shapeType)
        {
            var doc = Host.NewProjectDocument();
            var layer = doc.Layer("Parking");
            var shp = Shapefile(shapeType);
            var panel = Open<ChameleonPanel>(doc);
            Assert.False(panel.Children.OfType<Label>().Single(l => l.Text.StartsWith("No valid licence")).Parent.Visible);
            var done = new ManualResetEventSlim();
            string message = null;
            // The import reports its end in a message box, which this hook records and signals.
            HeadlessPlatform.OnMessageBox = (text, caption, buttons, type) => { message = text; done.Set(); return DialogResult.Ok; };
            // The dialog is filled in and its import button clicked while it is shown. The wait,
            // up to 10 seconds, keeps the modal open until the message box arrives.
            HeadlessPlatform.OnShowModal = d =>
            {
                d.Children.OfType<DropDown>().Single().SelectedValue = layer;
                d.Children.OfType<FilePicker>().Single().FilePath = shp;
                d.Children.OfType<Button>().Single(b => b.Text == "Import GIS").PerformClick();
                Assert.True(done.Wait(10000));
            };
            panel.Children.OfType<Button>().Single(b => b.Text == "Import GIS").PerformClick();

            Assert.Equal("GIS import successfully finished", message);
            var imported = doc.Objects.FindByLayer(layer).Single();
            // The feature's "name" attribute is read from the object's private user-string
            // dictionary.
            Assert.Equal("f1", ((Dictionary<string, string>)typeof(ObjectAttributes).GetField("_userStrings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(imported.Attributes))["name"]);
            var box = imported.Geometry.GetBoundingBox(true);
            // For the non-point shapes, a square of 0.001 degrees at 52.5 N comes out about 67.77
            // by 111.32 in metres, checked to one decimal place. A point has no extent. The X
            // centre must sit at 0.
            Assert.Equal(shapeType == 1 ? 0 : 67.77, box.Max.X - box.Min.X, 1);
            Assert.Equal(shapeType == 1 ? 0 : 111.32, box.Max.Y - box.Min.Y, 1);
            Assert.Equal(0, box.Center.X, 6);
        }

        [Fact]
        public void ChameleonPanelOpensTheAnalysisAndCalculationPanels()
        {
            var doc = Host.NewProjectDocument();
            var panel = Open<ChameleonPanel>(doc);
            foreach (var text in new[] { "Open Project Analysis", "Open Object Calculations" })
                panel.Children.OfType<Button>().Single(b => b.Text == text).PerformClick();

            Assert.Single(Panels.GetPanels<MetricsPanel>(doc));
            Assert.Single(Panels.GetPanels<AreaDistributionPanel>(doc));
            Assert.Single(Panels.GetPanels<ObjectCalculationsPanel>(doc));
        }

        // A one-feature shapefile in WGS 84 near 13.4 E 52.5 N: a point, or a polygon 0.001 degrees square, or a multipatch of that
        // square as a triangle strip beside an outer ring with one corner 5 up (not planar, so only the strip is meshed); field name = "f1".
        static string Shapefile(int type)
        {
            var path = Path.Combine(Host.Folder, "gis" + type);
            // The ring is closed: its last point repeats its first.
            var square = new[] { 13.4, 52.5, 13.4, 52.501, 13.401, 52.501, 13.401, 52.5, 13.4, 52.5 };
            var pts = type == 1 ? new[] { 13.4, 52.5 } : type == 5 ? square : new[] { 13.4, 52.5, 13.401, 52.5, 13.4, 52.501, 13.401, 52.501 }.Concat(square).ToArray();
            // The minimum corner is fixed at the first point. The maximum X is the largest value
            // under 50, since only longitudes are below 50 here, and the maximum Y is the largest
            // value. For the point type both corners come out as 13.4, 52.5.
            var box = new[] { 13.4, 52.5, pts.Max(x => x < 50 ? x : 0), pts.Max() };
            var content = new MemoryStream();
            var w = new BinaryWriter(content);
            // The record content is written little-endian: the shape type, then for polygon and
            // multipatch the box and the part and point fields the shapefile layout puts before
            // the X/Y pairs.
            w.Write(type);
            if (type == 5) { foreach (var d in box) w.Write(d); w.Write(1); w.Write(5); w.Write(0); }
            if (type == 31) { foreach (var d in box) w.Write(d); foreach (var i in new[] { 2, 9, 0, 4, 0, 2 }) w.Write(i); }
            foreach (var d in pts) w.Write(d);
            // For the multipatch, the first two values are the z range and the rest give one z per
            // point, in the order the points were written.
            if (type == 31) foreach (var z in new[] { 0, 5, 0, 0, 0, 0, 0, 0, 5, 0, 0 }) w.Write((double)z);
            // BinaryWriter writes little-endian, but the shapefile header's first fields and the
            // record headers are big-endian, so those ints are byte-reversed.
            byte[] Be(int i) => Enumerable.Reverse(BitConverter.GetBytes(i)).ToArray();
            void Write(string ext, int words, byte[] body)
            {
                var s = new MemoryStream();
                var h = new BinaryWriter(s);
                // The header is 100 bytes: 4 + 20 + 4 + 4 + 4, then 32 for the X/Y box and 32 zero
                // bytes for the z and m ranges. That is why the file length in 16-bit words is 50
                // plus the rest.
                h.Write(Be(9994)); h.Write(new byte[20]); h.Write(Be(50 + words)); h.Write(1000); h.Write(type);
                foreach (var d in box) h.Write(d);
                h.Write(new byte[32]);
                h.Write(body);
                File.WriteAllBytes(path + ext, s.ToArray());
            }
            // The content length counted in 16-bit words. A point is 4 + 16 = 20 bytes, so 10
            // words.
            var len = (int)content.Length / 2;
            // The single record starts with its number 1 and its content length, 4 words together,
            // followed by the content.
            Write(".shp", 4 + len, Be(1).Concat(Be(len)).Concat(content.ToArray()).ToArray());
            // The index holds one entry: the record's offset of 50 words, just after the header,
            // and its content length.
            Write(".shx", 4, Be(50).Concat(Be(len)).ToArray());
            // The attribute table gives the one feature its "name" value, which the import test
            // reads back from the object's user strings.
            var dbf = new byte[] { 3, 124, 1, 1, 1, 0, 0, 0, 65, 0, 6, 0 }.Concat(new byte[20])
                .Concat(new byte[] { (byte)'n', (byte)'a', (byte)'m', (byte)'e' }).Concat(new byte[7]).Concat(new byte[] { (byte)'C', 0, 0, 0, 0, 5 }).Concat(new byte[15])
                .Concat(new byte[] { 13, 32, (byte)'f', (byte)'1', 32, 32, 32, 26 });
            File.WriteAllBytes(path + ".dbf", dbf.ToArray());
            // The projection file declares geographic WGS 84, so the coordinates are taken as
            // degrees.
            File.WriteAllText(path + ".prj", "GEOGCS[\"GCS_WGS_1984\",DATUM[\"D_WGS_1984\",SPHEROID[\"WGS_1984\",6378137.0,298.257223563]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]]");
            return path + ".shp";
        }

        // Every view the panels and dialogs name is beside the plug-in and offers each action its C# side handles; the two dialogs
        // that nothing in the build opens have no view.
        [Fact]
        public void EveryNamedViewExistsAndOffersItsActions()
        {
            // UI sources are found through Src and views beside the built plug-in. The two modals
            // that nothing opens are left out of the scan.
            var ui = Path.Combine(Src(), "UI");
            var views = Path.Combine(Path.GetDirectoryName(typeof(ChameleonPlugIn).Assembly.Location), "htmlViews");
            var named = 0;
            foreach (var cs in Directory.GetFiles(Path.Combine(ui, "Panels"), "*.cs").Concat(Directory.GetFiles(Path.Combine(ui, "Modals"), "*.cs"))
                         .Where(f => !f.EndsWith("SelectProjectModal.cs") && !f.EndsWith("InitialDesignSetupModal.cs")))
                foreach (Match m in Regex.Matches(File.ReadAllText(cs), "(?<!== )\"([a-z]\\w+(?:Modal|Panel))\""))
                {
                    named++;
                    var html = File.ReadAllText(Path.Combine(views, m.Groups[1].Value + ".html"));
                    // Each view must have the placeholder the state is put into and must mention
                    // every action, either after "action:" or after a quote, as a whole word.
                    Assert.Contains("RHINO_STATE_PLACEHOLDER", html);
                    foreach (var action in Actions(cs))
                        Assert.True(Regex.IsMatch(html, "(action:|')" + action + "\\b"), $"{m.Groups[1].Value} lacks {action}");
                }
            // The count guards the scan itself: if the regex stopped finding names, the loop would
            // pass with nothing checked.
            Assert.Equal(13, named);
        }

        static IEnumerable<string> Actions(string cs)
        {
            var text = File.ReadAllText(cs);
            // The base class named in the class declaration is looked for in
            // UI/Panels/Abstraction, so actions handled by a shared base count for each panel
            // built on it.
            var baseFile = Path.Combine(Src(), "UI", "Panels", "Abstraction", Regex.Match(text, @"class \w+\s*:\s*(\w+)").Groups[1].Value + ".cs");
            // Actions are the literals compared with actionType, command or resultAction.
            // Recursion stops at a base class with no file in that folder.
            return Regex.Matches(text, "(?:actionType|command|resultAction) == \"(\\w+)\"").Cast<Match>().Select(m => m.Groups[1].Value)
                .Concat(File.Exists(baseFile) ? Actions(baseFile) : new string[0]);
        }

        /// <summary>
        /// CallerFilePath gives this source file's path at build time, so src is found from the
        /// test's source folder, two levels up, and not from the output folder.
        /// </summary>
        static string Src([CallerFilePath] string file = "") => Path.Combine(Path.GetDirectoryName(file), "..", "..", "src");
    }
}
