/*
 * Shows a small HTML dialog for renaming the selected version, seeded with its id and the full
 * version list, and returns the new name when the page sends its save action. The file also
 * declares EditMetricsModalResult, which pairs a dialog result with a map from Guid to bool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Eto.Drawing;
using Eto.Forms;
using Rhino;

namespace Chameleon.UI.Modals
{
    public class RenameVersionModalResult
    {
        public DialogResult DialogResult { get; set; }
        
        public string Name { get; set; }
    }
    
    public class RenameVersionModal : Dialog<RenameVersionModalResult>
    {
        public RenameVersionModal()
        {
            MinimumSize = new Size(250, 200);
            Resizable = true;
            Title = "Rename version";

            var panelWebView = new WebView();
            var content = Chameleon.UI.UiExtensions.GetWebViewContent(
                "renameVersionModal",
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
        
        /// <summary>
        /// Any action other than save is swallowed: navigation is cancelled and the dialog stays
        /// open.
        /// </summary>
        void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
        {
            if (e.Uri.Scheme == "action")
            {
                e.Cancel = true;
                var command = e.Uri.Segments.ElementAt(0).Replace("/", "");

                if (command == "save")
                {
                    // The new name is the URL-decoded second path segment, so a segment
                    // "Option%20B" becomes "Option B". No trimming or validation happens here.
                    var designVersionName = System.Web.HttpUtility.UrlDecode(e.Uri.Segments.ElementAt(1));
                        
                    Close(new RenameVersionModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        Name = designVersionName
                    });
                }
            }
        }
    }

    public class EditMetricsModalResult
    {
        public DialogResult DialogResult { get; set; }
        
        public Dictionary<Guid, bool> HidenMetricsSetting { get; set; }
    }
}
