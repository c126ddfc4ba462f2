/*
 * Fetches the web app's data in one request for a JSON document and converts its object functions,
 * accounts, projects and metrics into the plug-in's own types. The public lists are replaced only
 * after all four are converted. The base URL is static and set by the constructor, so every
 * instance shares the one given last. Success or failure shows in DataDownloaded and
 * DataDownloadError, and OnDataDownloadFinished fires after either outcome. OpenBrowser opens a
 * page through the shell and reports a failure to the user instead of throwing.
 */
using Chameleon.DataObjects;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectFunctions;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;

namespace Chameleon.WebAppClient
{
    public class WebAppClient
    {
        public const string DefaultWebUrl = "http://127.0.0.1:8750/";
        public const string DataPath = "api/v1/data";

        public static string ChameleonWebUrl { get; private set; } = DefaultWebUrl;

        public List<Project> Projects { get; private set; } = new List<Project>();
        public List<Metric> Metrics { get; private set; } = new List<Metric>();
        public List<Team> Accounts { get; private set; } = new List<Team>();
        public List<ObjectFunction> ObjectFunctions { get; private set; } = new List<ObjectFunction>();
        public string CurrentPlugInVersionNumber { get; private set; }
        public bool DataDownloaded { get; private set; }
        public string DataDownloadError { get; private set; }
        public DateTime? LastDataUpdate { get; private set; }

        public event DataDownloadFinishedDelegate OnDataDownloadFinished;

        public WebAppClient(string webUrl)
        {
            // Trailing slashes are trimmed and exactly one is added back, so DataPath appends
            // cleanly whether the setting ended in none, one or several; null or empty gives
            // DefaultWebUrl.
            ChameleonWebUrl = string.IsNullOrEmpty(webUrl) ? DefaultWebUrl : webUrl.TrimEnd('/') + "/";
        }

        // Synchronous (the settings panel reads the lists right after); on failure the lists stay as they were.
        public void DownloadWebAppData()
        {
            var url = ChameleonWebUrl + DataPath;
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                // In milliseconds: 15000 gives up after 15 s without a response.
                request.Timeout = 15000;
                string json;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    json = reader.ReadToEnd();

                var data = JsonConvert.DeserializeObject<DataResponseV1>(json);
                // Object functions and accounts are converted first because each Project is built
                // with both lists; a null list in the JSON throws inside Select and ends in the
                // catch.
                var objectFunctions = data.ObjectFunctions.Select(o => new ObjectFunction(o)).ToList();
                var accounts = data.Accounts.Select(o => new Team(o)).ToList();
                var projects = data.Projects.Select(o => new Project(o, objectFunctions, accounts)).ToList();
                var metrics = data.Metrics.Select(o => new Metric(o)).ToList();

                ObjectFunctions = objectFunctions;
                Accounts = accounts;
                Projects = projects;
                Metrics = metrics;
                CurrentPlugInVersionNumber = data.CurrentPlugInVersionNumber;
                DataDownloaded = true;
                DataDownloadError = null;
                LastDataUpdate = DateTime.Now;
            }
            catch (Exception e)
            {
                // Only the flags change on failure; LastDataUpdate keeps the time of the last
                // success.
                DataDownloaded = false;
                DataDownloadError = $"Web app data could not be loaded from {url}: {e.Message}";
            }
            // Raised after both outcomes, on the thread that called the download.
            OnDataDownloadFinished?.Invoke();
        }

        public static void OpenBrowser(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                RhinoConsoleLogger.LogToUser($"Could not open {url}: {e.Message}");
            }
        }
    }
}
