/*
 * One dialog class serves both copying the current version and creating a new one; the two differ
 * only in title, minimum size and HTML template. Both variants receive the selected version id and
 * every version serialized to JSON. Both return the page's save payload as a NewVersionResult.
 */
using Chameleon.DataObjects;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino;
using System;
using System.Linq;
using System.Web;

namespace Chameleon.UI.Modals
{
    public class NewVersionResult
    {
        /// <summary>
        /// Property names match the camelCase keys in the page's JSON input.
        /// </summary>
        [JsonProperty(PropertyName = "versionName")]
        public string VersionName { get; set; }

        [JsonProperty(PropertyName = "initializeLayers")]
        public bool InitializeLayers { get; set; }
    }

    public class NewVersionModalResult
    {
        public DialogResult DialogResult { get; set; }

        public NewVersionResult DialogData { get; set; }
    }

    public class NewVersionModal : Dialog<NewVersionModalResult>
    {
        /// <summary>
        /// The constructor is private, so these two factories are the only way to build the dialog.
        /// The copy variant has a shorter minimum height than the create variant.
        /// </summary>
        public static NewVersionModal GetCopyVersionModal()
        {
            return new NewVersionModal("Copy current version", new Size(450, 300), "copyVersionModal");
        }

        public static NewVersionModal GetCreateVersionModal()
        {
            return new NewVersionModal("Create new version", new Size(450, 425), "createVersionModal");
        }
    
        /// <summary>
        /// The selected version and the version list are read from the project settings at
        /// construction, so the page shows the versions as they were when the dialog was built.
        /// </summary>
        private NewVersionModal(string title, Size minSize, string htmlTemplate)
        {
            MinimumSize = minSize;
            Padding = 0;
            Resizable = true;
            Title = title;
            
            var panelWebView = new WebView();
            var content = Chameleon.UI.UiExtensions.GetWebViewContent(
                htmlTemplate,
                new
                {
                    selectedVersionId = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SelectedVersion.Id,
                    allVersions = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.Versions.Select(o => Serializers.ToJson(o))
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
                
                var uriSegments = e.Uri.Segments.Select(o => o.Replace("/", "")).ToList();
                var command = uriSegments[0];

                // Save is the only command handled. Its input query parameter holds JSON such as
                // {"versionName":"B","initializeLayers":true}, which deserializes to the name B
                // with InitializeLayers set to true.
                if (command == "save")
                {
                    // Parse into a collection of key/value pairs
                    var queryString = HttpUtility.ParseQueryString(e.Uri.Query);
                        
                    var jsonInput = queryString.Get("input");

                    NewVersionResult result = JsonConvert.DeserializeObject<NewVersionResult>(jsonInput);
                    
                    Close(new NewVersionModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        DialogData = result
                    });
                }
            }
        }
    }
}
