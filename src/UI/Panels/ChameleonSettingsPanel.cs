/*
 * Backs the settings web panel: the web page sends named actions with string parameters, and the
 * panel answers with a JSON state snapshot from GetState. PanelWebView_DocumentLoading writes
 * display toggles straight to the plug-in settings handler. For every other action it only records
 * a pending request in a field. PanelWebView_DocumentLoaded later reads those fields, clears each
 * one, and then opens modals, edits layers and project settings, or runs plug-in commands. Load
 * and UnLoad add and remove the same UpdateContent subscriptions, so plug-in events refresh the
 * panel only while it is loaded.
 */
using Chameleon.UI.Modals;
using Chameleon.UI.Panels.Abstraction;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using Rhino;
using Chameleon.Extensions;
using System.Drawing;
using Chameleon.Settings;
using Chameleon.WebAppClient;
using Chameleon.MainCalculator;

namespace Chameleon.UI.Panels
{
    [System.Runtime.InteropServices.Guid("ef18c424-88ee-4967-8ef0-9a6339060799")]
    public class ChameleonSettingsPanel : WebViewPanel
    {
        /// <summary>
        /// Pending-request flags. PanelWebView_DocumentLoading sets them, and
        /// PanelWebView_DocumentLoaded consumes each one and resets it to false. Each flag stands
        /// for one action raised by the web page.
        /// </summary>
        bool _selectProject = false;
        bool _assignLayersManually = false;
        bool _initializeLayers = false;
        bool _createVersion = false;
        bool _copyVersion = false;
        /// <summary>
        /// Tri-state request. Null means no sync was asked for. True means download the data and
        /// rebind the current project to its freshly downloaded instance. False means download the
        /// data and only refresh the panel.
        /// </summary>
        bool? _syncWebAppData = null;
        bool _updateAnalysisResult = false;
        /// <summary>
        /// Nullable request slots. A value means the page asked to select that layer or version;
        /// PanelWebView_DocumentLoaded acts on it and sets it back to null.
        /// </summary>
        Guid? _selectedLayerId = null;
        Guid? _selectedVersionId = null;
        bool _dismissCurrentVersion = false;
        bool _updateVersion = false;
        bool _deleteVersion = false;
        bool _renameVersion = false;

        public ChameleonSettingsPanel(uint documentRuntimeSerialNumber) : base(documentRuntimeSerialNumber, "chameleonSettingsPanel")
        {
            // The handlers are attached before the layout is built, so both lifecycle events are
            // subscribed from the start.
            UnLoad += ChameleonSettingsPanel_UnLoad;
            Load += ChameleonSettingsPanel_Load;
            InitializeLayout(
                PanelWebView_DocumentLoading,
                PanelWebView_DocumentLoaded
            );
        }

        /// <summary>
        /// Subscribes UpdateContent to four plug-in events, then calls it once so the panel shows
        /// the current state without waiting for an event.
        /// </summary>
        private void ChameleonSettingsPanel_Load(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged += UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated += UpdateContent;
            ChameleonPlugIn.Instance.WebAppClient.OnDataDownloadFinished += UpdateContent;
            ChameleonPlugIn.Instance.ChameleonLayersHandler.OnLayerSelected += UpdateContent;
            UpdateContent();
        }

        /// <summary>
        /// Removes exactly the four handlers added in Load. The two lists must stay in step: a
        /// handler left attached keeps this panel reachable from the plug-in singleton and would
        /// keep refreshing it after unload.
        /// </summary>
        private void ChameleonSettingsPanel_UnLoad(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
            ChameleonPlugIn.Instance.WebAppClient.OnDataDownloadFinished -= UpdateContent;
            ChameleonPlugIn.Instance.ChameleonLayersHandler.OnLayerSelected -= UpdateContent;
        }

        /// <summary>
        /// Handles one action message from the web page. Parameters are parsed without checks. A
        /// missing actionParams[0] throws ArgumentOutOfRangeException. Text that is not a boolean,
        /// integer or GUID makes the Parse call throw FormatException, and Int32.Parse can also
        /// throw OverflowException.
        /// </summary>
        private void PanelWebView_DocumentLoading(string actionType, List<string> actionParams)
        {
            if (actionType == "selectProject") _selectProject = true;
            if (actionType == "assignLayers") _assignLayersManually = true;
            if (actionType == "initializeLayers") _initializeLayers = true;
            if (actionType == "dismissCurrentVersion") _dismissCurrentVersion = true;
            if (actionType == "createVersion") _createVersion = true;
            if (actionType == "copyVersion") _copyVersion = true;
            if (actionType == "updateVersion") _updateVersion = true;
            if (actionType == "renameVersion") _renameVersion = true;
            if (actionType == "deleteVersion") _deleteVersion = true;
            // Only "true" or "false", in any letter case, parse here; the parsed value selects the
            // sync mode described on _syncWebAppData.
            if (actionType == "syncWebAppData") _syncWebAppData = bool.Parse(actionParams[0]);
            // All six toggle actions share one boolean parameter. After the setting is stored,
            // both the panel content and the viewports are asked to refresh, because these
            // settings affect what is drawn.
            if (actionType == "setDisplayFloors" || actionType == "setDisplayObjectInfo" || actionType == "setDisplayErrors" || actionType == "setExcelExportEnabled" || actionType == "setOpenExcelOnLoad" || actionType == "setOpenDesignSetupModal")
            {
                Boolean enabled = Boolean.Parse(actionParams[0]);
                if (actionType == "setDisplayFloors") ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayFloors = enabled;
                if (actionType == "setDisplayObjectInfo") ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayObjectInfo = enabled;
                if (actionType == "setDisplayErrors") ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayErrors = enabled;
                if (actionType == "setExcelExportEnabled") ChameleonPlugIn.Instance.PlugInSettingsHandler.ExcelExportEnabled = enabled;
                if (actionType == "setOpenExcelOnLoad") ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenExcelOnLoad = enabled;
                if (actionType == "setOpenDesignSetupModal") ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenDesignInitModal = enabled;
                UpdateContentOnDocumentLoaded();
                RedrawViewsOnDocumentLoaded();
            }
            if (actionType == "setVisualizationOpacity")
            {
                // Takes an integer string, so "50" gives FloorOpacity 50; no range is enforced at
                // this point.
                Int32 opacity = Int32.Parse(actionParams[0]);
                ChameleonPlugIn.Instance.PlugInSettingsHandler.FloorOpacity = opacity;
                UpdateContentOnDocumentLoaded();
                RedrawViewsOnDocumentLoaded();
            }
            // Grouping changes the analysis output rather than the drawing. So instead of a redraw
            // it sets _updateAnalysisResult, which makes PanelWebView_DocumentLoaded call
            // DocumentHandler.OnChange.
            if (actionType == "setGroupByFunction")
            {
                Boolean groupByFunction = Boolean.Parse(actionParams[0]);
                ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction = groupByFunction;
                UpdateContentOnDocumentLoaded();
                _updateAnalysisResult = true;
            }
            if (actionType == "openExcel")
            {
                // Runs at once, unlike the flag-based actions handled after loading.
                ChameleonPlugIn.Instance.Exporter.ShowExcelApp();
            }
            if (actionType == "selectLayer")
            {
                _selectedLayerId = Guid.Parse(actionParams[0]);
            }
            if (actionType == "selectVersion")
            {
                _selectedVersionId = Guid.Parse(actionParams[0]);
            }
        }

        /// <summary>
        /// Handles pending requests in a fixed order: project selection; version create, copy,
        /// rename and delete; layer assignment and initialization; web data sync; layer and version
        /// selection; analysis refresh; version dismissal; update. Each flag is cleared before its
        /// modal opens, so a request is handled once even when the dialog is cancelled.
        /// </summary>
        private void PanelWebView_DocumentLoaded()
        {
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            if (_selectProject)
            {
                _selectProject = false;
                ImportProjectModal selectProjectModal = new ImportProjectModal(false);
                ImportProjectModalResult selectProjectResult = selectProjectModal.ShowModal(RhinoEtoApp.MainWindow);
                // A null result, or any result other than Ok, leaves the project unchanged.
                if (selectProjectResult?.DialogResult == DialogResult.Ok)
                {
                    if (ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject?.Id == selectProjectResult.DialogData.SelectedProjectId) return; // We should do nothing if the project is the same

                    // The early return above also skips every later pending field, which then
                    // waits for the next call. FirstOrDefault yields null when the chosen Id is
                    // missing from the downloaded project list, and that null becomes the current
                    // project.
                    Project newSelectedProject = ChameleonPlugIn.Instance.WebAppClient.Projects.FirstOrDefault(o => o.Id == selectProjectResult.DialogData.SelectedProjectId);
                    _rhinoDoc.ShowAllVersionsLayers();

                    ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject = newSelectedProject;

                    if (selectProjectResult.DialogData.CreateLayers)
                    {
                        // A serial number of 0 means no undo record was opened, so EndUndoRecord
                        // is called only for a nonzero serial number.
                        uint undoRecordSn = _rhinoDoc.BeginUndoRecord("Initialize version layers");
                        _rhinoDoc.InitializeLayers(ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject, true, true);
                        if (undoRecordSn != 0) _rhinoDoc.EndUndoRecord(undoRecordSn);
                    }
                    UpdateContent();
                    DocumentHandler.Instance.RecalculateAll(_rhinoDoc);
                }
            }

            if (_createVersion)
            {
                _createVersion = false;
                NewVersionModal dialog = NewVersionModal.GetCreateVersionModal();
                NewVersionModalResult dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    // Builds a command line of the form _EnglishName <InitializeLayers param>
                    // "name". The underscore requests the English command name, and the quotes
                    // keep a version name with spaces as one argument. Passing false as the echo
                    // flag keeps the script out of the command history.
                    RhinoApp.RunScript("_" + Commands.CreateVersionCommand.Instance.EnglishName + " " + dialog_rc.DialogData.InitializeLayers.ToCommandParam() + " \"" + dialog_rc.DialogData.VersionName + "\"", false);
                }
            }

            if (_copyVersion)
            {
                _copyVersion = false;
                NewVersionModal dialog = NewVersionModal.GetCopyVersionModal();
                NewVersionModalResult dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    // Same pattern as version creation, but the quoted version name is the only
                    // argument.
                    RhinoApp.RunScript("_" + Commands.CopyVersionCommand.Instance.EnglishName + " \"" + dialog_rc.DialogData.VersionName + "\"", false);
                }
            }

            if (_renameVersion)
            {
                _renameVersion = false;
                RenameVersionModal dialog = new RenameVersionModal();
                RenameVersionModalResult dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    RhinoApp.RunScript("_" + Commands.RenameVersionCommand.Instance.EnglishName + " \"" + dialog_rc.Name + "\"", false);
                }
            }

            if (_deleteVersion)
            {
                _deleteVersion = false;
                DeleteVersionModal dialog = new DeleteVersionModal();
                DeleteVersionModalResult dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    // DeleteLayers goes through ToCommandParam and is passed unquoted as the
                    // command's only argument.
                    RhinoApp.RunScript("_" + Commands.DeleteVersionCommand.Instance.EnglishName + " " + dialog_rc.DeleteLayers.ToCommandParam(), false);
                }
            }


            if (_assignLayersManually)
            {
                _assignLayersManually = false;
                Layer layerForNewObjects = projectSettings.SelectedVersion.VersionLayerId == null ? null : _rhinoDoc.Layers.FindId((Guid)projectSettings.SelectedVersion.VersionLayerId);
                AssignLayersModal modal = new AssignLayersModal(_rhinoDoc.GetAllLayers());
                AssignLayersModalResult dialog_rc = modal.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    // The deep copy is taken before any change, so the undo event holds a snapshot
                    // that later edits to the live version cannot alter. UndoLayerAssignment
                    // restores from it.
                    var oldVersion = projectSettings.SelectedVersion.DeepCopy();
                    uint undoRecordSn = _rhinoDoc.BeginUndoRecord("Assign layers");
                    // Both assignments and the custom undo event sit inside the same undo record,
                    // so one undo step reverts the whole assignment.
                    projectSettings.CategoryLayerAssignment = dialog_rc.CategoryLayerAssignment;
                    projectSettings.SectorsLayerId = dialog_rc.SectorsLayerId;
                    _rhinoDoc.AddCustomUndoEvent("Assign layers", UndoLayerAssignment, oldVersion);
                    if (undoRecordSn != 0) _rhinoDoc.EndUndoRecord(undoRecordSn);
                    UpdateContent();
                    DocumentHandler.Instance.RecalculateAll(_rhinoDoc);
                }
            }

            if (_initializeLayers)
            {
                _initializeLayers = false;
                // Uses the same snapshot, undo record and custom undo event pattern as manual
                // layer assignment. Here InitializeLayers is called with false, false, whereas
                // project selection passes true, true.
                var oldVersion = projectSettings.SelectedVersion.DeepCopy();
                uint undoRecordSn = _rhinoDoc.BeginUndoRecord("Initialize layers");
                _rhinoDoc.InitializeLayers(ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject, false, false);
                _rhinoDoc.AddCustomUndoEvent("Initialize layers", UndoLayerAssignment, oldVersion);
                if (undoRecordSn != 0) _rhinoDoc.EndUndoRecord(undoRecordSn);
                UpdateContent();
                DocumentHandler.Instance.RecalculateAll(_rhinoDoc);
            }
            if (_syncWebAppData != null)
            {
                // The download and the project-state update run before the branch, so the true
                // case searches the refreshed Projects list for the current project's Id. If no
                // project matches, this call neither rebinds nor refreshes.
                ChameleonPlugIn.Instance.WebAppClient.DownloadWebAppData();
                ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject?.UpdateProjectState();
                if ((bool)_syncWebAppData)
                {
                    var newSelectedProject = ChameleonPlugIn.Instance.WebAppClient.Projects
                        .FirstOrDefault(o => o.Id == ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject?.Id);
                    if (newSelectedProject != null)
                    {
                        ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject = newSelectedProject;
                        UpdateContent();
                        DocumentHandler.Instance.RecalculateAll(_rhinoDoc);
                    }
                }
                else
                {
                    UpdateContent();
                }
                _syncWebAppData = null;
            }

            if (_selectedLayerId != null)
            {
                // An Id that no longer matches any layer is dropped without effect. The second
                // argument of SetCurrentLayerIndex makes the change quiet, without warning
                // prompts.
                var selectedLayer = _rhinoDoc.Layers.FindId((Guid)_selectedLayerId);
                if (selectedLayer != null)
                {
                    _rhinoDoc.Layers.SetCurrentLayerIndex(selectedLayer.Index, true);
                    UpdateContent();
                }
                _selectedLayerId = null;
            }

            if (_selectedVersionId != null)
            {
                // The GUID is written in its default "D" form: 32 hex digits with hyphens.
                RhinoApp.RunScript("_" + Commands.SelectVersionCommand.Instance.EnglishName + " " + _selectedVersionId.Value.ToString(), false);
                _selectedVersionId = null;
            }

            if (_updateAnalysisResult)
            {
                _updateAnalysisResult = false;
                // Set only by the group-by-function toggle; the document handler is notified so it
                // can react to the new grouping.
                DocumentHandler.Instance.OnChange(_rhinoDoc);
            }


            if (_dismissCurrentVersion)
            {
                _dismissCurrentVersion = false;
                // Stores the latest version reported by the web client as dismissed, so both
                // values appear in the next state snapshot.
                ChameleonPlugIn.Instance.PlugInSettingsHandler.LastDismissedVersion = ChameleonPlugIn.Instance.WebAppClient.CurrentPlugInVersionNumber;
                UpdateContent();
            }

            if (_updateVersion)
            {
                _updateVersion = false;
                // The leading hyphen runs the package manager's command-line form, here with a
                // search for chameleon_tools.
                RhinoApp.RunScript("_-PackageManager _Search chameleon_tools", false);
            }
        }

        /// <summary>
        /// Custom undo callback shared by layer assignment and initialization. It snapshots the
        /// current selected version, restores the version whose Id matches the tagged snapshot,
        /// then registers itself again with the pre-restore snapshot, so undo and redo swap the two
        /// states each time. If no version matches, nothing is restored, but the event is still
        /// re-registered and a full recalculation runs.
        /// </summary>
        private void UndoLayerAssignment(object sender, CustomUndoEventArgs args)
        {
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            var oldVersion = projectSettings.SelectedVersion.DeepCopy();
            var undoInput = (DataObjects.DesignVersion)args.Tag;
            var versionToChange = projectSettings.Versions.FirstOrDefault(o => o.Id == undoInput.Id);
            versionToChange?.RestoreVersion(undoInput);
            _rhinoDoc.AddCustomUndoEvent("Initialize layers", UndoLayerAssignment, oldVersion);
            UpdateContent();
            DocumentHandler.Instance.RecalculateAll(args.Document);
        }

        /// <summary>
        /// Serializes everything the web page renders into one anonymous JSON object. The four
        /// sectors-layer fields are null when SectorsLayerId matches no document layer. lastSync
        /// uses the sortable "s" pattern yyyy-MM-ddTHH:mm:ss without an offset. dataDownloadError
        /// is sent only while DataDownloaded is false, so an old error disappears after a
        /// successful download. currentPlugInVersion comes from this assembly, and
        /// latestPlugInVersion comes from the web client.
        /// </summary>
        protected override string GetState()
        {
            var rhinoLayers = _rhinoDoc.GetAllLayers();
            var documentSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler;
            var selectedSectorsLayer = rhinoLayers.FirstOrDefault(o => o.Id == documentSettings.ProjectSettings.SectorsLayerId);
            return JsonConvert.SerializeObject(new
            {
                isLicensed = ChameleonPlugIn.Instance.HasValidLicense,
                sectorsLayerId = selectedSectorsLayer?.Id,
                sectorsLayerName = selectedSectorsLayer?.Name,
                sectorsLayerPath = selectedSectorsLayer?.FullPath,
                sectorsLayerColor = selectedSectorsLayer == null ? null : ColorTranslator.ToHtml(selectedSectorsLayer.Color),
                selectedProject = documentSettings.CurrentProject?.ToJson(),
                lastSync = ChameleonPlugIn.Instance.WebAppClient.LastDataUpdate?.ToString("s"),
                displayFloors = ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayFloors,
                displayObjectInfo = ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayObjectInfo,
                displayErrors = ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayErrors,
                floorOpacity = ChameleonPlugIn.Instance.PlugInSettingsHandler.FloorOpacity,
                excelExportEnabled = ChameleonPlugIn.Instance.PlugInSettingsHandler.ExcelExportEnabled,
                openExcelOnLoad = ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenExcelOnLoad,
                groupByFunction = ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction,
                currentPlugInVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString(),
                lastDismissedVersion = ChameleonPlugIn.Instance.PlugInSettingsHandler.LastDismissedVersion,
                latestPlugInVersion = ChameleonPlugIn.Instance.WebAppClient.CurrentPlugInVersionNumber,
                dataDownloadError = ChameleonPlugIn.Instance.WebAppClient.DataDownloaded ? null : ChameleonPlugIn.Instance.WebAppClient.DataDownloadError,
                excelExportError = ChameleonPlugIn.Instance.Exporter.ExcelExporterError,
                selectedLayerId = ChameleonPlugIn.Instance.ChameleonLayersHandler.SelectedLayerId,
                openDesignSetupModal = ChameleonPlugIn.Instance.PlugInSettingsHandler.OpenDesignInitModal,
                selectedVersionId = documentSettings.ProjectSettings.SelectedVersion.Id,
                versions = documentSettings.ProjectSettings.Versions.Select(o => o.ToJson()),
            });
        }
    }
}
