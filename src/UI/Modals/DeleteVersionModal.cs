/*
 * Shows a fixed-size confirmation dialog, rendered as an HTML view, that names the currently
 * selected version and reports whether the user confirmed deleting it and whether its layers
 * should go too. The page signals its choice by navigating to an action: URI, which the loading
 * handler intercepts instead of letting the web view follow it.
 */
using System;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino;

namespace Chameleon.UI.Modals
{
    public class DeleteVersionModalResult
    {
        public DialogResult DialogResult { get; set; }
        
        public bool DeleteLayers { get; set; }                                                  
    }
    
    public class DeleteVersionModal : Dialog<DeleteVersionModalResult>
    {
        public DeleteVersionModal()
        {
            MinimumSize = new Size(400, 200);
            Resizable = false;
            Title = "Delete version";

            var panelWebView = new WebView();
            var content = Chameleon.UI.UiExtensions.GetWebViewContent(
                "deleteVersionModal",
                new { versionName = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SelectedVersion.Name}
            );

            panelWebView.DocumentLoading += PanelWebView_DocumentLoading;
            panelWebView.LoadHtml(content);

            Content = panelWebView;
        }
        
        /// <summary>
        /// Only the confirmed command closes the dialog with a result. DeleteLayers is true only
        /// when the URL-decoded second segment is exactly "true", so other text such as "True"
        /// yields false.
        /// </summary>
        void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                var command = e.Uri.Segments.ElementAt(0).Replace("/", "");

                if (command == "confirmed")
                {
                    var deleteLayers = System.Web.HttpUtility.UrlDecode(e.Uri.Segments.ElementAt(1));
                    
                    Close(new DeleteVersionModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        DeleteLayers = deleteLayers == "true"
                    });
                }
            }
        }
    }
}
