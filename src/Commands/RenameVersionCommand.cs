/*
 * Rhino command that renames the selected version. When the version has a layer in the document,
 * that layer is renamed too, using a name that GetLayerNameWithIterator derives from the new one.
 * The old name is stored in a custom undo event. Its handler registers a new event with the
 * current name before applying the stored one, so undo and redo alternate between the two names.
 * Undo renames only the version, not its layer.
 */
using System;
using System.Text;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.UI;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Chameleon.DataObjects;
using Chameleon.UI.Panels;
using Chameleon.UI.Panels.Abstraction;

namespace Chameleon.Commands;

public class RenameVersionCommand : Command
{
    public RenameVersionCommand()
    {
        Instance = this;
    }
    
    public static RenameVersionCommand Instance { get; private set; }

    public override string EnglishName => "RenameChameleonVersion";

    private static void OnUndo(object sender, CustomUndoEventArgs args)
    {
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
        string newName = settings.SelectedVersion.Name;
        
        args.Document.AddCustomUndoEvent("Version rename", OnUndo, newName);
        settings.RenameCurrentVersion((string)args.Tag);
        
        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(args.Document);
    }
    
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        string name = "";
        Result result = RhinoGet.GetString("Enter version name", false, ref name);

        if (result != Result.Success || string.IsNullOrEmpty(name)) return Result.Nothing;
        
        ProjectSettings settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
        string oldName = settings.SelectedVersion.Name;
        
        // Look up the layer of the selected version
        var originalLayer = doc.Layers.FindId(settings.SelectedVersion.VersionLayerId ?? System.Guid.Empty);
        if (originalLayer != null)
        {
            // Rename the version layer to match the new version name
            var newLayerName = doc.GetLayerNameWithIterator(name);
            // An empty result leaves the layer name unchanged, while the version itself is still
            // renamed below.
            if (!string.IsNullOrEmpty(newLayerName)) originalLayer.Name = newLayerName;
        }
        
        settings.RenameCurrentVersion(name);
        doc.AddCustomUndoEvent("Version rename", OnUndo, oldName);
            
        WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);

        return Result.Success;
    }
}
