/*
 * Rhino command that asks whether to initialize layers and for a name, then adds a new version to
 * the project settings and selects it. With initialization it builds the current project's layers
 * and updates layer visibility for the switch away from the previously selected version; without
 * it only the version entry is added. Either way, a snapshot taken before any change is registered
 * as a custom undo event. Its handler swaps the current versions with the stored ones and
 * re-registers itself with what it replaced. Panels are then refreshed and the document
 * recalculated.
 */
using System;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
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

public class CreateVersionCommand : Command
{
    public CreateVersionCommand()
    {
        Instance = this;
    }
    
    public static CreateVersionCommand Instance { get; private set; }

    public override string EnglishName => "AddChameleonVersion";

    private static void OnUndo(object sender, CustomUndoEventArgs args)
    {
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;

        ProjectSettings backup = settings.DeepCopyVersions();
        // This restores into the same settings object read above, so backup holds the state just
        // replaced for the next undo or redo.
        ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.RestoreVersions((ProjectSettings)args.Tag);
            
        args.Document.AddCustomUndoEvent("Undo version changes", OnUndo, backup);
            
        // Only update layers when not redoing
        if (!args.CreatedByRedo) settings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, args.Document, args.Document.Layers.CurrentLayer.Id, false);

        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(args.Document);
        DocumentHandler.Instance.RecalculateAll(args.Document);
    }
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        // ask if include initial layers
        bool initializeLayers = true;
        // Default is Yes. Any non-success result ends the command before anything is changed.
        Result result = RhinoGet.GetBool("Initialize layers", false, "No", "Yes", ref initializeLayers);
        
        if(result != Result.Success) return Result.Nothing;
     
        // ask a name
        string name = "";
        result = RhinoGet.GetString("Enter version name", false, ref name);

        if (result != Result.Success || string.IsNullOrEmpty(name)) return Result.Nothing;
        
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
        ProjectSettings backup = settings.DeepCopyVersions();
        
        // INITIALIZE VERSION OBJECTS & LAYER    
        DesignVersion version = new() { Id = Guid.NewGuid(), Name = name };
        Guid versionId = settings.AddVersion(version);
        settings.SetVersion(versionId);
            
        if (initializeLayers)
        {
            // initialize new version and layers
            doc.InitializeLayers(ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject, false, false);
                
            doc.AddCustomUndoEvent("Undo create version", OnUndo, backup);
                
            // update version layers (by hiding and showing)
            settings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, doc, doc.Layers.CurrentLayer.Id, true);
        }
        else
        {
            doc.AddCustomUndoEvent("Undo create version", OnUndo, backup);
        }

        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);
        DocumentHandler.Instance.RecalculateAll(doc);

        return Result.Success;
    }
}
