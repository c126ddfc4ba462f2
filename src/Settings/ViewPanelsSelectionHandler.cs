using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.Extensions;
using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;

namespace Chameleon.Settings
{
  public delegate void ObjectSelectionChanged();
  public class ViewPanelsSelectionHandler
  {
    public event ObjectSelectionChanged OnObjectSelectionChanged;

    public List<RhinoObject> SelectedSectors { get; private set; }
    public List<RhinoObject> SelectedOtherObjects { get; private set; }

    public bool IsViewLocked { get; private set; }

    // Constructor
    public ViewPanelsSelectionHandler()
    {
      // Projectsettings no longer have document dependency, this handler can exist for all documents
      SelectedSectors = new List<RhinoObject>();
      SelectedOtherObjects = new List<RhinoObject>();
      RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
      SubscribeToSelectEvents();
    }

    private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      // Opening a document always unlocks the view and resumes tracking the selection.
      IsViewLocked = false;
      SubscribeToSelectEvents();
      SelectedSectors.Clear();
      SelectedOtherObjects.Clear();
    }

    private void RhinoDoc_DeselectAllObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
    {
      // Because handler registered on a static panel, trigger update on the doc that has event raised
      // Otherwise we would ignore Rhino UI refresh and objects will not get highlighted in viewport
      System.Threading.Tasks.Task.Delay(50).ContinueWith(_ => RhinoApp.InvokeOnUiThread(new System.Action<RhinoDoc>(UpdateSelectionAndContent), e.Document));
    }

    private void RhinoDoc_SelectionChanged(object sender, RhinoObjectSelectionEventArgs e)
    {
      // Because handler registered on a static panel, trigger update on the doc that has event raised
      // Otherwise we would ignore Rhino UI refresh and objects will not get highlighted in viewport
      System.Threading.Tasks.Task.Delay(50).ContinueWith(_ => RhinoApp.InvokeOnUiThread(new System.Action<RhinoDoc>(UpdateSelectionAndContent), e.Document));
    }

    private void UpdateSelectionAndContent(RhinoDoc rhinoDoc)
    {
      UpdateSelection(rhinoDoc);
      OnObjectSelectionChanged?.Invoke();
    }

    private void UpdateSelection(RhinoDoc rhinoDoc)
    {
      // Fresh lists are used rather than cleared ones, so lists handed out earlier keep their old
      // contents.
      SelectedSectors = new List<RhinoObject>();
      SelectedOtherObjects = new List<RhinoObject>();

      // Update current selection based on type of objects that got selected (type sector, metric, other, not supported = no selection)
      // It could be faster to make logic work on type of single object, but we need aggregated counters for metrics, sectors, other
      var selectedObjects = rhinoDoc.Objects.GetSelectedObjects(false, false).ToList();
      foreach (var rhinoObject in selectedObjects)
      {
        if (rhinoObject.IsDeleted)
          continue;

        var layer = rhinoObject.GetLayer();
        // Objects on the sectors layer count only as sectors and are never checked for a category.
        if (layer.Id == ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SectorsLayerId)
        {
          SelectedSectors.Add(rhinoObject);
          continue;
        }

        // Object can be outside of managed layers
        CategoryBase objectCategory = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetLayerObjectCategory(layer.Id);
        // Objects whose layer and ancestors have no category are left out of both lists.
        if (objectCategory != null)
        {
          SelectedOtherObjects.Add(rhinoObject);
        }
      }
    }

    private void SubscribeToSelectEvents()
    {
      // Unsubscribing first keeps repeated calls from attaching the handlers twice.
      UnsubscribeFromSelectEvents();
      RhinoDoc.SelectObjects += RhinoDoc_SelectionChanged;
      RhinoDoc.DeselectObjects += RhinoDoc_SelectionChanged;
      RhinoDoc.DeselectAllObjects += RhinoDoc_DeselectAllObjects;
    }

    private void UnsubscribeFromSelectEvents()
    {
      RhinoDoc.SelectObjects -= RhinoDoc_SelectionChanged;
      RhinoDoc.DeselectObjects -= RhinoDoc_SelectionChanged;
      RhinoDoc.DeselectAllObjects -= RhinoDoc_DeselectAllObjects;
    }

    public void SetIsViewLocked(bool isViewLocked, RhinoDoc rhinoDoc)
    {
      IsViewLocked = isViewLocked;
      // Refresh validation
      if (isViewLocked)
      {
        // We dont want to track events when view is locked
        UnsubscribeFromSelectEvents();
      }
      else
      {
        SubscribeToSelectEvents();
        // Nothing should be selected after unlock, but still try to update in case if view was locked manualy while objects were selected
        UpdateSelection(rhinoDoc);
      }

      // Raised for both lock and unlock so listeners refresh either way.
      OnObjectSelectionChanged?.Invoke();
    }
  }
}
