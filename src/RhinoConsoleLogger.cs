/*
 * Writes messages to the Rhino command line with a "Chameleon.tools: " prefix; Log prints only in
 * development mode, while LogToUser always prints.
 */
using log4net;

namespace Chameleon
{
    public static class RhinoConsoleLogger
    {

        public static void Log(string message) {
            if (ChameleonPlugIn.Instance.PlugInSettingsHandler.IsDevelopment) {
                Rhino.RhinoApp.WriteLine($"Chameleon.tools: {message}");
            }
        }

        public static void LogToUser(string message) {
            Rhino.RhinoApp.WriteLine($"Chameleon.tools: {message}");
        }
    }
}
