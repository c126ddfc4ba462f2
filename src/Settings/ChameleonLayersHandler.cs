/*
 * Caches the layers of the open document by Id and tracks the current layer. The cache is filled
 * at construction when a document is active, refilled after a non-merge open, cleared on close,
 * and updated on each layer table change. A change to the sectors layer or to any
 * category-assigned layer triggers a full recalculation. A change of current layer stores its Id
 * and raises OnLayerSelected.
 */
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.Settings
{
    public class ChameleonLayersHandler
    {
        public Guid SelectedLayerId;

        /// <summary>
        /// Entries are only added or replaced. A deleted layer keeps an entry holding its new
        /// state, and the dictionary is emptied only on document close.
        /// </summary>
        public Dictionary<Guid, Layer> LayersDict = new Dictionary<Guid, Layer>();

        public event LayerSelected OnLayerSelected;

        public ChameleonLayersHandler()
        {
            if (RhinoDoc.ActiveDoc != null)
            {
                CreateLayersDictionary(RhinoDoc.ActiveDoc);
            }

            // These are static Rhino events, so the handler stays subscribed for its whole
            // lifetime.
            RhinoDoc.LayerTableEvent += OnLayerTableEvent;
            RhinoDoc.EndOpenDocumentInitialViewUpdate += RhinoDoc_EndOpenDocumentInitialViewUpdate;
            RhinoDoc.CloseDocument += RhinoDoc_CloseDocument;
        }

        private void OnLayerTableEvent(object sender, LayerTableEventArgs e)
        {

            if (e.EventType == LayerTableEventType.Added ||
                e.EventType == LayerTableEventType.Deleted ||
                e.EventType == LayerTableEventType.Modified ||
                e.EventType == LayerTableEventType.Undeleted
            )
            {
                Layer layer = e.NewState;
                LayersDict[layer.Id] = layer;

                var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
                bool isSectorsLayer = projectSettings.SectorsLayerId == layer.Id;
                // CategoryLayerAssignment values are layer ids; a match on any assignment counts.
                bool isCategoryLayer = projectSettings.CategoryLayerAssignment.Any(o => o.Value == layer.Id);

                if (isSectorsLayer | isCategoryLayer)
                {
                    DocumentHandler.Instance.RecalculateAll(e.Document);
                }
            }

            if (e.EventType == LayerTableEventType.Current)
            {
                SelectedLayerId = e.NewState.Id;
                
                OnLayerSelected?.Invoke();
            }
        }

        private void RhinoDoc_EndOpenDocumentInitialViewUpdate(object sender, DocumentOpenEventArgs e)
        {

            // A merge into an already open document skips the rebuild; only a fresh open refills
            // the cache that CloseDocument emptied.
            if (e.Merge) return;

            CreateLayersDictionary(e.Document);

        }

        private void RhinoDoc_CloseDocument(object sender, DocumentEventArgs e)
        {
            LayersDict.Clear();
        }


        /// <summary>
        /// Adds or overwrites entries without clearing first, so any entries already present are
        /// kept.
        /// </summary>
        public void CreateLayersDictionary(RhinoDoc document)
        {
            foreach (var layer in document.Layers)
            {
                LayersDict[layer.Id] = layer;
            }
        }
    }
}
