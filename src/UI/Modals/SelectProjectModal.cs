/*
 * Shows a resizable dialog hosting a web view that renders the "selectProjectModal" page with the
 * current project, the available projects and the accounts as JSON. When the page navigates to an
 * "action" URI, the navigation is cancelled, and a "save" action closes the dialog with Ok. Other
 * actions are ignored.
 */
using System;
using System.Linq;
using Chameleon.MainCalculator;
using Newtonsoft.Json;
using Eto.Forms;
using Eto.Drawing;
using Chameleon.WebAppClient;

namespace Chameleon.UI.Modals
{
  public class SelectProjectModalResult
  {
    public DialogResult DialogResult { get; set; }
    public Guid ProjectId { get; set; }
  }

  public class SelectProjectModal : Dialog<SelectProjectModalResult>
  {
    public SelectProjectModal()
    {
      MinimumSize = new Size(350, 375);
      Padding = 0;
      Resizable = true;

      Title = "Select project";

      WebView panelWebView = new WebView { };

      var doc = UiExtensions.GetWebViewContent("selectProjectModal", new
      {
        currentProject = Serializers.ToJson(ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject),
        availableProjects = ChameleonPlugIn.Instance.WebAppClient.Projects.Select((o) => Serializers.ToJson(o)),
        accounts = ChameleonPlugIn.Instance.WebAppClient.Accounts.Select((o) => Serializers.ToJson(o))
      });
      panelWebView.DocumentLoading += PanelWebView_DocumentLoading;
      panelWebView.LoadHtml(doc);
      Content = panelWebView;
    }

    void PanelWebView_DocumentLoading(object sender, WebViewLoadingEventArgs e)
    {
      if (e.Uri.Scheme == "action")
      {
        e.Cancel = true;
        var first = e.Uri.Segments.ElementAt(0).Replace("/", "");
        if (first == "save")
        {
          // The project id comes from the second path segment; Guid.Parse throws if that segment
          // is not a GUID.
          Close(new SelectProjectModalResult { DialogResult = DialogResult.Ok, ProjectId = Guid.Parse(e.Uri.Segments.ElementAt(1)) });
        }
      }
    }
  }
}
