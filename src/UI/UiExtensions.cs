/*
 * Builds the HTML for a web view by reading a named file from the htmlViews folder beside the
 * plug-in assembly and replacing its placeholders with serialized state, collapsed-section
 * settings, the panel background color and a production flag. The object overload serializes the
 * state to JSON first and logs any failure before rethrowing it.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using Newtonsoft.Json;
using Rhino.ApplicationSettings;

namespace Chameleon.UI
{
	public static class UiExtensions
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ChameleonPlugIn));

		public static string GetWebViewContent(string viewName, object rhinoState)
		{
			try
			{
				var jsonRhinoState = JsonConvert.SerializeObject(rhinoState);
				return GetWebViewContent(viewName, jsonRhinoState);
			}
			catch(Exception eX)
			{
				log.Error($"Failed to load {viewName} view", eX);
				throw eX;
			}
		}

		public static string GetWebViewContent(string viewName, string rhinoState)
		{
			var pluginDirectoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// ReadAllText throws when the file is missing; an empty file is only reported to the
			// user and still processed.
			var viewContent = File.ReadAllText(Path.Combine(pluginDirectoryPath, "htmlViews", viewName + ".html"));

			if(string.IsNullOrEmpty(viewContent)) RhinoConsoleLogger.LogToUser($"Failed to load chameleon {viewName} view");

			// Each placeholder is plain text replacement, so rhinoState is inserted raw and must
			// already be JSON text.
			return viewContent
				.Replace("RHINO_STATE_PLACEHOLDER", rhinoState)
				.Replace("RHINO_COLLAPSED_SECTIONS_PLACEHOLDER", JsonConvert.SerializeObject(ChameleonPlugIn.Instance.PlugInSettingsHandler.CollapsedSections))
				.Replace("RHINO_WINDOW_COLOR_PLACEHOLDER", System.Drawing.ColorTranslator.ToHtml(AppearanceSettings.GetPaintColor(PaintColor.PanelBackground)))
				.Replace("RHINO_IS_PRODUCTION_PLACEHOLDER", "true");
		}
	}
}
