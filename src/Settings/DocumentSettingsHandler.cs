using Rhino;
using System;
using Chameleon.MainCalculator.ObjectCategories;
using System.Collections.Generic;
using Rhino.Collections;
using Chameleon.MainCalculator;
using Chameleon.WebAppClient.VersonedDataObjects;
using Chameleon.Extensions;
using Newtonsoft.Json;
using Chameleon.UI.Panels;
using Chameleon.UI.Panels.Abstraction;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Eto.Forms;
using Rhino.UI;
using Chameleon.UI.Modals;

namespace Chameleon.Settings
{
  public class DocumentSettingsHandler
  {
    private readonly string _savedProjectKey = "Project";
    private readonly string _savedProjectSettingsKey = "ProjectSettings";
    private readonly string _savedProjectMetricsKey = "ProjectMetrics";
    private CancellationTokenSource _cts;

    // Project
    private Project _project = null;
    public Project CurrentProject
    {
      get => _project;
      set
      {
        // When user assigns new project, it would be painful to remap hardlinked categories onto matching layers by hand as it could be lots og layers.
        // This removes this pain in cases when user wants to change project to another but keep same objects mapping.
        // Storing projectSettings, so after project assign we can remap categories after overriding projectSettings with default.
        var projectSettings = _projectSettings;

        // When no project selected we can still manually configure categories for a layer, this will not be stored but working for current session.
        // We still have set exaustive set of metrics for current project
        if (value == null)
        {
          _projectSettings = new ProjectSettings();
          CurrentProjectMetrics = new List<Metric>();
        }
        else
        {
          // Revert settings if the project Id is the same, otherwise override
          // The exception would be if user switches from one organization into another, we want to carry over some settings
          if ((_project?.Id) != value.Id)
          {
            _projectSettings = new ProjectSettings();

            // If both account ids are null, this also counts as the same account, so goals and
            // hidden flags carry over.
            if (_project?.Account?.Id == value.Account?.Id)
            {
              _projectSettings.MetricsGoalSetting = projectSettings.MetricsGoalSetting;
              _projectSettings.MetricsHiddenSetting = projectSettings.MetricsHiddenSetting;
            }
          }
          // After the settings are replaced, so the metrics' default goals land in the new ones.
          CurrentProjectMetrics = ChameleonPlugIn.Instance.WebAppClient.Metrics.Where(o => o.AccountId == value.Account?.Id).ToList();
        }
        // Assigned last so that the Id and Account comparisons above still see the previous
        // project.
        _project = value;
      }
    }

    // Project settings
    private ProjectSettings _projectSettings = new ProjectSettings();
    public ProjectSettings ProjectSettings
    {
      get => _projectSettings;
    }
    private List<Metric> _currentProjectMetrics = new List<Metric>();
    public List<Metric> CurrentProjectMetrics
    {
      get => _currentProjectMetrics;
      set
      {
        // Only metrics missing from the goal settings get their default goal. Existing goals are
        // kept.
        _currentProjectMetrics = value;

        // Add not existing metrics from project into setting
        foreach (Metric projectMetric in value)
        {
          if (!_projectSettings.MetricsGoalSetting.ContainsKey(projectMetric.Id))
          {
            _projectSettings.MetricsGoalSetting[projectMetric.Id] = projectMetric.DefaultGoal;
          }
        }
        // Could also remove not existing metrics and values, but overriding/re-creating projectSettings should be a better approach
      }
    }

    public List<Metric> CurrrentEnabledProjectMetrics
    {
      get
      {
        // A metric with no hidden entry counts as enabled.
        return CurrentProjectMetrics.Where(m =>
        {
          if (_projectSettings.MetricsHiddenSetting.ContainsKey(m.Id))
            return !_projectSettings.MetricsHiddenSetting[m.Id];
          return true;
        }).ToList();
      }
    }

    // Serializer settings
    private JsonSerializerSettings _serializer = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.None };

    // Constructor
    public DocumentSettingsHandler()
    {
      RhinoDoc.EndOpenDocumentInitialViewUpdate += RhinoDoc_EndOpenDocument;
      RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
    }

    private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      // read from dictionary method is called after this event, do not destroy settings if merging
      if (e.Merge)
        return;

      // Fields are reset directly, bypassing the CurrentProject setter, so no settings carry over
      // from the previous document.
      _projectSettings = new ProjectSettings();
      _project = null;
      // Assigned after the settings are reset, so default goals go into the fresh settings.
      CurrentProjectMetrics = new List<Metric>();
    }

    private void RhinoDoc_EndOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      // read from dictionary method is called after this event, do not show modal if merging
      if (e.Merge)
        return;

      MaybeInitDesignSetup(e.Document);
    }

    public void MaybeInitDesignSetup(RhinoDoc doc)
    {
      if (!ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenDesignInitModal)
        return;

      // Cancels any pending prompt from an earlier open, so only the latest document can show the
      // modal.
      _cts?.Cancel();
      _cts = new CancellationTokenSource();
      var token = _cts.Token;

      EventHandler idleHandler = null;
      idleHandler = async (sender, args) =>
      {
        // Removed first so the handler runs only once per call.
        RhinoApp.Idle -= idleHandler;

        try
        {
          await Task.Delay(1500);
          if (token.IsCancellationRequested)
            return;

          RhinoApp.InvokeOnUiThread(new Action(() =>
          {
            // Checked again on the UI thread because a project may have been read from the
            // document during the delay.
            if (CurrentProject == null)
            {
              var dialog = new ImportProjectModal(true);
              var dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
              if (dialog_rc?.DialogResult == DialogResult.Ok)
              {
                if (dialog_rc.DialogData.DoNotShowAgain)
                {
                  ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenDesignInitModal = false;
                }
                else
                {
                  CurrentProject = ChameleonPlugIn.Instance.WebAppClient.Projects.FirstOrDefault(o => o.Id == dialog_rc.DialogData.SelectedProjectId);
                  if (dialog_rc.DialogData.CreateLayers)
                  {
                    // Create layers without asking user
                    var undoRecordSn = doc.BeginUndoRecord("Initialize version layers");
                    doc.InitializeLayers(CurrentProject, true, true);
                    // The undo record is closed only when BeginUndoRecord returned a nonzero
                    // serial.
                    if (undoRecordSn != 0) doc.EndUndoRecord(undoRecordSn);
                  }
                }
                // Update panel to show new project settings
                WebViewPanel.UpdatePanelsContent<ChameleonSettingsPanel>(doc);
              }
            }
          }));
        }
        catch (Exception)
        {
        }
      };
      RhinoApp.Idle += idleHandler;
    }

    // Store and read objects from dictionaries based on object type
    public void ReadFromDictionary(ArchivableDictionary dict)
    {
      int version = dict.Version;

      // Read project
      if (dict.TryGetString(_savedProjectKey, out string savedProject))
      {
        // Assigned to the field to bypass the setter, so the stored settings are not reset by the
        // project assignment.
        _project = JsonConvert.DeserializeObject<Project>(savedProject, _serializer);
        _project?.UpdateProjectState();
      }

      // Read metrics
      if (dict.TryGetString(_savedProjectMetricsKey, out string savedProjectMetrics))
      {
        // Default goals added by this setter are replaced when stored settings are read below.
        CurrentProjectMetrics = JsonConvert.DeserializeObject<List<Metric>>(savedProjectMetrics, _serializer);
      }

      // Read projects settings
      if (dict.TryGetString(_savedProjectSettingsKey, out string savedProjectSettings))
      {
        // Version 0 stores the V1 shape and version 1 stores the V2 shape. Any other version
        // leaves the current settings unchanged.
        if (version == 0)
        {
          var projectSettingsV1 = JsonConvert.DeserializeObject<ProjectSettingsV1>(savedProjectSettings, _serializer);
          _projectSettings = new ProjectSettings(projectSettingsV1);
        }
        else if (version == 1)
        {
          var projectsSettingsV2 = JsonConvert.DeserializeObject<ProjectSettingsV2>(savedProjectSettings, _serializer);
          _projectSettings = new ProjectSettings(projectsSettingsV2);
        }
      }
    }

    public void WriteToDictionary(ArchivableDictionary dict)
    {
      // Write last saved version of dictionary, props might not be backwards compatible, but should latest supported version of the plugin
      // Write project
      dict.Set(_savedProjectKey, JsonConvert.SerializeObject(_project, Newtonsoft.Json.Formatting.Indented, _serializer));

      // Write project settings
      dict.Set(_savedProjectSettingsKey, JsonConvert.SerializeObject(_projectSettings, Newtonsoft.Json.Formatting.Indented, _serializer));

      // Write project metrics
      dict.Set(_savedProjectMetricsKey, JsonConvert.SerializeObject(CurrentProjectMetrics, Newtonsoft.Json.Formatting.Indented, _serializer));
    }


    // Simple getters
    public CategoryBase GetLayerObjectCategory(Guid layerId)
    {
      Dictionary<Guid, Rhino.DocObjects.Layer> layersDict = ChameleonPlugIn.Instance.ChameleonLayersHandler.LayersDict;
      Guid currentLayerId = layerId;
      // Order here is important, we want to check subject layer first. If its not assigned subject is parent layer etc.
      // Check layer repeatidly until we run out of parents
      while (layersDict.ContainsKey(currentLayerId))
      {
        if (_projectSettings.LayerCategoryAssignment.ContainsKey(currentLayerId))
        {
          if (layersDict[currentLayerId].IsDeleted)
            return null;
          return CurrentProject?.GetCategory(_projectSettings.LayerCategoryAssignment[currentLayerId]);
        }
        currentLayerId = layersDict[currentLayerId].ParentLayerId;
      }
      return null;
    }

    public Rhino.DocObjects.Layer GetObjectCategoryLayer(Guid objectCategoryId)
    {
      if (CurrentProject == null)
        return null;

      Dictionary<Guid, Rhino.DocObjects.Layer> layersDict = ChameleonPlugIn.Instance.ChameleonLayersHandler.LayersDict;
      // The assignment must exist and its layer must still be known to the layers handler.
      if (_projectSettings.CategoryLayerAssignment.ContainsKey(objectCategoryId) && layersDict.ContainsKey(_projectSettings.CategoryLayerAssignment[objectCategoryId]))
      {
        if (layersDict[_projectSettings.CategoryLayerAssignment[objectCategoryId]].IsDeleted)
          return null;
        return layersDict[_projectSettings.CategoryLayerAssignment[objectCategoryId]];
      }
      return null;
    }
  }
}
