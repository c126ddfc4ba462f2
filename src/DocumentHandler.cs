/*
 * Keeps the plugin's per-object analysis in step with the open Rhino document. Rhino document
 * events mark the affected object ids dirty and schedule one pass on the next idle tick. That pass
 * recomputes dirty sector curves first, drops results for sectors that left the sectors layer, and
 * then recomputes dirty model objects. It then ties each model object to the sector that contains
 * its center, and publishes the combined metrics to the plugin. All state is shared through the
 * dirty map and the plugin's conduit and calculation dictionaries, which are keyed by object id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using log4net;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Chameleon
{
    internal class DocumentHandler
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ChameleonPlugIn));
        private static DocumentHandler g_instance;

        /// <summary>
        /// Lazily created singleton; Init must run on it before any event fires, because the
        /// handlers dereference PlugIn.
        /// </summary>
        public static DocumentHandler Instance => g_instance ?? (g_instance = new DocumentHandler());

        /// <summary>
        /// Dirty flags by object id. Entries are set to false after recalculation but never
        /// removed, so a key's presence only means the object was seen once.
        /// </summary>
        private Dictionary<Guid, bool> _isDirty = new Dictionary<Guid, bool>();

        public DocumentHandler()
        {
        }

        public ChameleonPlugIn PlugIn { get; private set; }

        /// <summary>
        /// Subscribes to the static RhinoDoc events. Each handler only flags ids and defers the
        /// real work to idle time, so a burst of edits costs one recalculation.
        /// </summary>
        public void Init(ChameleonPlugIn plugin)
        {
            PlugIn = plugin;
            RhinoDoc.AddRhinoObject += OnAddRhinoObject;
            RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
            RhinoDoc.DeleteRhinoObject += OnDeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject += OnUndeleteRhinoObject;
            RhinoDoc.PurgeRhinoObject += OnPurgeRhinoObject;
            RhinoDoc.ModifyObjectAttributes += OnModifyObjectAttributes;
            RhinoDoc.BeforeTransformObjects += OnBeforeTransformObjects;
            RhinoDoc.EndOpenDocumentInitialViewUpdate += OnDocumentLoaded;
        }

        public void RecalculateAll(RhinoDoc doc)
        {
            // SetAllDirty only flips ids already in the map; objects never seen by any event stay
            // unflagged.
            SetAllDirty();
            HookIdle(doc.RuntimeSerialNumber);
        }

        private void OnDocumentLoaded(object sender, DocumentOpenEventArgs e)
        {
            // A merge imports into the current document, and its new objects already arrive
            // through AddRhinoObject, so only a real open triggers a full recalculation.
            if (e.Merge) return;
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

        private void OnAddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        private void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            // Deleted objects are flagged too, so that CalculateObjects or
            // CleanSectorsCalculations can clear their stale results on the next pass.
            _isDirty[e.TheObject.Id] = true;
            HookIdle(e.TheObject.Document.RuntimeSerialNumber);
        }

        private void OnModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs e)
        {
            // Only a layer change matters here, because the layer decides both the object's
            // category and whether it counts as a sector.
            if (e.NewAttributes.LayerIndex != e.OldAttributes.LayerIndex)
            {
                _isDirty[e.RhinoObject.Id] = true;
                HookIdle(e.RhinoObject.Document.RuntimeSerialNumber);
            }
        }

        private void OnBeforeTransformObjects(object sender, RhinoTransformObjectsEventArgs e)
        {
            // Guards the later e.Objects[0] lookup, which supplies the document's serial number.
            if (e.ObjectCount == 0) return;
            foreach (RhinoObject rhinoObject in e.Objects)
            {
                IDisplayable currentData = PlugIn.GetCurrentConduitData(rhinoObject.Id);
                // Existing display data is moved with the transform so the drawing follows the
                // object until the idle recalculation replaces it; transforms that change height
                // are left to that recalculation.
                if (currentData != null && !e.Transform.IsHeightBeingChanged())
                {
                    PlugIn.CurrentConduitData[rhinoObject.Id].Transform(e.Transform);
                }

                _isDirty[rhinoObject.Id] = true;
            }

            HookIdle(e.Objects[0].Document.RuntimeSerialNumber);
        }

        private static uint g_doc_runtime_serial_number;

        public void HookIdle(uint docRuntimeSerialNumber)
        {
            // Only one serial number is kept, so when events from several documents arrive before
            // idle, the last one decides which document is recalculated.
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
            // Resolving by serial number returns null if the document was closed before idle; the
            // recalculation is then skipped.
            RhinoDoc rhinoDoc = RhinoDoc.FromRuntimeSerialNumber(g_doc_runtime_serial_number);
            if (rhinoDoc != null)
            {
                try
                {
                    OnChange(rhinoDoc); 
                }
                catch (Exception ex)
                {
                    // Failures are logged rather than rethrown so an exception does not escape the
                    // Idle event.
                    log.Error("DocumentHandler OnChange failed", ex);
                }
            }

            // Unhooks unconditionally, so each scheduled recalculation runs once per idle tick,
            // whether or not it succeeded.
            UnhookIdle();
        }

        public void SetAllDirty()
        {
            foreach (Guid g in _isDirty.Keys.ToList()) _isDirty[g] = true;
        }

        public void SetDirty(Guid objectId)
        {
            _isDirty[objectId] = true;
        }

        /// <summary>
        /// Takes the first valid sector whose curve contains the object's bounding-box center in
        /// the world XY plane, with a 0.01 tolerance; a center on the boundary counts. If no sector
        /// matches, SectorId becomes Guid.Empty. When sectors overlap, the winner depends on
        /// dictionary enumeration order.
        /// </summary>
        private void AssignSector(List<Guid> rhinoObjectIds)
        {
            foreach (Guid rhinoObjectId in rhinoObjectIds)
            {
                // Objects whose calculation was nulled (no category or deleted) are skipped, since
                // the indexer below would fail on them.
                if (ChameleonPlugIn.Instance.GetCurrentObjectCalculation(rhinoObjectId) == null) continue;
                
                SectorCalculationResult sector = ChameleonPlugIn.Instance.CurrentSectorCalculations.Values.FirstOrDefault(sectorResult =>
                {
                    if (!sectorResult.IsValid) return false;
                    PointContainment sectorTest = sectorResult.Curve.Contains(
                        ChameleonPlugIn.Instance.GetCurrentObjectCalculation(rhinoObjectId).CenterPoint, Plane.WorldXY, 0.01);
                    return sectorTest == PointContainment.Inside || sectorTest == PointContainment.Coincident;
                });

                ChameleonPlugIn.Instance.CurrentObjectCalculations[rhinoObjectId].SectorId = sector?.RhinoObjectId ?? Guid.Empty;
            }
        }

        private bool CalculateSectors(List<RhinoObject> sectors)
        {
            // Clearing each flag here is what tells CleanSectorsCalculations that the sector still
            // lives on the sectors layer.
            List<RhinoObject> dirtySectors = sectors.Where(o => _isDirty.ContainsKey(o.Id) && _isDirty[o.Id]).ToList();

            foreach (RhinoObject sector in dirtySectors)
            {
                _isDirty[sector.Id] = false;
                BoundingBox bbox = sector.Geometry.GetBoundingBox(true);

                // Height is the bounding box's Z extent; for example, Min.Z 2 and Max.Z 5 give 3.
                var currentSectorCalculation = new SectorCalculationResult
                {
                    RhinoObjectId = sector.Id,
                    CenterPoint = bbox.Center,
                    OriginalObjectHeight = bbox.Max.Z - bbox.Min.Z,
                    Name = sector.GetChameleonName(),
                    MetricsGoalsOverride = sector.GetMetricsOverrides()
                };

                try
                {
                    RhinoObjectEvaluator.EnsureIsClosedPlanarCurve(sector);
                    currentSectorCalculation.Area = RhinoObjectEvaluator.ParseRhinoAreaObject(sector).Area;
                    currentSectorCalculation.Curve = ((Curve) sector.Geometry).ToNurbsCurve();
                    // A valid sector draws nothing of its own, so any earlier error marker is
                    // removed.
                    PlugIn.CurrentConduitData[sector.Id] = null;
                }
                catch (Exception)
                {
                    // Any exception from validation, area parsing or the Curve cast leaves the
                    // result stored without a Curve and marked invalid, plus an error box in the
                    // viewport.
                    currentSectorCalculation.Error = "Sector must be planar curve";
                    PlugIn.CurrentConduitData[sector.Id] = new ErrorConduitObject(sector.Geometry.GetBoundingBox(true));
                }

                PlugIn.CurrentSectorCalculations[sector.Id] = currentSectorCalculation;
            }

            
            // True when at least one sector was recomputed, which forces every model object to be
            // reassigned.
            return dirtySectors.Any();
        }

        /// <summary>
        /// Runs after CalculateSectors. Any sector still flagged was not among the current sector
        /// objects, meaning it was deleted or moved off the sectors layer, so its result is
        /// dropped; its flag stays, so CalculateObjects evaluates a moved one as a model object.
        /// </summary>
        private bool CleanSectorsCalculations()
        {
            List<SectorCalculationResult> dirtySectors = ChameleonPlugIn.Instance.CurrentSectorCalculations.Values
                .Where(sector => _isDirty.ContainsKey(sector.RhinoObjectId) && _isDirty[sector.RhinoObjectId]).ToList();

            foreach (SectorCalculationResult dirtySector in dirtySectors)
            {
                ChameleonPlugIn.Instance.CurrentSectorCalculations.Remove(dirtySector.RhinoObjectId);
            }

            return dirtySectors.Any();
        }

        private void CalculateObjects(List<RhinoObject> rhinoObjects, bool calculateSector)
        {
            // Only flagged objects are recomputed, and the flag is cleared before evaluation, so a
            // failing object is not retried until it changes again.
            List<RhinoObject> dirtyObjects =
                rhinoObjects.Where(o => _isDirty.ContainsKey(o.Id) && _isDirty[o.Id]).ToList();

            foreach (RhinoObject rhinoObject in dirtyObjects)
            {
                _isDirty[rhinoObject.Id] = false;
                Layer layer = rhinoObject.GetLayer();
                CategoryBase objectCategory = PlugIn.DocumentSettingsHandler.GetLayerObjectCategory(layer.Id);
                // Objects on layers without a category, or deleted ones, have both entries nulled
                // so they drop out of display and results.
                if (objectCategory == null || rhinoObject.IsDeleted)
                {
                    PlugIn.CurrentConduitData[rhinoObject.Id] = null;
                    PlugIn.CurrentObjectCalculations[rhinoObject.Id] = null;
                    continue;
                }

                BoundingBox bbox = rhinoObject.Geometry.GetBoundingBox(true);
                var currentObjectCalculation = new ObjectCalculationResult
                {
                    RhinoObjectId = rhinoObject.Id,
                    ObjectCategoryId = objectCategory.Id,
                    LayerColor = layer.Color,
                    CenterPoint = bbox.Center,
                    OriginalObjectHeight = bbox.Max.Z - bbox.Min.Z
                };
                // The category evaluator fills currentObjectCalculation in place and returns what
                // the conduit should draw.
                try
                {
                    IDisplayable conduitObject = objectCategory.EvaluateObject(rhinoObject, currentObjectCalculation);
                    PlugIn.CurrentConduitData[rhinoObject.Id] = conduitObject;
                    PlugIn.CurrentObjectCalculations[rhinoObject.Id] = currentObjectCalculation;
                }
                catch (Exception ex)
                {
                    // A failed evaluation is still stored with its message, so it shows up in the
                    // results instead of silently disappearing.
                    currentObjectCalculation.Error = ex.Message;
                    PlugIn.CurrentObjectCalculations[rhinoObject.Id] = currentObjectCalculation;
                    PlugIn.CurrentConduitData[rhinoObject.Id] = new ErrorConduitObject(bbox);
                }
            }

            // When sectors changed, OnChange reassigns all model objects instead, so doing it here
            // would repeat the work.
            if (calculateSector)
                AssignSector(dirtyObjects.Select(o => o.Id).ToList());
        }


        public void OnChange(RhinoDoc rhinoDoc)
        {
            // Without a valid license nothing is recalculated and all dirty flags stay set for a
            // later pass.
            if (!PlugIn.HasValidLicense) return;

            long ticks = DateTime.Now.Ticks;


            Guid? sectorsLayerId = PlugIn.DocumentSettingsHandler.ProjectSettings.SectorsLayerId;
            List<RhinoObject> allObjects = rhinoDoc.GetAllObjects();
            // With no sectors layer set, the null never equals a layer id, so every object is
            // treated as a model object.
            List<RhinoObject> sectorObjects = allObjects.Where(o => o.GetLayer().Id == sectorsLayerId).ToList();
            List<RhinoObject> modelObjects = allObjects.Where(o => o.GetLayer().Id != sectorsLayerId).ToList();

            // Order matters: CalculateSectors clears flags on live sectors, and only then can the
            // cleanup treat the flags that remain as removed sectors.
            bool sectorChanges = CalculateSectors(sectorObjects);
            bool sectorCleanedItems = CleanSectorsCalculations();


            bool hasSectorsModified = sectorChanges || sectorCleanedItems;
            

            // A sector that moved off the sectors layer keeps its flag through cleanup, so this
            // call evaluates it as an ordinary model object.
            CalculateObjects(modelObjects, !hasSectorsModified);
            if (hasSectorsModified)
                AssignSector(modelObjects.Select(o => o.Id).ToList());

            // Results are gathered from the current objects, so results left behind by deleted ids
            // are not included.
            List<ObjectCalculationResult> objectCalculations = modelObjects.Select(o => PlugIn.GetCurrentObjectCalculation(o.Id)).Where(o => o != null).ToList(); 
            List<SectorCalculationResult> sectorCalculations = sectorObjects.Select(o => PlugIn.GetCurrentSectorCalculation(o.Id)).Where(o => o != null).ToList();
            

            rhinoDoc.Views.Redraw();

            AnalyzerResults results = new AnalyzerResults();
            foreach (SectorCalculationResult sectorCalculation in sectorCalculations)
                results.AddSectorToResults(sectorCalculation);
            foreach (ObjectCalculationResult objectCalculation in objectCalculations)
                results.AddToResults(objectCalculation);
            results.CalculateMetrics();
            ChameleonPlugIn.Instance.SetCurrentAnalysis(results);

            // A tick is 100 ns, so dividing by 10000 gives milliseconds; for example, 25,000,000
            // ticks print as 2500 ms.
            RhinoConsoleLogger.Log($"Calculated in: {(DateTime.Now.Ticks - ticks) / 10000} ms");
        }
    }
}
