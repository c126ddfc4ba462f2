/*
 * Gives typed access to plugin-wide settings stored in the plugin's Settings dictionary under
 * fixed key strings. Most getters read through GetOrSet helpers with a default value, and setters
 * write the value back. The DisplayObjectInfo and ExcelExportEnabled setters also switch a live
 * component, the object info conduit or the exporter. Collapsed UI sections are held in memory as
 * a dictionary and saved as a Json string every time they change.
 */
using Chameleon.Extensions;
using Newtonsoft.Json;
using Rhino.ApplicationSettings;
using Rhino.PlugIns;
using System.Collections.Generic;

namespace Chameleon.Settings
{
    public class PluginSettingsHandler
    {

        #region PluginSettings

        /// <summary>
        /// The key names each value is stored under; renaming one means a value saved under the old
        /// key is no longer read.
        /// </summary>
        private readonly string _displayObjectInfo = "DisplayObjectInfo";
        private readonly string _displayFloors = "DisplayFloors";
        private readonly string _floorOpacity = "FloorOpacity";
        private readonly string _displayErrors = "DisplayErrors";
        private readonly string _openExcelOnLoad = "OpenExcelOnLoad";
        private readonly string _groupResultsByFunction = "GroupResultsByFunction";
        private readonly string _excelExportEnabled = "ExcelExportEnabled";
        private readonly string _collapsedSections = "CollapsedSections";
        private readonly string _isDevelopment = "IsDevelopment";
        private readonly string _lastDismissedVersion = "LastDismissedVersion";
        private readonly string _isFirstLoad = "IsFirstLoad";
        private readonly string _openDesignInitModal = "OpenDesignInitModal";
        private readonly string _webAppUrl = "WebAppUrl";


        /// <summary>
        /// Holds only sections whose state is true, because UpdateCollapsedSections removes a key
        /// when it is set to false.
        /// </summary>
        public Dictionary<string, bool> CollapsedSections;


        public PluginSettingsHandler()
        {
            // When the key is absent, the dictionary starts empty. A stored Json "null" is handled
            // by the next line, while malformed Json makes DeserializeObject throw out of the
            // constructor.
            if (ChameleonPlugIn.Instance.Settings.TryGetString(_collapsedSections, out string collapsedSections))
            {
                CollapsedSections = JsonConvert.DeserializeObject<Dictionary<string, bool>>(collapsedSections);
            }

            // Covers both the missing key and a stored Json null.
            if (CollapsedSections == null) CollapsedSections = new Dictionary<string, bool>();
        }


        public bool DisplayObjectInfo
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_displayObjectInfo, true);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_displayObjectInfo, value);
                // Also applies the value to the object info conduit at once, not only to the
                // stored setting.
                ChameleonPlugIn.Instance.ObjectInfoConduit.Enabled = value;
            }
        }

        public bool DisplayFloors
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_displayFloors, true);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_displayFloors, value);
            }
        }
        public double FloorOpacity
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetDouble(_floorOpacity, 81);
            }
            set
            {
                // The value is stored as given, with no clamping or range check.
                ChameleonPlugIn.Instance.Settings.SetDouble(_floorOpacity, value);
            }
        }

        public bool DisplayErrors
        {
            get
            {          
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_displayErrors, true);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_displayErrors, value);
            }
        }

        public bool ExcelExportEnabled
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_excelExportEnabled, false);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_excelExportEnabled, value);
                // Keeps the exporter's Enabled flag matching the stored setting.
                ChameleonPlugIn.Instance.Exporter.Enabled = value;
            }
        }

        public string WebAppUrl
        {
            get
            {
                // Read-only here. When nothing is stored, the default comes from
                // WebAppClient.DefaultWebUrl.
                return ChameleonPlugIn.Instance.Settings.GetOrSetString(_webAppUrl, WebAppClient.WebAppClient.DefaultWebUrl);
            }
        }

        public bool OpenExcelOnLoad
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_openExcelOnLoad, false);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_openExcelOnLoad, value);
            }
        }

        public bool GroupResultsByFunction
        {
            get
            {
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_groupResultsByFunction, false);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_groupResultsByFunction, value);
            }
        }

        /// <summary>
        /// Has no setter. Returns false when the key is absent or TryGetBool fails, and never
        /// supplies a default through GetOrSet.
        /// </summary>
        public bool IsDevelopment
        {
            get
            {
                if (ChameleonPlugIn.Instance.Settings.TryGetBool(_isDevelopment, out bool isDevelopment))
                {
                    return isDevelopment;
                }
                return false;
            }
        }

        public string LastDismissedVersion
        {
            get
            {
                // The default is null, so this reads null until a version has been stored.
                return ChameleonPlugIn.Instance.Settings.GetOrSetString(_lastDismissedVersion, null);
            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetString(_lastDismissedVersion, value);

            }
        }

        public bool IsFirstLoad
        {
            get
            {
                // Defaults to true when nothing is stored yet.
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_isFirstLoad, true);

            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_isFirstLoad, value);

            }
        }

        public bool OpenDesignInitModal
        {
            get
            {
                // Defaults to true when nothing is stored yet.
                return ChameleonPlugIn.Instance.Settings.GetOrSetBool(_openDesignInitModal, true);

            }
            set
            {
                ChameleonPlugIn.Instance.Settings.SetBool(_openDesignInitModal, value);

            }
        }

        /// <summary>
        /// Example: ("metrics", true) stores "metrics": true, and a later ("metrics", false)
        /// removes the key. On every call the whole dictionary is serialized again and saved, for
        /// example as {"metrics":true}.
        /// </summary>
        public void UpdateCollapsedSections(string key, bool state)
        {
            if (state)
            {
                CollapsedSections[key] = state;
            }
            else
            {
                CollapsedSections.Remove(key);
            }
            ChameleonPlugIn.Instance.Settings.SetString(_collapsedSections, JsonConvert.SerializeObject(CollapsedSections));
        }

        #endregion



    }
}
