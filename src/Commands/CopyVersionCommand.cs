/*
 * Rhino command that prompts for a name, adds a new version to the project settings, selects it
 * and copies the layers of the previously selected version into the document. Before anything
 * changes it snapshots the versions, and registers that snapshot with a custom undo event. Each
 * undo or redo swaps the current versions with the stored snapshot and registers a new event
 * holding the state it replaced. After both the command and an undo, the settings panels are
 * refreshed and the document is recalculated.
 */
using System;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.Settings;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Chameleon.DataObjects;
using Chameleon.UI.Panels;
using Chameleon.UI.Panels.Abstraction;

namespace Chameleon.Commands;

public class CopyVersionCommand : Command
{
    public CopyVersionCommand()
    {
        Instance = this;
    }
    
    public static CopyVersionCommand Instance { get; private set; }

    public override string EnglishName => "CopyChameleonVersion";

    private static void OnUndo(object sender, CustomUndoEventArgs args)
    {
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;

        // The state being replaced is captured before restoring, so the re-registered event can
        // swap it back; undo and redo thus toggle between two snapshots.
        ProjectSettings backup = settings.DeepCopyVersions();
        ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.RestoreVersions((ProjectSettings)args.Tag);
            
        args.Document.AddCustomUndoEvent("Undo version changes", OnUndo, backup);
            
        // Only update layers when not redoing
        if (!args.CreatedByRedo) settings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, args.Document, args.Document.Layers.CurrentLayer.Id, false);

        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(args.Document);
        DocumentHandler.Instance.RecalculateAll(args.Document);
    }
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        string name = "";
        Result result = RhinoGet.GetString("Enter version name", false, ref name);

        if (result != Result.Success || string.IsNullOrEmpty(name)) return Result.Nothing;
        
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
        ProjectSettings backup = settings.DeepCopyVersions();
        
        // INITIALIZE VERSION OBJECTS & LAYER    
        DesignVersion version = new() { Id = Guid.NewGuid(), Name = name };
        Guid copyId = settings.AddVersion(version);
        settings.SetVersion(copyId);
            
        // The backup was taken before SetVersion, so its selected version is the one being copied,
        // not the new empty one.
        doc.CopyVersionLayers(backup.SelectedVersion);
            
        doc.AddCustomUndoEvent("Undo copy version", OnUndo, backup);
            
        // update version layers (by hiding and showing)
        settings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, doc, doc.Layers.CurrentLayer.Id, true);

        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);
        DocumentHandler.Instance.RecalculateAll(doc);

        return Result.Success;
    }
}
