/*
 * Builds, copies, deletes and shows or hides the Rhino layer tree that holds each design version
 * of a project. InitializeLayers creates a version's top layer with Sectors, Buildings, Areas and
 * Points branches below it, then records the resulting layer ids on the version. CopyVersionLayers
 * clones another version's tree and objects into a fresh top layer for the selected version,
 * rebuilding its sector and category mappings as it goes. Deletion and visibility work over the
 * layer ids each version reports as relevant, and most methods read the selected version and
 * version list from the plugin's shared project settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;
using Chameleon.WebAppClient;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;

namespace Chameleon.Extensions
{
    public static class RhinoDocExtensions
    {
        /// <summary>
        /// Makes one white layer per object function under parentLayerId, and under it one layer
        /// per category in the group, coloured with the function's colour. Each category id is
        /// mapped to its layer id in result; Dictionary.Add throws ArgumentException if that
        /// category id is already present, for example when the same category appears twice.
        /// </summary>
        private static void AddLayersForCategories(RhinoDoc doc, IGrouping<ObjectFunction,SimpleCategory> categoryGroup, Guid parentLayerId, Dictionary<Guid, Guid> result)
        {
            var groupLayer = doc.GetOrCreateLayer(new Layer()
            {
                Name = categoryGroup.Key.Name,
                ParentLayerId = parentLayerId,
                Color = Color.White
            });

            foreach (var simpleCategory in categoryGroup)
            {
                var categoryLayer = doc.GetOrCreateLayer(new Layer()
                {
                    Name = simpleCategory.Name,
                    ParentLayerId = groupLayer.Id,
                    Color = categoryGroup.Key.Color
                });

                result.Add(simpleCategory.Id, categoryLayer.Id);
            }
        }

        /// <summary>
        /// Lays out the selected version's layer tree for the project and stores the layer ids on
        /// that version. The tree is: version layer, then Sectors, Buildings (function groups, plus
        /// Mixed-use for composed categories), Areas and Points, where a branch is only created
        /// when it has categories. The version's CategoryLayerAssignment is replaced with a new
        /// map, not merged with the old one.
        /// </summary>
        public static void InitializeLayers(this RhinoDoc doc, Project project, bool selectSectorsLayer = false, bool forceCreateVersionLayer = false)
        {
            var version = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SelectedVersion;
            Layer versionLayer = null;

            // forceCreateVersionLayer asks CreateLayerWithNameIterator for a new top layer;
            // otherwise the stored VersionLayerId is reused, or a layer named after the version is
            // fetched or created when no id is stored.
            if (forceCreateVersionLayer)
            {
                versionLayer = doc.CreateLayerWithNameIterator(version.Name);
                if (versionLayer == null)
                {
                    RhinoConsoleLogger.LogToUser("Failed to initialize layers. Try to create & assign layers manualy");
                    return;
                }
            }
            else
            {
                versionLayer = version.VersionLayerId.HasValue ? doc.Layers.FindId(version.VersionLayerId.Value) : doc.GetOrCreateLayer(new Layer() { Name = version.Name });
                // A stored id that no longer resolves gives null here; returning early leaves the
                // version's existing layer ids and assignments untouched.
                if (versionLayer == null)
                {
                    RhinoConsoleLogger.LogToUser("Failed to initialize layers. Version's topmost layer is probably hidden or was deleted");
                    return;
                }
            }

            var sectorLayer = doc.GetOrCreateLayer(new Layer()
            {
                Name = "Sectors",
                Color = Color.Black,
                ParentLayerId = versionLayer.Id
            });

            if (selectSectorsLayer)
                doc.Layers.SetCurrentLayerIndex(sectorLayer.Index, true);

            Dictionary<Guid, Guid> categoryLayerAssignment = new Dictionary<Guid, Guid>();

            var buildingCategories = project.SimpleCategories.Where(o => o.ObjectFunction.Type == ObjectDimension.Building);
            var areaCategories = project.SimpleCategories.Where(o => o.ObjectFunction.Type == ObjectDimension.Area);
            var pointCategories = project.SimpleCategories.Where(o => o.ObjectFunction.Type == ObjectDimension.Point);

            // Composed categories also force the Buildings branch, because their Mixed-use layer
            // hangs under it even when there are no simple building categories.
            if (buildingCategories.Any() || project.ComposedCategories.Any())
            {
                var buildingParentLayer = doc.GetOrCreateLayer(new Layer()
                {
                    Name = "Buildings",
                    Color = Color.White,
                    ParentLayerId = versionLayer.Id
                });

                var buildingsGroupedByFunction = buildingCategories.GroupBy(o=>o.ObjectFunction);
                foreach (var group in buildingsGroupedByFunction)
                {
                    AddLayersForCategories(doc, group, buildingParentLayer.Id, categoryLayerAssignment);
                }

                if (project.ComposedCategories.Any())
                {
                    var mixedLayer = doc.GetOrCreateLayer(new Layer()
                    {
                        Name = "Mixed-use",
                        Color = Color.Black,
                        ParentLayerId = buildingParentLayer.Id
                    });

                    foreach (var category in project.ComposedCategories)
                    {
                        var catLayer = doc.GetOrCreateLayer(new Layer()
                        {
                            Name = category.Name,
                            Color = Color.Black,
                            ParentLayerId = mixedLayer.Id
                        });

                        // Composed and simple category ids share this one dictionary, so an id
                        // seen twice makes Add throw.
                        categoryLayerAssignment.Add(category.Id, catLayer.Id);
                    }
                }
            }

            if (areaCategories.Any())
            {
                var areaParentLayer = doc.GetOrCreateLayer(new Layer()
                {
                    Name = "Areas",
                    Color = Color.White,
                    ParentLayerId = versionLayer.Id
                });

                var areaGroupedByFunction = areaCategories.GroupBy(o => o.ObjectFunction);
                foreach (var group in areaGroupedByFunction)
                {
                    AddLayersForCategories(doc, group, areaParentLayer.Id, categoryLayerAssignment);
                }
            }

            if (pointCategories.Any())
            {
                var pointParentLayer = doc.GetOrCreateLayer(new Layer()
                {
                    Name = "Points",
                    Color = Color.White,
                    ParentLayerId = versionLayer.Id
                });

                var pointsGroupedByFunction = pointCategories.GroupBy(o => o.ObjectFunction);
                foreach (var group in pointsGroupedByFunction)
                {
                    AddLayersForCategories(doc, group, pointParentLayer.Id, categoryLayerAssignment);
                }
            }

            version.VersionLayerId = versionLayer.Id;
            version.CategoryLayerAssignment = categoryLayerAssignment;
            version.SectorsLayerId = sectorLayer.Id;
        }

        /// <summary>
        /// Copies sourceLayer's objects onto destinationLayer, then recreates each child layer
        /// (same name and colour) under destinationLayer and recurses into it, depth first. While
        /// walking, it carries the old version's sector layer and layer-to-category entries over to
        /// the matching new layers, so newDesignVersion ends up pointing at the copies. Every new
        /// object id is appended to copiedObjectIds across all levels.
        /// </summary>
        private static void CopyLayerContentRecursively(this RhinoDoc doc, Layer sourceLayer, Layer destinationLayer, DesignVersion oldDesignVersion, DesignVersion newDesignVersion, List<Guid> copiedObjectIds)
        {
            if (sourceLayer == null || destinationLayer == null)
                return;

            if(oldDesignVersion.SectorsLayerId == sourceLayer.Id)
            {
                newDesignVersion.SectorsLayerId = destinationLayer.Id;
            }

            // LayerCategoryAssignment is read as layer id to category id; the copy is stored the
            // other way round, as category id to new layer id.
            if (oldDesignVersion.LayerCategoryAssignment.ContainsKey(sourceLayer.Id))
            {
                newDesignVersion.CategoryLayerAssignment.Add(
                    oldDesignVersion.LayerCategoryAssignment[sourceLayer.Id], destinationLayer.Id);
            }

            var rhinoObjects = doc.Objects.FindByLayer(sourceLayer);
            foreach (var rhinoObject in rhinoObjects)
            {
                // The copy gets fresh ObjectAttributes with only the layer set, so other
                // attributes of the source object are not carried over.
                var newId = doc.Objects.Add(rhinoObject.Geometry.Duplicate(), new ObjectAttributes() { LayerIndex = destinationLayer.Index});
                copiedObjectIds.Add(newId);
            }

            var sourceLayerChildren = sourceLayer.GetChildren();
            if (sourceLayerChildren != null)
            {
                foreach (var child in sourceLayerChildren)
                {
                    var newId = doc.Layers.Add(new Layer() { Name = child.Name, Color = child.Color, ParentLayerId = destinationLayer.Id});
                    doc.CopyLayerContentRecursively(child, doc.Layers[newId], oldDesignVersion, newDesignVersion, copiedObjectIds);
                }
            }
        }

        /// <summary>
        /// Gives the selected version a copy of versionToCopy's layers and objects under a new top
        /// layer named after the selected version. If versionToCopy has a resolvable top layer, its
        /// whole tree is copied into the new top layer; otherwise each of its relevant layers is
        /// copied as a child of the new top layer. Finally only the copies are selected and the
        /// _GumballRelocate command is run.
        /// </summary>
        public static void CopyVersionLayers(this RhinoDoc doc, DesignVersion versionToCopy)
        {
            var settings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            var copiedRhinoObjects = new List<Guid>();
            
            var newVersionLayer = doc.CreateLayerWithNameIterator(settings.SelectedVersion.Name);
            if (newVersionLayer == null)
            {
                RhinoConsoleLogger.LogToUser("Failed to create main version layer. Try renaming the version first");
                return;
            }

            // The selected version's top layer id is replaced here; its sector and category
            // mappings are filled in by CopyLayerContentRecursively below.
            settings.SelectedVersion.VersionLayerId = newVersionLayer.Id;
            var sourceVersionLayer = versionToCopy.VersionLayerId.HasValue ? doc.Layers.FindId(versionToCopy.VersionLayerId.Value) : null;

            if (sourceVersionLayer != null)
            {
                doc.CopyLayerContentRecursively(sourceVersionLayer, newVersionLayer, versionToCopy, settings.SelectedVersion, copiedRhinoObjects);
            }
            else
            {
                var relevantLayers = versionToCopy.GetRelevantLayerIds();
                foreach (var layerId in relevantLayers)
                {
                    var sourceLayer = doc.Layers.FindId(layerId);
                    if (sourceLayer != null)
                    {
                        var copyId = doc.Layers.Add(new Layer() { Name = sourceLayer.Name, Color = sourceLayer.Color, ParentLayerId = newVersionLayer.Id});
                        doc.CopyLayerContentRecursively(sourceLayer, doc.Layers[copyId], versionToCopy, settings.SelectedVersion, copiedRhinoObjects);
                    }
                }
            }

            //make assignation to layers - guids are referencing to layers in newly created Design version
            settings.CategoryLayerAssignment = settings.CategoryLayerAssignment;

            // Clearing the selection first leaves only the copied objects selected when the script
            // command runs.
            doc.Objects.UnselectAll();
            doc.Objects.Select(copiedRhinoObjects);
            RhinoApp.RunScript("_GumballRelocate", false);
        }

        /// <summary>
        /// Deletes a layer tree bottom-up: children first, then the objects on this layer, then the
        /// layer itself. A null layer, such as an id that FindId could not resolve, is ignored.
        /// </summary>
        private static void DeleteLayerRecursively(this RhinoDoc doc, Layer layer)
        {
            if (layer == null)
                return;

            var children = layer.GetChildren();
            if(children != null)
            {
                foreach(var child in children)
                {
                    doc.DeleteLayerRecursively(child);
                }
            }
            var objects = doc.Objects.FindByLayer(layer);
            doc.Objects.Delete(objects.Select(o => o.Id), true);
            doc.Layers.Delete(layer, true);
        }

        public static void DeleteVersionLayers(this RhinoDoc doc, DesignVersion versionToDelete)
        {
            var relevantLayerIds = versionToDelete.GetRelevantLayerIds();
            foreach(var id in relevantLayerIds)
            {
                var layer = doc.Layers.FindId(id);
                doc.DeleteLayerRecursively(layer);
            }
        }

        /// <summary>
        /// Flattens all descendants of layer in depth-first pre-order, without layer itself.
        /// Example: layer A with children B (which has child C) and D gives [B, C, D].
        /// </summary>
        public static List<Layer> GetChildLayers(this Layer layer)
        {
            List<Layer> result = new List<Layer>();
            var children = layer.GetChildren();
            if (children == null) return result;

            foreach (var child in children)
            {
                result.Add(child);
                result.AddRange(GetChildLayers(child));
            }

            return result;
        }

        /// <summary>
        /// Makes the selected version's relevant layers visible, skipping ids with no matching
        /// layer; nothing is hidden here.
        /// </summary>
        public static void ShowVersionLayer(this RhinoDoc doc)
        {
            var layerIds = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.SelectedVersion.GetRelevantLayerIds();
            foreach (var id in layerIds)
            {
                var layer = doc.Layers.FindId(id);
                if (layer != null) layer.IsVisible = true;
            }
        }

        /// <summary>
        /// Hides the relevant layers of every version except the selected one; a layer listed by
        /// both the selected and another version is hidden too.
        /// </summary>
        public static void HideNonVersionLayers(this RhinoDoc doc)
        {
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            var layerIds = projectSettings.Versions.Where(o => o != projectSettings.SelectedVersion)
                .SelectMany(o => o.GetRelevantLayerIds());
            foreach (var layerToHideId in layerIds)
            {
                var layerToHide = doc.Layers.FirstOrDefault(o => o.Id == layerToHideId);
                if (layerToHide != null) layerToHide.IsVisible = false;
            }
        }

        /// <summary>
        /// Makes the relevant layers of all versions visible, skipping ids that no longer resolve.
        /// </summary>
        public static void ShowAllVersionsLayers(this RhinoDoc doc)
        {
            var projectSettings = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings;
            var layerIds = projectSettings.Versions.SelectMany(o => o.GetRelevantLayerIds());
            foreach (var layerId in layerIds)
            {
                var layerToShow = doc.Layers.FindId(layerId);
                if (layerToShow != null) layerToShow.IsVisible = true;
            }
        }

    }
}
