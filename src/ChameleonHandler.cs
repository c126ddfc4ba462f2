/*
 * Singleton that listens to Rhino document, layer and transform events, marks the affected object
 * ids dirty and defers one recalculation to the next idle. On idle, OnChange splits the document
 * into sector curves and other objects. It recalculates the sectors, and redoes every known object
 * if any sector changed. It then recalculates the dirty objects through their layer's category.
 * Finally it runs Analyzer over the valid calculations, stores the result on the plugin, raises
 * AnalysisCompleted and exports.
 */
using Rhino.DocObjects;
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Rhino.DocObjects.Tables;
using Chameleon.ChameleonCategories;
using Chameleon.ChameleonObjects;
using Chameleon.Extensions;

namespace Chameleon
{
    internal class ChameleonHandler
    {

        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        static ChameleonHandler g_instance;
        public static ChameleonHandler Instance => g_instance ?? (g_instance = new ChameleonHandler());
        public ChameleonPlugIn PlugIn { get; private set; }
        /// <summary>
        /// Serial number of the document waiting for an idle recalculation, 0 when none; only the
        /// latest HookIdle caller is kept.
        /// </summary>
        static uint g_doc_runtime_serial_number = 0;


        /// <summary>
        /// Maps an object id to its needs-recalculation flag. Ids never marked by an event are
        /// absent and count as clean, and SetAllDirty only flips ids already present.
        /// </summary>
        private Dictionary<Guid, bool> _isDirty = new Dictionary<Guid, bool>();
        /// <summary>
        /// Start ticks of the last OnChange, read by AnalyzeDocument for its timing log.
        /// </summary>
        private long _timestamp = 0;
        /// <summary>
        /// Sector list from the previous run; a change in its count is how added or removed sectors
        /// are detected.
        /// </summary>
        private List<RhinoObject> _lastUsedSectors;

        /// <summary>
        /// Must run before any event arrives, because every handler reads PlugIn.
        /// </summary>
        public void Enable(ChameleonPlugIn plugin)
        {
            PlugIn = plugin;

            RhinoDoc.AddRhinoObject += OnAddRhinoObject;
            RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
            RhinoDoc.DeleteRhinoObject += OnDeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject += OnUndeleteRhinoObject;
            RhinoDoc.PurgeRhinoObject += OnPurgeRhinoObject;
            RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;

            RhinoDoc.BeforeTransformObjects += OnBeforeTransformObjects;
            RhinoDoc.LayerTableEvent += OnLayerTableEvent;

            RhinoDoc.EndOpenDocumentInitialViewUpdate += OnDocumentLoaded;
            RhinoDoc.CloseDocument += RhinoDoc_CloseDocument;
            RhinoDoc.NewDocument += RhinoDoc_NewDocument;
        }

        /// <summary>
        /// A new document has no file name, so the exporter is given no workbook path.
        /// </summary>
        private void RhinoDoc_NewDocument(object sender, Rhino.DocumentEventArgs e)
        {
            PlugIn.Exporter.OpenWorkBook(null);
        }

        public void OpenExcel(string fileName)
        {
            // The workbook sits next to the model, e.g. site.3dm maps to site.xlsx.
            PlugIn.Exporter.OpenWorkBook(System.IO.Path.ChangeExtension(fileName, "xlsx"));
        }

        private void RhinoDoc_CloseDocument(object sender, Rhino.DocumentEventArgs e)
        {
            PlugIn.OnDocumentClose();
        }

        private void OnLayerTableEvent(object sender, LayerTableEventArgs e)
        {
            // Deleting or restoring a layer can move objects into or out of categories, so
            // everything is recalculated; added or modified layers only update the layer handler.
            if (e.EventType == LayerTableEventType.Deleted || e.EventType == LayerTableEventType.Undeleted)
            {
                PlugIn.ChameleonLayersHandler.OnRhinoLayerChange(e.NewState);
                SetAllDirty();
                HookIdle(e.Document.RuntimeSerialNumber);
            }
            else if (e.EventType == LayerTableEventType.Added || e.EventType == LayerTableEventType.Modified)
            {
                PlugIn.ChameleonLayersHandler.OnRhinoLayerChange(e.NewState);
            }
        }

        private void OnDocumentLoaded(object sender, Rhino.DocumentOpenEventArgs e)
        {
            // A merge skips layer registration, opening the workbook and recalculation.
            if (e.Merge) return;
            foreach (var layer in e.Document.Layers)
            {
                PlugIn.ChameleonLayersHandler.OnRhinoLayerChange(layer);
            }
            OpenExcel(e.FileName);
            SetAllDirty();
            HookIdle(e.Document.RuntimeSerialNumber);
        }

        private void OnPurgeRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        private void OnUndeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        private void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {
            _isDirty[e.ObjectId] = true;
            HookIdle(e.Document.RuntimeSerialNumber);
        }

        public void OnAddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        public void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        public void OnModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs e)
        {
            // Only a layer change matters, because the category comes from the object's layer.
            if (e.NewAttributes.LayerIndex != e.OldAttributes.LayerIndex)
            {
                _isDirty[e.RhinoObject.Id] = true;
                HookIdle(e.RhinoObject.Document.RuntimeSerialNumber);
            }
        }

        public void OnBeforeTransformObjects(object sender, RhinoTransformObjectsEventArgs e)
        {
            // The guard protects the Objects[0] lookup below.
            if (e.ObjectCount == 0) return;
            foreach (var o in e.Objects)
            {
                IDisplayable conduitData = PlugIn.GetCurrentConduitData(o.Id);
                if (conduitData != null && !e.Transform.IsHeightBeingChanged())
                {
                    PlugIn.CurrentConduitData[o.Id].Transform(e.Transform);
                }

                // Cached display data and calculations are moved at once, so the view follows the
                // transform before the idle recalculation replaces them.
                var calculation = PlugIn.GetCurrentCalculation(o.Id);
                if (calculation != null)
                {
                    calculation.Transform(e.Transform);
                }

                _isDirty[o.Id] = true;
            }
            HookIdle(e.Objects[0].Document.RuntimeSerialNumber);
        }

        /// <summary>
        /// Recalculation is deferred to idle, so a burst of events, such as a multi-object edit, is
        /// handled in one pass.
        /// </summary>
        public void HookIdle(uint docRuntimeSerialNumber)
        {
            g_doc_runtime_serial_number = docRuntimeSerialNumber;
            RhinoApp.Idle += RhinoApp_Idle;
        }
        private void UnhookIdle()
        {
            g_doc_runtime_serial_number = 0;
            RhinoApp.Idle -= RhinoApp_Idle;
        }
        

        private void RhinoApp_Idle(object sender, EventArgs e)
        {
            // The document may have closed before idle, in which case nothing is recalculated.
            RhinoDoc rhinoDoc = RhinoDoc.FromRuntimeSerialNumber(g_doc_runtime_serial_number);
            if (rhinoDoc != null)
            {
                OnChange(rhinoDoc);
            }
            UnhookIdle(); // always unhook idle - in case of any public method called
        }

        public void SetAllDirty()
        {
            // Keys are copied first because assigning values while enumerating the live key
            // collection can invalidate the enumerator.
            foreach (Guid k in _isDirty.Keys.ToList())
                _isDirty[k] = true;
        }

        public void SetDirty(Guid objectId)
        {
            _isDirty[objectId] = true;
        }

        /// <summary>
        /// Renames in place in both the stored results and the cached Sector, then raises
        /// completion and export again without recalculating; CurrentAnalysisResult must already
        /// exist.
        /// </summary>
        public void RenameSector(Guid sectorObjectId, string name)
        {
            var calc = PlugIn.CurrentAnalysisResult.SectorResults.FirstOrDefault(o => o.SectorId == sectorObjectId);
            if(calc != null){
                calc.RenameSector(name);
            }
            if (PlugIn.CurrentObjectCalculations.ContainsKey(sectorObjectId))
            {
                ((Sector)PlugIn.CurrentObjectCalculations[sectorObjectId]).SectorName = name;
            }
            OnAnalysisCompleted(PlugIn.CurrentAnalysisResult);
        }

        private Dictionary<Guid, Sector> CalculateSectors(List<RhinoObject> sectors)
        {
            // Deleted sectors are no longer in the list and cannot show as dirty, so a count
            // change covers them, e.g. 3 sectors last run and 2 now.
            bool anySectorDirty = sectors.Any(o => _isDirty.ContainsKey(o.Id) && _isDirty[o.Id])
                || (_lastUsedSectors != null && _lastUsedSectors.Count != sectors.Count);
            if (anySectorDirty)
            {
                // Any sector change can alter which sector every other object falls in, so all
                // known objects are redone.
                SetAllDirty();
                foreach (var sector in sectors)
                {
                    _isDirty[sector.Id] = false;
                    PlugIn.ChameleonLayersHandler.SectorCategory.CalculateObject(sector, sectors, this.PlugIn);
                }
            }
            _lastUsedSectors = sectors;
            // Only sectors with a valid calculation are returned, keyed by their object id.
            return sectors.Where(o => PlugIn.GetCurrentCalculation(o.Id) != null && !PlugIn.GetCurrentCalculation(o.Id).IsInvalid)
                .ToDictionary(o => o.Id, p => (Sector)PlugIn.CurrentObjectCalculations[p.Id]);
        }

        private void CalculateObjects(List<RhinoObject> rhinoObjects, List<RhinoObject> sectors)
        {
            var dirtyObjects = rhinoObjects.Where(o => _isDirty.ContainsKey(o.Id) && _isDirty[o.Id]);
            foreach (var rhinoObject in dirtyObjects)
            {
                var layer = rhinoObject.GetLayer();
                var cat = PlugIn.ChameleonLayersHandler.GetChameleonCategory(layer.Id);

                // The flag is cleared before calculating, so an object is not retried until
                // another event marks it.
                _isDirty[rhinoObject.Id] = false;
                // Objects on non-category layers, or already deleted, get null entries, which drop
                // them from drawing and from AnalyzeDocument.
                if (cat == null || rhinoObject.IsDeleted)
                {
                    PlugIn.CurrentConduitData[rhinoObject.Id] = null;
                    PlugIn.CurrentObjectCalculations[rhinoObject.Id] = null;
                }
                else
                {
                    cat.CalculateObject(rhinoObject, sectors, PlugIn);
                }
            }
        }

        public void OnChange(RhinoDoc rhinoDoc)
        {
            if (!PlugIn.HasValidLicense) return;
            _timestamp = DateTime.Now.Ticks;

            // Ticks are 100 ns, so dividing by 10000 gives milliseconds, e.g. 2,500,000 ticks is
            // 250 ms.
            long debugTimestamp = DateTime.Now.Ticks;

            var sectorsLayerIndex = PlugIn.ChameleonLayersHandler.GetSectorLayerIndex();
            
            var allObjects = rhinoDoc.GetAllObjects();
            // Sectors are curves on the sector layer; other objects on that layer are neither
            // sectors nor analysed objects.
            var sectors = allObjects.Where(o => o.GetLayer().Index == sectorsLayerIndex && o.ObjectType == ObjectType.Curve).ToList();
            
            var objects = allObjects.Where(o => o.GetLayer().Index != sectorsLayerIndex).ToList();
            // Sectors go first: their recalculation can mark every object dirty, and objects take
            // their sector from these curves.
            var sectorCalculations = CalculateSectors(sectors);
            
            CalculateObjects(objects, sectors);

            rhinoDoc.Views.Redraw();
            AnalyzeDocument(rhinoDoc, objects, sectorCalculations);
            RhinoApp.WriteLine("Chameleon all tasks done in: {0} ms", (DateTime.Now.Ticks - debugTimestamp) / 10000);
        }

        public event AnalysisNotifyDelegate AnalysisCompleted;

        public void AnalyzeDocument(RhinoDoc rhinoDoc, List<RhinoObject> rhinoObjects, Dictionary<Guid, Sector> sectorCalculations)
        {
            // Only non-null, valid calculations reach the Analyzer.
            var chameleonObjects = rhinoObjects.Where(o => 
                    PlugIn.CurrentObjectCalculations.ContainsKey(o.Id) && 
                    PlugIn.CurrentObjectCalculations[o.Id] != null && 
                    !PlugIn.CurrentObjectCalculations[o.Id].IsInvalid)
                .Select(o => PlugIn.CurrentObjectCalculations[o.Id]).ToList();
            var analyzerResults = Analyzer.AnalyzeDocument(chameleonObjects, sectorCalculations);
            RhinoApp.WriteLine("Chameleon calculation done in: {0} ms", (DateTime.Now.Ticks - _timestamp) / 10000);

            PlugIn.CurrentAnalysisResult = analyzerResults;

            OnAnalysisCompleted(analyzerResults);
            rhinoDoc.Views.Redraw();

        }

        /// <summary>
        /// Subscribers are notified before the results are exported.
        /// </summary>
        protected virtual void OnAnalysisCompleted(AnalyzerResults analyzerResults)
        {
            // Raise event based on the delegate
            AnalysisCompleted?.Invoke(analyzerResults, PlugIn);
            PlugIn.Exporter.Export(analyzerResults);
        }
    }
}
