/*
 * Serves the JSON state for a metrics panel in a web view and handles two edit requests from the
 * page: one for which metrics are hidden and one for a single metric's goals. A request arrives
 * during document loading and is only recorded in a field. Once loading finishes, the matching
 * modal is shown, and on Ok the choice is written to project settings or to sector objects before
 * recalculation. GetState reports metric metadata, results newest first, the goal and hidden
 * settings, and every valid sector calculation.
 */
using System;
using Chameleon.UI.Panels.Abstraction;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Chameleon.UI.Panels
{
    [Guid("49be3d9b-5009-4b6a-913f-fed68aee7006")]
    public class MetricsPanel : WebViewPanel
    {
        private bool _editEnabledMetrics = false;
        /// <summary>
        /// Holds the id of the metric whose goals are being edited between the loading and loaded
        /// callbacks; null means no goal edit is pending.
        /// </summary>
        private Guid? _editMetricGoalId = null;

        public MetricsPanel(uint documentRuntimeSerialNumber) : base(documentRuntimeSerialNumber, "metricsPanel")
        {
            UnLoad += MetricsPanel_UnLoad;
            Load += MetricsPanel_Load;

            InitializeLayout(PanelWebView_DocumentLoading, PanelWebView_DocumentLoaded);
        }

        private void MetricsPanel_Load(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged += UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated += UpdateContent;

            UpdateContent();
        }

        private void MetricsPanel_UnLoad(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
        }

        ~MetricsPanel()
        {
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
        }

        private void PanelWebView_DocumentLoading(string actionType, List<string> actionParams)
        {
            if (actionType == "editEnabledMetrics") _editEnabledMetrics = true;
            // The first action parameter must parse as a Guid: Guid.Parse throws on malformed
            // text, and an empty list throws before parsing is reached.
            if (actionType == "editMetricGoals") _editMetricGoalId = Guid.Parse(actionParams[0]);
        }

        private void PanelWebView_DocumentLoaded()
        {
            if (_editEnabledMetrics)
            {
                // Cleared before the modal opens so that a later page load does not show it a
                // second time.
                _editEnabledMetrics = false;

                var modal = new Modals.EditEnabledMetricsModal();
                var result = modal.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

                if (result?.DialogResult == Eto.Forms.DialogResult.Ok)
                {
                    ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.MetricsHiddenSetting = result.HidenMetricsSetting;
                    UpdateContent();
                    DocumentHandler.Instance.RecalculateAll(_rhinoDoc);
                }
            }

            if (_editMetricGoalId != null)
            {
                var modal = new Modals.EditMetricGoalsModal(_editMetricGoalId.Value);
                var result = modal.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

                if (result?.DialogResult == Eto.Forms.DialogResult.Ok)
                {
                    // The global goal is stored in project settings under the metric id. Each
                    // sector-specific goal is written onto the Rhino object whose id is its
                    // dictionary key, and that sector is marked dirty.
                    ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.MetricsGoalSetting[_editMetricGoalId.Value] = result.MetricGoals.MetricGlobalGoal;

                    foreach (var sectorGoal in result.MetricGoals.SectorSpecificGoals)
                    {
                        _rhinoDoc.Objects.FindId(sectorGoal.Key)
                            .UpdateMetricsOverrides(_editMetricGoalId.Value, sectorGoal.Value);
                        DocumentHandler.Instance.SetDirty(sectorGoal.Key);
                    }
                }

                // The pending id is cleared and a change is signalled whether the dialog returned
                // Ok or was cancelled.
                _editMetricGoalId = null;

                // Update on Rhino Change
                DocumentHandler.Instance.OnChange(_rhinoDoc);
            }
        }

        protected override string GetState()
        {
            var results = ChameleonPlugIn.Instance.CurrentAnalysisResult;
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;

            // Only sector calculations flagged valid are sent; invalid ones are dropped rather
            // than reported.
            var sectorResults = ChameleonPlugIn.Instance.CurrentSectorCalculations.Values
                .Where(o => o.IsValid)
                .Select(o => Serializers.ToJson(o))
                .ToList();

            var hasValidLicense = ChameleonPlugIn.Instance.HasValidLicense;

            // The two settings entries take their own property names as JSON keys. When no
            // analysis result exists yet, MetricsResults is an empty list rather than null.
            return JsonConvert.SerializeObject(new
            {
                HasValidLicense = hasValidLicense,
                MetricsMetadata = ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProjectMetrics
                    .Select(o => Serializers.ToJson(o)),
                MetricsResults = results == null ? new List<object>() :
                    results.MetricsResults
                        .OrderByDescending(o => o.Metric.CreatedAt)
                        .Select(o => Serializers.ToJson(o)),
                projectSettings.MetricsGoalSetting,
                projectSettings.MetricsHiddenSetting,
                SectorResults = sectorResults
            });
        }
    }
}
