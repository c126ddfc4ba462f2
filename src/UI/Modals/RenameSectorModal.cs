/*
 * Shows a small web-view dialog for renaming a sector. The page receives the sector's id plus the
 * name and Rhino object id of every current sector calculation. The dialog closes with Ok and the
 * new name when the page navigates to an action URI.
 */
using System.Linq;
using System.Web;
using ChameleonRhino.UI;
using Eto.Drawing;
using Eto.Forms;

namespace Chameleon.UI.Modals
{
    public class RenameSectorModalResult
    {
        public DialogResult DialogResult { get; set; }

        public string Name { get; set; }
    }

    public class RenameSectorModal : Dialog<RenameSectorModalResult>
    {
        public RenameSectorModal(System.Guid sectorId)
        {
            MinimumSize = new Size(250, 200);
            Resizable = true;
            Title = "Rename sector";
            var webView = new WebView();

            var html = UiExtensions.GetWebViewContent("renameSectorModal",
                new
                {
                    sectorId,
                    sectors = ChameleonPlugIn.Instance.CurrentSectorCalculations.Values
                        .Select(o => new {sectorName = o.Name, rhinoObjectId = o.RhinoObjectId })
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
                // The first path segment keeps its trailing slash, as in save/, so the slash is
                // stripped before comparing.
                var resultAction = e.Uri.Segments.ElementAt(0).Replace("/", "");
                if (resultAction == "save")
                {
                    // The new name is the second path segment, URL-decoded. For a path of
                    // save/New%20Name this gives New Name.
                    var data = HttpUtility.UrlDecode(e.Uri.Segments.ElementAt(1));
                    Close(new RenameSectorModalResult
                    {
                        DialogResult = DialogResult.Ok,
                        Name = data
                    });
                }
            }
        }
    }
}
