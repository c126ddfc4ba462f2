/*
 * A named design version mapping categories and layers, with optional version and sectors layers.
 * Setting CategoryLayerAssignment also rebuilds the inverse map, LayerCategoryAssignment.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.DataObjects;

public class DesignVersion
{
    private Dictionary<Guid, Guid> _layerCategoryAssignment;
    private Dictionary<Guid, Guid> _categoryLayerAssignment;

    public Guid Id { get; set; }
    public string Name { get; set; }

    public Guid? VersionLayerId { get; set; }
    public Guid? SectorsLayerId { get; set; }

    public Dictionary<Guid, Guid> CategoryLayerAssignment
    {
        get => _categoryLayerAssignment;
        set
        {
            _categoryLayerAssignment = value;
            // Duplicate values make ToDictionary throw. In-place edits to the returned dictionary
            // don't update the inverse.
            _layerCategoryAssignment = value.ToDictionary(o => o.Value, o => o.Key);
        }
    }

    public Dictionary<Guid, Guid> LayerCategoryAssignment => _layerCategoryAssignment;

    public DesignVersion()
    {
        Id = Guid.NewGuid();
        Name = "Default version";
        CategoryLayerAssignment = new Dictionary<Guid, Guid>();
    }

    public DesignVersion DeepCopy()
    {
       // The dictionary is copied, so changing the copy's assignment leaves this version alone.
       return new DesignVersion() { Id = Id, Name = Name, SectorsLayerId = SectorsLayerId , CategoryLayerAssignment = this.CategoryLayerAssignment.ToDictionary(k => k.Key, v=> v.Value), VersionLayerId  = VersionLayerId};
    }

    public void RestoreVersion(DesignVersion version)
    {
        this.SectorsLayerId = version.SectorsLayerId;
        // Shares the other version's dictionary instance; Id and Name stay unchanged.
        this.CategoryLayerAssignment = version.CategoryLayerAssignment;
        this.VersionLayerId = version.VersionLayerId;
    }

    /// <summary>
    /// A set VersionLayerId is returned on its own. Otherwise the result is all assigned layers
    /// plus the sectors layer, so two assignments and a sectors layer give three ids.
    /// </summary>
    public List<Guid> GetRelevantLayerIds()
    {
        if (VersionLayerId != null)
        {
            return new List<Guid> { VersionLayerId.Value };
        }

        var categoryLayerIds = CategoryLayerAssignment.Values.ToList();
        if(SectorsLayerId != null)
            categoryLayerIds.Add(SectorsLayerId.Value );
        return categoryLayerIds;
    }
}
