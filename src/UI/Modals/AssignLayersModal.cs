/*
 * Shows a resizable web-view dialog for assigning layers and returns the chosen assignment to the
 * caller. The constructor reads the sectors layer id, the current project and the existing
 * category-layer assignment from the plugin's document settings, serializes them with the given
 * layers into the page content, and loads it. The page answers by navigating to an action URI. The
 * loading handler intercepts it, reads JSON from the query and closes the dialog with an Ok result
 * carrying both values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Chameleon.Settings;
using ChameleonRhino;
using ChameleonRhino.UI;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.UI;

namespace Chameleon.UI.Modals
{
    /// <summary>
    /// Shape of the JSON the page sends back. It has no DialogResult; the handler adds Ok when it
    /// copies these two values into AssignLayersModalResult.
    /// </summary>
    public class AssignLayersResult
    {
        public Guid? SectorsLayerId { get; set; }

        public Dictionary<Guid, Guid> CategoryLayerAssignment { get; set; }
    }

    public class AssignLayersModalResult
    {
        public DialogResult DialogResult { get; set; }

        public Guid? SectorsLayerId { get; set; }

        public Dictionary<Guid, Guid> CategoryLayerAssignment { get; set; }
    }

    public class AssignLayersModal : Dialog<AssignLayersModalResult>
    {
        public AssignLayersModal(List<Layer> assignableLayers)
        {
            MinimumSize = new Size(350, 625);
            Padding = 0;
            Resizable = true;
            Title = "Assign layers";
            var webView = new WebView();
            var settingsHandler = ChameleonPlugIn.Instance.DocumentSettingsHandler;
            var content = UiExtensions.GetWebViewContent("assignLayersModal",
                new
                {
                    sectorsLayerId = settingsHandler.ProjectSettings.SectorsLayerId,
                    metric = settingsHandler.CurrentProject.ToJson(),
                    categoryLayerAssignment = settingsHandler.ProjectSettings.CategoryLayerAssignment,
                    assignableLayers = assignableLayers.ToJson()
                }
            );
            webView.DocumentLoading += PanelWebView_DocumentLoading;
            webView.LoadHtml(content);
            Content = webView;
        }

        private void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            // Only action-scheme navigations are handled, and anything else loads normally. Action
            // navigations are cancelled so the page stays in place, and actions other than save
            // leave the dialog open.
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                var resultAction = e.Uri.Segments.ElementAt(0).Replace("/", "");
                if (resultAction == "save")
                {
                    var data = HttpUtility.ParseQueryString(e.Uri.Query).Get("input");
                    var result = JsonConvert.DeserializeObject<AssignLayersResult>(data);
                    Close(new AssignLayersModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        CategoryLayerAssignment = result.CategoryLayerAssignment,
                        SectorsLayerId = result.SectorsLayerId
                    });
                }
            }
        }
    }
}
