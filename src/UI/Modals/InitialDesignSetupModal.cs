/*
 * Shows a resizable dialog whose entire content is a web view rendering the
 * "initialDesignSetupModal" page, fed with the web client's projects and accounts serialized to
 * JSON. The page reports back by navigating to URIs with the "action" scheme, which the
 * DocumentLoading handler intercepts. A "save" action carries the user's choices as a JSON "input"
 * query parameter, which is deserialized into InitialDesignSetupResult and returned with Ok. An
 * "openWeb" action opens a path on the web app in a browser and leaves the dialog open.
 */
using System;
using System.Linq;
using Chameleon.MainCalculator;
using Chameleon.WebAppClient;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;

using System.Web;



namespace Chameleon.UI.Modals
{
  public class InitialDesignSetupResult
  {
    /// <summary>
    /// These property names map the camelCase keys of the save payload's JSON onto the properties.
    /// </summary>
    [JsonProperty(PropertyName = "selectedProjectId")]
    public Guid? SelectedProjectId { get; set; }
    [JsonProperty(PropertyName = "createLayers")]
    public bool CreateLayers { get; set; }
    [JsonProperty(PropertyName = "doNotShowAgain")]
    public bool DoNotShowAgain { get; set; }
  }


  public class InitialDesignSetupModalResult
  {
    public DialogResult DialogResult { get; set; }
    public InitialDesignSetupResult DialogData { get; set; }
  }

  public class InitialDesignSetupModal : Dialog<InitialDesignSetupModalResult>
  {
    public InitialDesignSetupModal()
    {
      MinimumSize = new Size(450, 425);
      Padding = 0;
      Resizable = true;
      Title = "Initial design setup";

      WebView panelWebView = new WebView { };

      var doc = UiExtensions.GetWebViewContent("initialDesignSetupModal", new
      {
        projects = ChameleonPlugIn.Instance.WebAppClient.Projects.Select((o) => Serializers.ToJson(o)),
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
        // Cancelling keeps the web view on the loaded page instead of following the action URI.
        e.Cancel = true;
        // Uri.Segments keep their slashes, so they are stripped to compare and rejoin bare names.
        var path = e.Uri.Segments.Select((o) => o.Replace("/", "")).ToList();
        var first = path[0];
        var rest = path.Skip(1).ToList();

        if (first == "save")
        {
          var input = HttpUtility.ParseQueryString(e.Uri.Query).Get("input");
          InitialDesignSetupResult result = JsonConvert.DeserializeObject<InitialDesignSetupResult>(input);
          Close(new InitialDesignSetupModalResult { DialogResult = DialogResult.Ok, DialogData = result });
        }

        else if (first == "openWeb")
        {
          // For example, segments openWeb, projects and 5 give "projects/5"; the fragment is
          // appended separately because Segments exclude it.
          string webAppPath = string.Join("/", rest.ToArray());
          if (!String.IsNullOrEmpty(e.Uri.Fragment))
          {
            webAppPath += e.Uri.Fragment;
          }
          WebAppClient.WebAppClient.OpenBrowser(WebAppClient.WebAppClient.ChameleonWebUrl + webAppPath); 
        }
      }
    }
  }
}
