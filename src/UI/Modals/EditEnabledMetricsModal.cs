/*
 * Shows a web-view dialog listing the current project's metrics together with their hidden
 * settings, and returns the edited result when the page asks to save. The page saves by navigating
 * to an action URI whose input query value holds JSON.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;
using ChameleonRhino.UI;
using Eto.Drawing;
using Eto.Forms;

namespace Chameleon.UI.Modals
{
    public class EditEnabledMetricsModal : Dialog<EditMetricsModalResult>
    {
        public EditEnabledMetricsModal()
        {
            MinimumSize = new Size(300, 500);
            Padding = 0;
            Resizable = true;
            Title = "Edit enabled metrics";
            var webView = new WebView();
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            var html = UiExtensions.GetWebViewContent("enabledMetricsModal",
                new
                {
                    metrics = ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProjectMetrics.Select(o => o.ToJson()),
                    hiddenSettings = projectSettings.MetricsHiddenSetting
                }
            );
            webView.DocumentLoading += PanelWebView_DocumentLoading;
            webView.LoadHtml(html);
            Content = webView;
        }


        private void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                var resultAction = e.Uri.Segments.ElementAt(0).Replace("/", "");
                if (resultAction == "save")
                {
                    var data = HttpUtility.ParseQueryString(e.Uri.Query).Get("input");
                    // The JSON is deserialized straight into the dialog's result type and passed
                    // to Close as is, so every returned value comes from the page and nothing is
                    // added here.
                    var result = JsonConvert.DeserializeObject<EditMetricsModalResult>(data);
                    Close(result);
                }
            }
        }
    }
}
