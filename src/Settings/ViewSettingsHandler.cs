/*
 * Exposes view toggles as properties backed by the plugin's persistent settings, and each getter
 * stores its default the first time it finds no value. Setters write the value and then notify the
 * plugin: display flags call OnConduitDisplayChange, opacity only asks for a redraw, and
 * OpenExcelOnLoad triggers nothing.
 */
using Chameleon.Extensions;

namespace Chameleon.Settings
{
    public class ViewSettingsHandler
    {
        /// <summary>
        /// All reads and writes go through this plugin's Settings, so the handler keeps no values
        /// of its own.
        /// </summary>
        ChameleonPlugIn _plugin;

        private readonly string _displayObjectInfo = "DisplayObjectInfo";
        private readonly string _displayTrees = "DisplayTrees";
        private readonly string _displayFloors = "DisplayFloors";
        private readonly string _floorOpacity = "FloorOpacity";
        private readonly string _displayErrors = "DisplayErrors";
        private readonly string _openExcelOnLoad = "OpenExcelOnLoad";

        public ViewSettingsHandler(ChameleonPlugIn plugIn)
        {
            _plugin = plugIn;
        }
        public bool DisplayObjectInfo
        {
            get => _plugin.Settings.GetOrSetBool(_displayObjectInfo, true);
            set
            {
                _plugin.Settings.SetBool(_displayObjectInfo, value);
                _plugin.OnConduitDisplayChange();
            }
        }
        public bool DisplayTrees
        {
            get => _plugin.Settings.GetOrSetBool(_displayTrees, true);
            set
            {
                _plugin.Settings.SetBool(_displayTrees, value);
                _plugin.OnConduitDisplayChange();
            }
        }
        public bool DisplayFloors
        {
            get => _plugin.Settings.GetOrSetBool(_displayFloors, true);
            set
            {
                _plugin.Settings.SetBool(_displayFloors, value);
                _plugin.OnConduitDisplayChange();
            }
        }
        public double FloorOpacity
        {
            // Defaults to 81 when unset; the setter redraws rather than signalling a conduit
            // display change as the flags do.
            get => _plugin.Settings.GetOrSetDouble(_floorOpacity, 81);
            set
            {
                _plugin.Settings.SetDouble(_floorOpacity, value);
                _plugin.Redraw(false);
            }
        }
        public bool DisplayErrors
        {
            get => _plugin.Settings.GetOrSetBool(_displayErrors, true);
            set
            {
                _plugin.Settings.SetBool(_displayErrors, value);
                _plugin.OnConduitDisplayChange();
            }
        }
        public bool OpenExcelOnLoad
        {
            // Defaults to false, and setting it only stores the value without any redraw or
            // notification.
            get => _plugin.Settings.GetOrSetBool(_openExcelOnLoad, false);
            set
            {
                _plugin.Settings.SetBool(_openExcelOnLoad, value);
            }
        }
    }
}
