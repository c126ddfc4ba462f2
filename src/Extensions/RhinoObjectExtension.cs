/*
 * Extensions over Rhino objects, documents, layers, transforms and curves. Per-object data lives
 * in the geometry's UserDictionary: a display name created on first read, and metric goal
 * overrides stored as a JSON map from metric Guid to value that is rewritten as a whole on each
 * change. Layer helpers skip deleted layers and either reuse a matching layer or add one under a
 * free numbered name. Transform checks classify non-similarity scaling as vertical or planar, and
 * curves are turned to a set winding.
 */
using Newtonsoft.Json;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.Extensions
{
    public static class RhinoObjectExtension
    {
        private static readonly string _chameleonName = "ChameleonName";
        private static readonly string _metricsGoalsOverride = "MetricsGoalsOverride";

        public static Layer GetLayer(this RhinoObject rhinoObject)
        {
            // The object's layer index is looked up in its own document's layer table.
            return rhinoObject.Document.Layers[rhinoObject.Attributes.LayerIndex];
        }

        public static string GetChameleonName(this RhinoObject rhinoObject)
        {
            // Missing names are created and stored on first read, so every later call returns the
            // same value.
            if (!rhinoObject.Geometry.UserDictionary.ContainsKey(_chameleonName))
            {
                string id = rhinoObject.Id.ToString();
                string[] parts = id.Split('-');
                // Uses the first group of the Guid, e.g. id 1a2b3c4d-… gives "Sector_1a2b3c4d".
                string firstPart = parts.Length > 0 ? parts[0] : id;
                rhinoObject.Geometry.UserDictionary.Set(_chameleonName, $"Sector_{firstPart}");
            }

            return (string)rhinoObject.Geometry.UserDictionary[_chameleonName];
        }

        public static void SetChameleonName(this RhinoObject rhinoObject, string value)
        {
            rhinoObject.Geometry.UserDictionary.Set(_chameleonName, value);
        }

        public static Dictionary<Guid, double> GetMetricsOverrides(this RhinoObject rhinoObject)
        {
            // With no stored overrides, returns an empty map; each call deserializes a new map, so
            // edits to it are kept only if written back through UpdateMetricsOverrides.
            if (!rhinoObject.Geometry.UserDictionary.ContainsKey(_metricsGoalsOverride))
                return new Dictionary<Guid, double>();

            var json = (string)rhinoObject.Geometry.UserDictionary[_metricsGoalsOverride];

            return JsonConvert.DeserializeObject<Dictionary<Guid, double>>(json, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None
            });
        }

        public static void UpdateMetricsOverrides(this RhinoObject rhinoObject, Guid metricId, double? goalOverride)
        {
            var metricsOverrides = rhinoObject.GetMetricsOverrides();

            // A value sets or replaces the override for that metric; null removes it, and removing
            // a missing key changes nothing.
            if (goalOverride.HasValue)
                metricsOverrides[metricId] = goalOverride.Value;
            else
                metricsOverrides.Remove(metricId);

            var json = Newtonsoft.Json.JsonConvert.SerializeObject(metricsOverrides, Newtonsoft.Json.Formatting.Indented,
                new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            
            rhinoObject.Geometry.UserDictionary.Set(_metricsGoalsOverride, json);
        }

        public static List<RhinoObject> GetAllObjects(this RhinoDoc rhinoDoc)
        {
            // Includes hidden objects but not deleted ones.
            return rhinoDoc.Objects.FindByFilter(new ObjectEnumeratorSettings
            {
                HiddenObjects = true,
                DeletedObjects = false
            }).ToList();
        }

        public static List<Layer> GetAllLayers(this RhinoDoc rhinoDoc)
        {
            return rhinoDoc.Layers.Where(o => !o.IsDeleted).ToList();
        }

        public static Layer GetOrCreateLayer(this RhinoDoc rhinoDoc, Layer layer)
        {
            if (!string.IsNullOrEmpty(layer.Name))
            {
                // Reuses a non-deleted layer only if both name and parent match; a layer with an
                // empty name is always added as new.
                var existingLayer = rhinoDoc.Layers.FirstOrDefault(l => !l.IsDeleted && l.Name == layer.Name && l.ParentLayerId == layer.ParentLayerId);

                if (existingLayer != null)
                    return existingLayer;
            }

            var layerIdx = rhinoDoc.Layers.Add(layer);
            return rhinoDoc.Layers.FindIndex(layerIdx);
        }

        public static string GetLayerNameWithIterator(this RhinoDoc doc, string name)
        {
            // Tries name, name_1 … name_19 and returns the first full path not in use, e.g.
            // "Zones" taken and "Zones_1" free gives "Zones_1"; returns null when all 20 are
            // taken. A same-named child layer has a longer full path, so it does not block the
            // name.
            for (int i = 0; i < 20; i++)
            {
                var parts = new List<string> { name };
                if (i > 0) parts.Add(i.ToString());

                var text = string.Join("_", parts);

                var layerIndex = doc.Layers.FindByFullPath(text, -1);
                if (layerIndex == -1) return text;
            }
            return null;
        }

        public static Layer CreateLayerWithNameIterator(this RhinoDoc doc, string name)
        {
            var text = doc.GetLayerNameWithIterator(name);
            // Returns null, adding nothing, when no free name was found.
            if (string.IsNullOrEmpty(text)) return null;

            var layerTable = doc.Layers;
            var layerIndex = layerTable.Add(new Layer { Name = text });
            return doc.Layers[layerIndex];
        }


        public static bool IsHeightBeingChanged(this Transform transform)
        {
            // Only non-similarity transforms count; X and Y scale and M33 must be 1, while M22 and
            // the other entries are not checked, so a Z-only scale returns true.
            if (transform.SimilarityType != TransformSimilarityType.NotSimilarity) return false;
            return transform.M00 == 1 && transform.M11 == 1 && transform.M33 == 1;

        }


        public static bool IsXYDimensionBeingChanged(this Transform transform)
        {
            if (transform.SimilarityType != TransformSimilarityType.NotSimilarity) return false;

            // Z scale must stay 1 while X or Y changes, e.g. scaling by 2 along X only returns
            // true.
            if (transform.M22 != 1 || transform.M33 != 1)
                return false;

            return transform.M00 != 1 || transform.M11 != 1;
        }

        public static void NormalizeDirection(this Curve curve)
        {
            // Only a counter-clockwise result triggers a reverse, so other results leave the curve
            // unchanged.
            if (curve.ClosedCurveOrientation() == CurveOrientation.CounterClockwise)
                curve.Reverse();
        }
    }
}
