/*
 * Tests for the document side of the plug-in: version commands run as scripts, settings kept
 * across save and reopen, the older single-design settings form, undo and redo of version
 * commands, the recalculate and redraw commands, and plug-in settings written to disk. Each test
 * starts from Host.NewProjectDocument, which gives a licensed document with the served project
 * chosen and its layers made. The tests read the settings through Doc after each command instead
 * of holding on to them. Reopen and Describe let one assertion compare the settings before a save
 * with the settings read back from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Xunit;

namespace Chameleon.Tests
{
    public class DocumentTests
    {
        /// <summary>
        /// Expression-bodied, so each access reads the plug-in's handler again and sees whatever
        /// settings it holds after the last command, undo or open.
        /// </summary>
        static Settings.DocumentSettingsHandler Doc => Host.PlugIn.DocumentSettingsHandler;

        /// <summary>
        /// The echo flag is off. The returned bool is what the tests assert on, and it is false
        /// when a command refuses, as when deleting the last version.
        /// </summary>
        static bool Run(string script) => RhinoApp.RunScript(script, false);

        /// <summary>
        /// Each call saves under a new GUID file name in Host.Folder, so several reopens in one run
        /// never overwrite each other. The settings are read after RhinoDoc.Open, so they are the
        /// ones the plug-in loaded from the file, not the ones it held before the save.
        /// </summary>
        static MainCalculator.ProjectSettings Reopen(RhinoDoc doc)
        {
            var path = Path.Combine(Host.Folder, Guid.NewGuid() + ".3dm");
            doc.SaveAs(path);
            RhinoDoc.Open(path);
            return Doc.ProjectSettings;
        }

        /// <summary>
        /// The string holds the current design version id, the selected id, and for each version
        /// its id, name, version and sectors layer ids and category-to-layer pairs. Two equal
        /// strings mean the same versions in the same order with the same layers.
        /// </summary>
        static string Describe(MainCalculator.ProjectSettings s) => s.CurrentDesignVersionId + " " + s.SelectedVersion.Id + ": " +
            string.Join("; ", s.Versions.Select(v => $"{v.Id} {v.Name} {v.VersionLayerId} {v.SectorsLayerId} {string.Join(",", v.CategoryLayerAssignment)}"));

        /// <summary>
        /// Trace: V2 is added and selected, copied as V3, and the copy is renamed "Third". V2 is
        /// then selected and deleted, and Third is selected. That leaves "Default version" and
        /// "Third", with Third current.
        /// </summary>
        [Fact]
        public void VersionsMadeByTheCommandsSurviveSaveAndReopen()
        {
            var doc = Host.NewProjectDocument();
            Assert.True(Run("_AddChameleonVersion yes \"V2\""));
            var v2 = Doc.ProjectSettings.SelectedVersion.Id;
            Assert.True(Run("_CopyChameleonVersion \"V3\""));
            Assert.True(Run("_RenameChameleonVersion \"Third\""));
            var third = Doc.ProjectSettings.SelectedVersion.Id;
            Assert.True(Run("_ChameleonSelectVersion " + v2));
            Assert.True(Run("_DeleteChameleonVersion yes"));
            Assert.True(Run("_ChameleonSelectVersion " + third));
            Assert.Equal(new[] { "Default version", "Third" }, Doc.ProjectSettings.Versions.Select(v => v.Name));
            var before = Describe(Doc.ProjectSettings);

            var reopened = Reopen(doc);

            Assert.Equal("Sample district", Doc.CurrentProject.Name);
            Assert.Equal(before, Describe(reopened));
            Assert.Equal(third, reopened.CurrentDesignVersionId);
            // Each category id in the reopened assignment still points at a layer carrying that
            // category's name, so the stored layer ids resolve in the reopened file.
            Assert.All(reopened.CategoryLayerAssignment, p => Assert.Equal(Doc.CurrentProject.GetCategory(p.Key).Name, RhinoDoc.ActiveDoc.Layers.FindId(p.Value).Name));
        }

        // Type names carried in the stored JSON, e.g. of the class the settings were written from, are not followed.
        [Theory]
        [InlineData("")]
        [InlineData("\"$type\":\"Chameleon.MainCalculator.ProjectSettings, Chameleon\",")]
        public void SettingsOfTheSingleDesignFormAreReadAsOneVersion(string typeName)
        {
            Host.NewProjectDocument();
            // Fresh GUIDs, so any match in the asserts can only come from the JSON below.
            Guid sectors = Guid.NewGuid(), category = Guid.NewGuid(), layer = Guid.NewGuid();
            var dictionary = new ArchivableDictionary(0, "Chameleon");
            // Doubled braces in the interpolated string become literal braces. The JSON has
            // top-level SectorsLayerId and CategoryLayerAssignment and no list of versions, with
            // typeName either empty or a $type entry placed first.
            dictionary.Set("ProjectSettings", $"{{{typeName}\"SectorsLayerId\":\"{sectors}\",\"CategoryLayerAssignment\":{{\"{category}\":\"{layer}\"}},\"MetricsGoalSetting\":{{}},\"MetricsHiddenSetting\":{{}}}}");

            Doc.ReadFromDictionary(dictionary);

            // Assert.Single both requires exactly one version and returns it, so this checks the
            // count and the sectors layer together.
            Assert.Equal(sectors, Assert.Single(Doc.ProjectSettings.Versions).SectorsLayerId);
            Assert.Equal(layer, Doc.ProjectSettings.CategoryLayerAssignment[category]);
            Assert.Equal(Doc.ProjectSettings.SelectedVersion.Id, Doc.ProjectSettings.CurrentDesignVersionId);
        }

        // Undo restores the version list and the selected version; a typed id of no version changes nothing.
        [Fact]
        public void AfterUndoingAVersionCommandTheDocumentReopensOnTheRestoredVersion()
        {
            // Trace: V2 is added and selected, then V3. The undo removes V3 and reselects V2. The
            // select then names a GUID no version has, so V2 stays current in memory and in the
            // reopened file.
            var doc = Host.NewProjectDocument();
            Run("_AddChameleonVersion no \"V2\"");
            var v2 = Doc.ProjectSettings.SelectedVersion.Id;
            Run("_AddChameleonVersion no \"V3\"");
            doc.Undo();
            Run("_ChameleonSelectVersion " + Guid.NewGuid());

            Assert.Equal(v2, Doc.ProjectSettings.CurrentDesignVersionId);
            Assert.Equal(v2, Reopen(doc).SelectedVersion.Id);
        }

        /// <summary>
        /// A suffix of "::" is added to both sides so the version's own top layer matches, and a
        /// sibling such as "Copy AB" does not match "Copy A". Deleted layers are skipped because
        /// they can still be listed.
        /// </summary>
        static void AssertShown(RhinoDoc doc, string version, bool shown) =>
            Assert.All(doc.Layers.Where(l => !l.IsDeleted && (l.FullPath + "::").StartsWith(version + "::")), l => Assert.Equal(shown, l.IsVisible));

        // A version's layers are hidden and shown with their sublayers, whose changes recalculate the selected version.
        [Fact]
        public void SelectingAVersionShowsItsLayersAndFigures()
        {
            // The first box sits on the Default version's Housing layer. After the copy, Host's
            // Layer helper picks the last layer named Housing, and the later asserts treat the
            // second box as the copy's.
            var doc = Host.NewProjectDocument();
            var first = Doc.ProjectSettings.SelectedVersion.Id;
            var box = doc.AddBox("Housing", 0, 0, 10, 20, 9);
            Assert.True(Run("_CopyChameleonVersion \"Copy A\""));
            AssertShown(doc, "Default version", false);
            var copied = doc.AddBox("Housing", 50, 50, 10, 10, 3);
            Host.Idle();
            // While the copy is selected, the first version's box gets no calculation after idle.
            Assert.Null(Host.PlugIn.GetCurrentObjectCalculation(box));

            Assert.True(Run("_ChameleonSelectVersion " + first));
            Host.Idle();
            AssertShown(doc, "Default version", true);
            AssertShown(doc, "Copy A", false);
            Assert.NotNull(Host.PlugIn.GetCurrentObjectCalculation(box));
            Assert.Null(Host.PlugIn.GetCurrentObjectCalculation(copied));
        }

        // Undo reverses what a version command did to the layers and objects together with the plug-in's settings; redo repeats it.
        [Fact]
        public void UndoingVersionCommandsReversesTheirLayersAndObjects()
        {
            // Copying selects "Copy A", and deleting it leaves its layers not shown. Each undo
            // below steps back one command, and redo repeats the copy.
            var doc = Host.NewProjectDocument();
            var box = doc.AddBox("Housing", 0, 0, 10, 20, 9);
            Assert.True(Run("_CopyChameleonVersion \"Copy A\""));
            Assert.True(Run("_DeleteChameleonVersion yes"));
            AssertShown(doc, "Copy A", false);

            Assert.True(doc.Undo());
            Host.Idle();
            Assert.Equal("Copy A", Doc.ProjectSettings.SelectedVersion.Name);
            Assert.Equal("Copy A::Sectors", doc.Layers.FindId(Doc.ProjectSettings.SectorsLayerId.Value).FullPath);
            AssertShown(doc, "Copy A", true);
            AssertShown(doc, "Default version", false);
            // The copy duplicated the one box, so the only other object is the copy's.
            var copied = doc.Objects.Single(o => o.Id != box).Id;
            Assert.NotNull(Host.PlugIn.GetCurrentObjectCalculation(copied));

            Assert.True(doc.Undo());
            Host.Idle();
            Assert.DoesNotContain(doc.Layers, l => !l.IsDeleted && l.FullPath.StartsWith("Copy A"));
            // After the second undo, the copy's object is gone and only the original box remains.
            Assert.Equal(box, doc.Objects.Single().Id);
            AssertShown(doc, "Default version", true);
            Assert.NotNull(Host.PlugIn.GetCurrentObjectCalculation(box));

            Assert.True(doc.Redo());
            Host.Idle();
            Assert.Equal("Copy A::Sectors", doc.Layers.FindId(Doc.ProjectSettings.SectorsLayerId.Value).FullPath);
            // Redo brings the duplicate back under the same id as before the undo.
            Assert.Equal(copied, doc.Objects.Single(o => o.Id != box).Id);
            Assert.NotNull(Host.PlugIn.GetCurrentObjectCalculation(copied));
        }

        [Fact]
        public void TheLastVersionIsNotDeleted()
        {
            Host.NewProjectDocument();
            // With only the default version present, the command returns false and the version
            // list is unchanged.
            Assert.False(Run("_DeleteChameleonVersion yes"));
            Assert.Single(Doc.ProjectSettings.Versions);
        }

        [Fact]
        public void RecalculateAndRedrawCommandsRefreshTheAnalysisAndTheViews()
        {
            var doc = Host.NewProjectDocument();
            var id = doc.AddBox("Housing", 0, 0, 10, 20, 9);
            Host.Idle();
            var shops = Doc.CurrentProject.SimpleCategories.First(c => c.Name == "Shops and offices").Id;
            // A change no document event reports: the Housing layer now holds the shops category.
            Doc.ProjectSettings.CategoryLayerAssignment = new Dictionary<Guid, Guid> { [shops] = doc.Layer("Housing").Id };

            // Only this command picks up the direct assignment above. After idle, the box on the
            // Housing layer is calculated as shops.
            Assert.True(Run("_chameleonrecalculate"));
            Host.Idle();
            Assert.Equal(shops, Host.PlugIn.GetCurrentObjectCalculation(id).ObjectCategoryId);

            // The redraw is checked by replacing the pipeline: it must be a new object that
            // recorded shaded brep and 3D text drawing calls.
            var shown = doc.Views.Pipeline;
            Assert.True(Run("_chameleonredraw"));
            Assert.NotSame(shown, doc.Views.Pipeline);
            Assert.Contains(doc.Views.Pipeline.Calls, c => c.Name == "DrawBrepShaded");
            Assert.Contains(doc.Views.Pipeline.Calls, c => c.Name == "Draw3dText");
        }

        [Fact]
        public void PlugInSettingsAreWrittenForTheNextRun()
        {
            var settings = Host.PlugIn.PlugInSettingsHandler;
            settings.FloorOpacity = 55;
            settings.UpdateCollapsedSections("metrics", true);

            // The file is read straight after the first two changes, so it shows they are written
            // at once. Values in it are URL-escaped and are unescaped before matching.
            var file = Uri.UnescapeDataString(File.ReadAllText(Path.Combine(Host.Folder, "RhinoCommonStandIn", "Chameleon.settings")));
            // These later changes come after the read, so the asserts still check the text written
            // for 55 and the collapsed "metrics" section.
            settings.FloorOpacity = 81;
            settings.UpdateCollapsedSections("metrics", false);
            Assert.Contains("FloorOpacity=55", file);
            Assert.Contains("CollapsedSections={\"metrics\":true}", file);
        }
    }
}
