/*
 * Opens a resizable HTML dialog for editing one metric's goals, both a global goal and per-sector
 * goals, and returns them when the page saves. The constructor serializes the chosen metric, the
 * project's goal settings and every valid current sector calculation into the template. The
 * loading handler then turns the page's save action back into a MetricGoals object that it passes
 * to Close.
 */
using Chameleon.MainCalculator;
using Chameleon.Settings;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Chameleon.UI.Modals
{
    /// <summary>
    /// This is the shape the page's JSON must match on save. Nullable values let a goal be absent,
    /// and sector goals are keyed by Guid.
    /// </summary>
    public class MetricGoals
    {
        public Dictionary<Guid, double?> SectorSpecificGoals { get; set; }
        
        public double? MetricGlobalGoal { get; set; }
    }

    public class SectorsMetricsGoalsModalResult
    {
        public DialogResult DialogResult { get; set; }
        
        public MetricGoals MetricGoals { get; set; }
    }

    public class EditMetricGoalsModal : Dialog<SectorsMetricsGoalsModalResult>
    {
        public EditMetricGoalsModal(Guid metricId)
        {
            MinimumSize = new Size(300, 500);
            Padding = 0;
            Resizable = true;
            Title = "Edit metric goals";
            
            var panelWebView = new WebView();

            var documentSettingsHandler = ChameleonPlugIn.Instance.DocumentSettingsHandler;

            // Invalid sector calculations are left out, so the page only sees sectors with usable
            // results.
            var sectorsResults = ChameleonPlugIn.Instance.CurrentSectorCalculations.Values
                .Where(o => o.IsValid)
                .Select(o => Serializers.ToJson(o)).ToList();

            // If serialization or template building throws, the dialog still opens but shows a
            // plain message instead of the web view, so no save action can occur.
            try
            {
                string content = Chameleon.UI.UiExtensions.GetWebViewContent(
                    "metricGoalsModal",
                    new
                    {
                        metric = Serializers.ToJson(documentSettingsHandler.CurrentProjectMetrics.FirstOrDefault(o => o.Id == metricId)),
                        metricSettings = documentSettingsHandler.ProjectSettings.MetricsGoalSetting,
                        sectors = sectorsResults
                    }
                );

                panelWebView.DocumentLoading += PanelWebView_DocumentLoading;
                panelWebView.LoadHtml(content);

                Content = panelWebView;
            }
            catch (Exception serializeException)
            {
                var layout = new StackLayout();
                layout.Items.Add(new Label { Text = "Failed to open the view. Please, contact support." });
                Content = layout;
            }
        }

        
        
        void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                var command = e.Uri.Segments.ElementAt(0).Replace("/", "");

                // The goals arrive as JSON in the input query parameter. For example,
                // ?input={"MetricGlobalGoal":5} yields a global goal of 5 with SectorSpecificGoals
                // left null. No other command closes the dialog.
                if (command == "save")
                {
                    // Parse into a collection of key/value pairs
                    var queryString = System.Web.HttpUtility.ParseQueryString(e.Uri.Query);
                        
                    var jsonInput = queryString.Get("input");

                    MetricGoals result = Newtonsoft.Json.JsonConvert.DeserializeObject<MetricGoals>(jsonInput);
                    
                    Close(new SectorsMetricsGoalsModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        MetricGoals = result
                    });
                }
            }
        }
    }
}
