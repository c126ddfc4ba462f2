/*
 * Holds a project's design versions, the one currently selected, and per-Guid metric goals and
 * hidden flags. The layer properties read and write straight through to the selected version, so
 * they change meaning whenever SetVersion picks another one. Constructors build the state from
 * scratch or from the V1 and V2 stored formats. DeepCopyVersions and RestoreVersions let a caller
 * snapshot the version list and later put it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.WebAppClient.VersonedDataObjects;
using Rhino;

namespace Chameleon.MainCalculator
{
    public class ProjectSettings
    {
        public Guid CurrentDesignVersionId  { get;  private set; }

        private List<DesignVersion> _versions;
        private DesignVersion _currentVersion;

        /// <summary>
        /// These pass-throughs need _currentVersion to be set, and each constructor calls
        /// SetVersion to set it.
        /// </summary>
        public Guid? SectorsLayerId
        {
            get => _currentVersion.SectorsLayerId;
            set => _currentVersion.SectorsLayerId = value;
        }

        public Dictionary<Guid, Guid> CategoryLayerAssignment
        {
            get => _currentVersion.CategoryLayerAssignment;
            set => _currentVersion.CategoryLayerAssignment = value;
        }

        public Dictionary<Guid, Guid> LayerCategoryAssignment => _currentVersion.LayerCategoryAssignment;

        public List<DesignVersion> Versions
        {
            get => _versions;
            set => _versions = value;
        }

        public DesignVersion SelectedVersion => _currentVersion;

        public Dictionary<Guid, double?> MetricsGoalSetting { get; set; }
        public Dictionary<Guid, bool> MetricsHiddenSetting { get; set; }

        public ProjectSettings()
        {
            MetricsGoalSetting = new Dictionary<Guid, double?>();
            MetricsHiddenSetting = new Dictionary<Guid, bool>();
            _versions = new List<DesignVersion>{new DesignVersion()};
            SetVersion(_versions[0].Id);
        }

        /// <summary>
        /// An id that matches no version changes nothing.
        /// </summary>
        public void SetVersion(Guid versionId)
        {
            var version = _versions.Find(o => o.Id == versionId);
            if (version != null)
            {
                _currentVersion = version;
                CurrentDesignVersionId = versionId;
            }
        }

        /// <summary>
        /// Keeps the user on the matching layer after a version switch. If the current layer was
        /// the old version's sectors layer, the new version's sectors layer becomes current. If it
        /// was a category layer, the new version's layer for that same category becomes current.
        /// With no match, or when the layer id is not found in the document, the current layer is
        /// left alone. SetVersion must already have run, so that _currentVersion is the new
        /// version.
        /// </summary>
        public void UpdateLayersAfterVersionSelect(DesignVersion oldVersion, RhinoDoc doc, Guid currentLayerId, bool toggleLayerVisibility = true)
        {
            // With toggleLayerVisibility set, ShowVersionLayer runs before the current layer
            // changes and HideNonVersionLayers runs after it.
            if(toggleLayerVisibility)
                doc.ShowVersionLayer();

            Guid? newLayer = null;
            if (oldVersion.SectorsLayerId == currentLayerId)
            {
                newLayer = _currentVersion.SectorsLayerId;
            }
            else if (oldVersion.LayerCategoryAssignment.ContainsKey(currentLayerId) &&
                    _currentVersion.CategoryLayerAssignment.ContainsKey(oldVersion.LayerCategoryAssignment[currentLayerId]))
            {
                             newLayer = _currentVersion.CategoryLayerAssignment[oldVersion.LayerCategoryAssignment[currentLayerId]];
            }

            if (newLayer.HasValue)
            {
                var rhinoLayer = doc.Layers.FindId(newLayer.Value);
                if (rhinoLayer != null)
                {
                    doc.Layers.SetCurrentLayerIndex(rhinoLayer.Index, true);
                }
            }

            if(toggleLayerVisibility)
                doc.HideNonVersionLayers();
        }

        public Guid AddVersion(DesignVersion newVersion)
        {
            _versions.Add(newVersion);
            SetVersion(newVersion.Id);
            return newVersion.Id;
        }
        public void DeleteCurrentVersion()
        {
            // Removes the current version by Id and then selects the first remaining one. With
            // only one version the list becomes empty, and indexing it throws
            // ArgumentOutOfRangeException.
            _versions = _versions.Where(o => o.Id != _currentVersion.Id).ToList();
            SetVersion(_versions[0].Id);
        }
        public void RenameCurrentVersion(string name)
        {
            var design = _versions.Find(o => o.Id == _currentVersion.Id);
            design.Name = name;
        }
        
        /// <summary>
        /// V1 settings have no versions, so their layer data becomes a single version. The metric
        /// dictionaries are copied into new dictionaries, while the category assignment dictionary
        /// is shared with v1.
        /// </summary>
        public ProjectSettings(ProjectSettingsV1 v1)
        {
            _versions = new List<DesignVersion>
            {
                new DesignVersion
                {
                    SectorsLayerId = v1.SectorsLayerId,
                    CategoryLayerAssignment = v1.CategoryLayerAssignment,

                }
 
            };
            MetricsGoalSetting = v1.MetricsGoalSetting.ToDictionary(o => o.Key, o => o.Value);
            MetricsHiddenSetting = v1.MetricsHiddenSetting.ToDictionary(o => o.Key, o => o.Value);
            SetVersion(_versions[0].Id);
        }

        public ProjectSettings(ProjectSettingsV2 v2)
        {
            _versions = v2.Versions.Select(o => new DesignVersion
                {
                    Id = o.Id,
                    Name = o.Name,
                    SectorsLayerId = o.SectorsLayerId,
                    CategoryLayerAssignment = o.CategoryLayerAssignment,
                    VersionLayerId = o.VersionLayerId
                })
                .ToList();
            
            MetricsGoalSetting = v2.MetricsGoalSetting.ToDictionary(o => o.Key, o => o.Value);
            MetricsHiddenSetting = v2.MetricsHiddenSetting.ToDictionary(o => o.Key, o => o.Value);
            // Falls back to the first stored version when the saved selection matches none. First
            // throws when there are no versions.
            if (_versions.FirstOrDefault(o => o.Id == v2.CurrentDesignVersionId)==null)
            {
                SetVersion(_versions.First().Id);
            }
            else
            {
                SetVersion(v2.CurrentDesignVersionId);
            }
        }

        /// <summary>
        /// Takes over the other instance's list and current version by reference without copying
        /// them. This is meant to go with DeepCopyVersions for restoring a snapshot.
        /// </summary>
        public void RestoreVersions(ProjectSettings projectSettings)
        {
            _versions = projectSettings.Versions;
            SetVersion(projectSettings.SelectedVersion.Id);
        }

        public ProjectSettings DeepCopyVersions()
        {
            // The default constructor's placeholder version is replaced, and the copy's metric
            // dictionaries stay empty. The selection carries over only if DeepCopy keeps each
            // version's Id. Otherwise SetVersion finds nothing, and the copy stays on the
            // placeholder, which is no longer in its list.
            var projectSettings = new ProjectSettings();
            projectSettings._versions = _versions.Select(v => v.DeepCopy()).ToList();
            projectSettings.SetVersion(SelectedVersion.Id);
            return projectSettings;
        }
    }
}
