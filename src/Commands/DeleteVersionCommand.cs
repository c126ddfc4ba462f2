/*
 * Rhino command that deletes the currently selected version, refusing when only one remains. It
 * asks whether to also delete that version's layers. It then snapshots the versions, deletes the
 * current one, shows the version layer and updates visibility relative to the deleted version. The
 * undo event stores the snapshot together with the layer that was active when the command ran.
 * Each undo or redo restores the stored versions and re-registers itself with the state it
 * replaced.
 */
using System;
using System.Linq;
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
using Chameleon.DataObjects;
using Chameleon.UI.Panels;
using Chameleon.UI.Panels.Abstraction;
using Chameleon.MainCalculator;

namespace Chameleon.Commands;

public class DeleteVersionCommand : Command
{
    public DeleteVersionCommand()
    {
        Instance = this;
    }
    
    public static DeleteVersionCommand Instance { get; private set; }

    public override string EnglishName => "DeleteChameleonVersion";

    private static void OnUndo(object sender, CustomUndoEventArgs args)
    {
        ProjectSettings backup = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.DeepCopyVersions();
        UndoCommandData data = (UndoCommandData)args.Tag;
        ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.RestoreVersions(data.ProjectSettings);

        // Unlike the other version commands, layer visibility is updated only on redo, using the
        // layer id saved when the command ran.
        if (args.CreatedByRedo) ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, args.Document, data.LayerId, false);
        
        args.Document.AddCustomUndoEvent("Undo delete version", OnUndo, new UndoCommandData() { ProjectSettings = backup, LayerId = data.LayerId });
        DocumentHandler.Instance.RecalculateAll(args.Document);
    }
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
        if (settings.Versions.Count <= 1)
        {
            RhinoApp.WriteLine("Last version cannot be deleted");
            return Result.Nothing;
        }

        bool deleteLayers = true;
        Result result = RhinoGet.GetBool("Delete layers", false, "No", "Yes", ref deleteLayers);
        
        // if cancel then exit
        if (result == Result.Cancel) return Result.Nothing;

        ProjectSettings backup = settings.DeepCopyVersions();
        // Captured before deletion so undo and redo can pass this same layer id to
        // UpdateLayersAfterVersionSelect.
        Guid currentLayer = doc.Layers.CurrentLayer.Id;
        
        settings.DeleteCurrentVersion();
        doc.ShowVersionLayer();
        settings.UpdateLayersAfterVersionSelect(backup.SelectedVersion, doc, currentLayer, false);

        // Delete the layers of deleted version
        if (deleteLayers) doc.DeleteVersionLayers(backup.SelectedVersion);
        
        doc.AddCustomUndoEvent("Undo delete version", OnUndo, new UndoCommandData() { ProjectSettings = backup, LayerId = currentLayer });
        
        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);
        DocumentHandler.Instance.RecalculateAll(doc);

        return Result.Success;
    }
}
