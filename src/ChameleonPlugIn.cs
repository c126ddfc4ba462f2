/*
 * OnLoad builds the handlers, the web client, the exporter and the conduits, registers five panels
 * and sets the licence state. Results for single objects, sectors and display sit in three
 * dictionaries keyed by id. Closing a document or starting a new one empties them and puts an
 * empty overall result in place. Each change of the overall result raises AnalysisCalculated for
 * listeners. WriteDocument stores the settings in a versioned dictionary on every save and saves
 * the exporter, and ReadDocument restores the settings unless the file is being imported.
 */
using System;
using System.Collections.Generic;
using Chameleon.Conduits;
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.MainCalculator;
using Chameleon.Settings;
using Chameleon.UI.Panels;
using Rhino;
using Rhino.Collections;
using Rhino.FileIO;
using Rhino.PlugIns;
using Rhino.UI;

namespace Chameleon
{
    /// <summary>
    /// The plug-in Rhino loads. It builds the handlers, keeps the current analysis results and stores the
    /// project, its settings and metrics in the document.
    /// </summary>
    public class ChameleonPlugIn : PlugIn
    {
        /// <summary>
        /// Set by the constructor, so it points at the most recently constructed plug-in; other
        /// code reaches the handlers through it, as InitExcelWorkbook does for
        /// PlugInSettingsHandler.
        /// </summary>
        public static ChameleonPlugIn Instance { get; private set; }

        public PluginSettingsHandler PlugInSettingsHandler { get; private set; }
        public ViewSettingsHandler ViewSettingsHandler { get; private set; }
        public ChameleonLayersHandler ChameleonLayersHandler { get; private set; }
        public DocumentSettingsHandler DocumentSettingsHandler { get; private set; }
        public ViewPanelsSelectionHandler ViewPanelsSelectionHandler { get; private set; }
        public WebAppClient.WebAppClient WebAppClient { get; private set; }
        public ChameleonExporter Exporter { get; private set; }
        public ObjectInfoConduit ObjectInfoConduit { get; private set; }
        private ObjectVisualizationsConduit _objectVisualizationsConduit;

        /// <summary>
        /// All three are keyed by object id; the Get methods below return null for an id that has
        /// no entry, and ClearDocumentState empties every one.
        /// </summary>
        public Dictionary<Guid, ObjectCalculationResult> CurrentObjectCalculations { get; } = new Dictionary<Guid, ObjectCalculationResult>();
        public Dictionary<Guid, SectorCalculationResult> CurrentSectorCalculations { get; } = new Dictionary<Guid, SectorCalculationResult>();
        public Dictionary<Guid, IDisplayable> CurrentConduitData { get; } = new Dictionary<Guid, IDisplayable>();

        // Never null: panels read the totals as soon as they are built.
        public AnalyzerResults CurrentAnalysisResult { get; private set; } = new AnalyzerResults();

        /// <summary>
        /// Raised by SetCurrentAnalysis after the result is replaced, including the empty result
        /// put in place when a document closes or a new one starts.
        /// </summary>
        public event AnalysisCalculatedDelegate AnalysisCalculated;
        public event LicenseChangedDelegate LicenseChanged;

        // Set only from the host's licence service.
        private bool _hasValidLicense;
        public bool HasValidLicense => _hasValidLicense;

        // Version 1: the settings are written with their design versions (DocumentSettingsHandler.ReadFromDictionary).
        private const int DocumentDataVersion = 1;

        public ChameleonPlugIn()
        {
            Instance = this;
        }

        /// <summary>
        /// PluginSettingsHandler has to be built first, because WebAppClient and the exporter take
        /// their URL and export flag from it. DownloadWebAppData blocks, so loading waits on the
        /// web request, whose timeout is 15 s.
        /// </summary>
        protected override LoadReturnCode OnLoad(ref string errorMessage)
        {
            // The plug-in's loggers write to the console.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(ChameleonPlugIn).Assembly));
            PlugInSettingsHandler = new PluginSettingsHandler();
            ViewSettingsHandler = new ViewSettingsHandler(this);
            ChameleonLayersHandler = new ChameleonLayersHandler();
            DocumentSettingsHandler = new DocumentSettingsHandler();
            ViewPanelsSelectionHandler = new ViewPanelsSelectionHandler();
            WebAppClient = new WebAppClient.WebAppClient(PlugInSettingsHandler.WebAppUrl);
            WebAppClient.DownloadWebAppData();
            Exporter = new ChameleonExporter();
            Exporter.Enabled = PlugInSettingsHandler.ExcelExportEnabled;
            ObjectInfoConduit = new ObjectInfoConduit();
            _objectVisualizationsConduit = new ObjectVisualizationsConduit();
            DocumentHandler.Instance.Init(this);

            // Closing only clears the results; a new document also drops the current project, so
            // it starts with none.
            RhinoDoc.CloseDocument += (sender, e) => ClearDocumentState();
            RhinoDoc.NewDocument += (sender, e) =>
            {
                ClearDocumentState();
                DocumentSettingsHandler.CurrentProject = null;
            };

            Panels.RegisterPanel(this, typeof(ChameleonSettingsPanel), "Chameleon", Properties.Resources.logo);
            Panels.RegisterPanel(this, typeof(MetricsPanel), "Chameleon metrics", Properties.Resources.stats);
            Panels.RegisterPanel(this, typeof(AreaDistributionPanel), "Chameleon area distribution", Properties.Resources.areaDistribution);
            Panels.RegisterPanel(this, typeof(ObjectCalculationsPanel), "Chameleon object calculations", Properties.Resources.objectInfo);
            Panels.RegisterPanel(this, typeof(ChameleonPanel), "Chameleon tools", Properties.Resources.chameleon_logo);

            SetLicense(GetLicense());
            return LoadReturnCode.Success;
        }

        /// <summary>
        /// _hasValidLicense starts false, so at load LicenseChanged fires only when a valid licence
        /// is found; a call with an unchanged value raises nothing.
        /// </summary>
        private void SetLicense(bool hasValidLicense)
        {
            if (_hasValidLicense == hasValidLicense) return;
            _hasValidLicense = hasValidLicense;
            LicenseChanged?.Invoke();
        }

        private void ClearDocumentState()
        {
            CurrentObjectCalculations.Clear();
            CurrentSectorCalculations.Clear();
            CurrentConduitData.Clear();
            // An empty result rather than null keeps CurrentAnalysisResult non-null, and through
            // AnalysisCalculated it tells listeners that the totals are now empty.
            SetCurrentAnalysis(new AnalyzerResults());
        }

        public ObjectCalculationResult GetCurrentObjectCalculation(Guid id) =>
            CurrentObjectCalculations.TryGetValue(id, out var result) ? result : null;

        public SectorCalculationResult GetCurrentSectorCalculation(Guid id) =>
            CurrentSectorCalculations.TryGetValue(id, out var result) ? result : null;

        public IDisplayable GetCurrentConduitData(Guid id) =>
            CurrentConduitData.TryGetValue(id, out var result) ? result : null;

        public void SetCurrentAnalysis(AnalyzerResults results)
        {
            CurrentAnalysisResult = results;
            AnalysisCalculated?.Invoke();
        }

        public void OnConduitDisplayChange() => Redraw(false);

        /// <summary>
        /// With no active document, the null-conditional call skips the redraw.
        /// </summary>
        public void Redraw(bool recalculate) => RhinoDoc.ActiveDoc?.Views.Redraw();

        /// <summary>
        /// Returning true makes Rhino call WriteDocument on every save, even when none of the
        /// plug-in's data has changed.
        /// </summary>
        protected override bool ShouldCallWriteDocument(FileWriteOptions options) => true;

        protected override void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
        {
            var dictionary = new ArchivableDictionary(DocumentDataVersion, "Chameleon");
            DocumentSettingsHandler.WriteToDictionary(dictionary);
            archive.WriteDictionary(dictionary);
            // The exporter is saved with each document save, after the settings are in the
            // archive.
            Exporter.Save();
        }

        protected override void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
        {
            // The dictionary is read before the import check, so the archive is read the same way
            // in both cases; on an import or a reference import the settings are dropped and the
            // open document keeps its own.
            var dictionary = archive.ReadDictionary();
            if (options.ImportMode || options.ImportReferenceMode) return;
            DocumentSettingsHandler.ReadFromDictionary(dictionary);
        }
    }
}
