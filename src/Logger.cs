using Rhino.PlugIns;
using Rhino;

namespace Chameleon
{
    /// <summary>
    /// Status output to the Rhino command line; every line carries the same "Chameleon.tools: "
    /// prefix so add-in messages stand out.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Logs to the Rhino command line if development mode.
        /// </summary>
        public static void Log(string message)
        {
            if (ChameleonPlugIn.Instance.PlugInSettingsHandler.IsDevelopment)
                RhinoApp.WriteLine("Chameleon.tools: " + message);
        }

        /// <summary>
        /// Writes regardless of development mode, for messages the user must always see.
        /// </summary>
        public static void LogToUser(string message)
        {
            RhinoApp.WriteLine($"Chameleon.tools: {message}");
        }
    }
}
