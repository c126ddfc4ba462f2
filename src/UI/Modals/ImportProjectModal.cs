/*
 * Presents an HTML dialog for choosing which web-app project to link to the document, listing the
 * client's projects and accounts alongside the current project, and returns the choice when the
 * page saves. The page talks back through action: URIs. Save carries a JSON payload that becomes
 * an ImportProjectResult, while openWeb opens a browser page without closing the dialog. The
 * isInitialDesignSetup flag is only forwarded to the template.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Chameleon.DataObjects;
using Chameleon.MainCalculator;
using Eto.Drawing;
using Eto.Forms;
using log4net;
using Newtonsoft.Json;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Chameleon.UI.Modals
{
    /// <summary>
    /// JSON names are camelCase to match the page's payload. SelectedProjectId is nullable, so a
    /// save without a chosen project still deserializes.
    /// </summary>
    public class ImportProjectResult
    {
        [JsonProperty(PropertyName = "selectedProjectId")]
        public Guid? SelectedProjectId { get; set; }

        [JsonProperty(PropertyName = "createLayers")]
        public bool CreateLayers { get; set; }
        
        [JsonProperty(PropertyName = "doNotShowAgain")]
        public bool DoNotShowAgain { get; set; }
    }

    public class ImportProjectModalResult
    {
        public DialogResult DialogResult { get; set; }
        public ImportProjectResult DialogData { get; set; }
    }

    public class ImportProjectModal : Dialog<ImportProjectModalResult>
    {
        public ImportProjectModal(bool isInitialDesignSetup = false)
        {
            MinimumSize = new Size(450, 425);
            Padding = 0;
            Resizable = true;

            var panelWebView = new WebView();
            
            var project = ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject;
            // A null current project means nothing is linked yet, so the title reads as a first
            // import rather than a switch.
            Title = project == null ? "Import project" : "Import different project";
            
            var content = Chameleon.UI.UiExtensions.GetWebViewContent(
                "importProjectModal",
                new
                {
                    projects = ChameleonPlugIn.Instance.WebAppClient.Projects.Select(o => Serializers.ToJson(o)),
                    accounts = ChameleonPlugIn.Instance.WebAppClient.Accounts.Select(o => Serializers.ToJson(o)),
                    project = Serializers.ToJson(project),
                    isInitialDesignSetup
                }
            );

            panelWebView.DocumentLoading += PanelWebView_DocumentLoading;
            panelWebView.LoadHtml(content);

            Content = panelWebView;
        }
        
        void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                // Every segment has its slashes stripped, so segments "openWeb/", "docs/", "start"
                // become "openWeb", "docs", "start".
                var uriSegments = e.Uri.Segments.Select(o => o.Replace("/", "")).ToList();
                var command = uriSegments[0];

                if (command == "save")
                {
                    // Parse into a collection of key/value pairs
                    var queryString = System.Web.HttpUtility.ParseQueryString(e.Uri.Query);
                        
                    var jsonInput = queryString.Get("input");

                    ImportProjectResult result = Newtonsoft.Json.JsonConvert.DeserializeObject<ImportProjectResult>(jsonInput);
                    
                    Close(new ImportProjectModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        DialogData = result
                    });
                } else if (command == "openWeb")
                {
                    // The remaining segments are rejoined with slashes, and the fragment, which
                    // includes its leading #, is appended. For example, "docs/start" plus "#faq"
                    // gives "docs/start#faq". The result goes directly after the base web URL with
                    // no separator added.
                    var path = String.Join("/", uriSegments.Skip(1).ToList());
                    
                    if (!string.IsNullOrEmpty(e.Uri.Fragment))
                    {
                        path += e.Uri.Fragment;
                    }
                    
                    WebAppClient.WebAppClient.OpenBrowser($"{WebAppClient.WebAppClient.ChameleonWebUrl}{path}");
                }
            }
        }
    }
}
