/*
 * A hidden command switches the project's selected version from a typed id. It then adjusts layer
 * visibility, records an undo step and refreshes the settings panel. The undo handler restores the
 * version stored in the event tag. It then registers itself again with the version it just
 * replaced, so undo and redo keep alternating through the same handler.
 */
using System;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Panels;
using Chameleon.UI.Panels.Abstraction;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using CustomUndoEventArgs = Rhino.Commands.CustomUndoEventArgs;

namespace Chameleon.Commands;

[CommandStyle(Style.Hidden)]
public class SelectVersionCommand : Command
{
	public SelectVersionCommand ()
	{
		// Each construction overwrites Instance, so it refers to the most recently created command
		// object.
		Instance = this;
	}
	
	public static SelectVersionCommand Instance { get; private set; }

	public override string EnglishName
	{
		get { return "ChameleonSelectVersion"; }
	}

	/// <summary>
	/// args.Tag carries the Guid to restore. The version current before the swap becomes the tag of
	/// the new undo event, which lets the next undo or redo step back again.
	/// </summary>
	private static void OnUndo(object sender, CustomUndoEventArgs args)
	{
		var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
		var version = projectSettings.SelectedVersion;
		ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SetVersion((Guid)args.Tag);
		// Non-version layers are hidden only when the event is replayed as a redo.
		if (args.CreatedByRedo)
		{
			args.Document.HideNonVersionLayers();
		}
		args.Document.AddCustomUndoEvent("Undo select version", OnUndo, version.Id);
		DocumentHandler.Instance.RecalculateAll(args.Document);
	}
	
	protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
	{
		var versionIdText = "";
		var result = RhinoGet.GetString("Enter version id", false, ref versionIdText);

		// A cancelled prompt or text that is not a valid Guid returns Nothing and leaves the
		// settings and layers untouched.
		if (result != Result.Success || !Guid.TryParse(versionIdText, out var versionId))
		{
			return Result.Nothing;
		}
			
		
		var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
		// This is captured before SetVersion so that the undo event can point back to the previous
		// version.
		var currentlySelectedVersion = projectSettings.SelectedVersion;
		var currentLayer = doc.Layers.CurrentLayer.Id;

		projectSettings.SetVersion(versionId);
		doc.ShowVersionLayer();
		projectSettings.UpdateLayersAfterVersionSelect(currentlySelectedVersion, doc, doc.Layers.CurrentLayer.Id, false);
		doc.HideNonVersionLayers();
		doc.AddCustomUndoEvent("Undo select version", OnUndo, currentlySelectedVersion.Id);

		
		WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);
		
		return Result.Success;
	}
}
