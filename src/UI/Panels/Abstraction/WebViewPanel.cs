/*
 * Base for panels whose UI is an HTML page in a WebView, fed with a state string from the
 * subclass's GetState. A subclass calls InitializeLayout with its own handlers. The first
 * DocumentLoaded marks the panel initialized and pushes state into the page, and later
 * UpdateContent calls send fresh state through a script call. Navigation to action: URIs is
 * treated as messages from the page: a few common actions are handled here and the rest go to the
 * subclass handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.MainCalculator;
using Chameleon.Settings;
using Eto.Drawing;
using Eto.Forms;
using log4net;
using Rhino;
using Rhino.UI;

namespace Chameleon.UI.Panels.Abstraction
{
    public abstract class WebViewPanel : Panel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ChameleonPlugIn));

        private readonly string _htmlView;
        private WebView panelWebView;
        protected RhinoDoc _rhinoDoc;
        private bool _updateContentOnDocumentLoaded;
        /// <summary>
        /// Returns the page state as a string. It both renders the template and is passed to
        /// document.updateContent, so the two must agree on its format.
        /// </summary>
        protected abstract string GetState();

        /// <summary>
        /// Stays false until the first DocumentLoaded; before that, UpdateContent only logs a
        /// warning.
        /// </summary>
        private bool _isInitialized = false;


        public WebViewPanel(uint documentRuntimeSerialNumber, string htmlView)
        {
            _htmlView = htmlView;
            _rhinoDoc = RhinoDoc.FromRuntimeSerialNumber(documentRuntimeSerialNumber);
            log.Info($"{htmlView} panel initialized");
        }

        /// <summary>
        /// Must be called by the subclass, since the constructor builds no view. Until it runs, the
        /// panel has no content and UpdateContent cannot reach a page.
        /// </summary>
        protected void InitializeLayout(Action<string, List<string>> onDocumentLoading, Action onDocumentLoaded)
        {
            // Create the web browser control
            panelWebView = new WebView();

            panelWebView.DocumentLoaded += (sender, e) =>
            {
                if (!_isInitialized)
                {
                    _isInitialized = true;
                    UpdateContent();
                }

                // This is a one-shot refresh requested through UpdateContentOnDocumentLoaded. On
                // the very first load with the flag set, content is pushed twice.
                if (_updateContentOnDocumentLoaded)
                {
                    _updateContentOnDocumentLoaded = false;
                    UpdateContent();
                }
                
                // Failures in the subclass handler are logged and reported to the user instead of
                // propagating out of the WebView event.
                try
                {
                    onDocumentLoaded();
                }
                catch(Exception exception)
                {
                    log.Error($"DocumentLoaded event failed for {_htmlView}", exception);
                    RhinoConsoleLogger.LogToUser(
                        "Something went wrong witch Chameleon plug-in. Please report a bug on https://plugin-support.example"
                    );
                }
            };

            // Add navigation hooks
            panelWebView.DocumentLoading += (sender, e) =>
            {
                // Respond to JavaScript navigation that begins with "action:"
                if (e.Uri.Scheme == "action")
                {
                    // Cancel the navigation
                    e.Cancel = true;

                    // Get the action's contents (minus "action://")
                    var uriSegments = e.Uri.Segments.Select(o => o.Replace("/", "")).ToList();
                    // For example, segments "persistCollapsed/", "metrics/", "true" give
                    // actionType "persistCollapsed" and params ["metrics", "true"]. A fragment,
                    // with its leading #, becomes one extra last parameter.
                    var actionType = uriSegments[0];
                    
                    var actionParams = uriSegments.Skip(1).ToList();
                    if (!string.IsNullOrEmpty(e.Uri.Fragment)) actionParams.Add(e.Uri.Fragment);

                    if (actionType == "persistCollapsed")
                    {
                        var sectionName = actionParams[0];
                        var sectionCollapsed = bool.Parse(actionParams[1]);
                        
                        ChameleonPlugIn.Instance.PlugInSettingsHandler.UpdateCollapsedSections(sectionName, sectionCollapsed);
                    }
                    else if (actionType == "openWebApp")
                    {
                        var path = String.Join("/", actionParams.ToArray());
                        // openWebApp puts app/ before the joined path, while openWeb uses the path
                        // as is after the base URL.
                        WebAppClient.WebAppClient.OpenBrowser($"{WebAppClient.WebAppClient.ChameleonWebUrl}app/{path}");
                    }
                    else if (actionType == "openWeb")
                    {
                        var path = String.Join("/", actionParams.ToArray());
                        WebAppClient.WebAppClient.OpenBrowser($"{WebAppClient.WebAppClient.ChameleonWebUrl}{path}");
                    }
                    else
                    {
                        try
                        {
                            onDocumentLoading(actionType, actionParams);
                        }
                        catch (Exception exception)
                        {
                            log.Error($"DocumentLoading event failed for {_htmlView}", exception);
                            RhinoConsoleLogger.LogToUser(
                                "Something went wrong witch Chameleon plug-in. Please report a bug on https://plugin-support.example"
                            );
                        }
                    }
                }
            };
        
            // If GetState or template building throws, a static message replaces the web view and
            // nothing is loaded, so the panel never initializes.
            try{
                string content = Chameleon.UI.UiExtensions.GetWebViewContent(_htmlView, GetState());
                panelWebView.LoadHtml(content);

                Content = new StackLayout {
                    HorizontalContentAlignment = HorizontalAlignment.Stretch,
                    Items =
                    {
                        new StackLayoutItem(panelWebView, true)
                    }
                };
            } catch(Exception e) {
                Content = new StackLayout {
                    Padding = 10,
                    Items =
                    {
                        new StackLayoutItem(new Label { Text = "Panel failed to open.\nPlease, contact Chameleon support."})
                    }
                };
                log.Error($"DocumentLoading GetState failed for {_htmlView}", e);
            }
        }

        /// <summary>
        /// Sets a flag that the next DocumentLoaded consumes, for use when the page is about to
        /// reload.
        /// </summary>
        protected void UpdateContentOnDocumentLoaded()
        {
            _updateContentOnDocumentLoaded = true;
        }
        
        protected void RedrawViewsOnDocumentLoaded()
        {
            RhinoApp.Idle += RedrawDocumentViewsOnRhinoIddle;
        }

        /// <summary>
        /// Removes itself before redrawing, so each scheduling call yields one redraw on a later
        /// idle pass rather than a redraw on every idle.
        /// </summary>
        private void RedrawDocumentViewsOnRhinoIddle(object sender, EventArgs e)
        {
            RhinoApp.Idle -= RedrawDocumentViewsOnRhinoIddle;
            _rhinoDoc.Views.Redraw();
        }

        public void UpdateContent()
        {
            if (_isInitialized)
            {
                log.Info($"{_htmlView} panel content updated");

                // The state is passed as a JSON string literal, so quotes and escapes in names survive.
                string state = GetState();
                
                // Call the Javascript function in the web page
                panelWebView.ExecuteScript($"return document.updateContent({Newtonsoft.Json.JsonConvert.SerializeObject(state)});");
            }
            else
            {
                log.Warn($"{_htmlView} panel content not updated (not initialized)");
            }
        }

        public static void UpdatePanelsContent<T>(RhinoDoc doc) where T : WebViewPanel
        {
            // Null or disposed panels are skipped, so a document with no open panels of type T
            // gets no updates.
            T[] panels = Rhino.UI.Panels.GetPanels<T>(doc);
            foreach (var panel in panels)
                if (panel != null && !panel.IsDisposed) panel.UpdateContent();
        }
    }
}
