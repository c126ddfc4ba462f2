/*
 * Holds per-project settings: a sectors layer id, per-metric goal and hidden flags, and a
 * category-to-layer map whose setter also builds the reverse layer-to-category map.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.WebAppClient.VersonedDataObjects
{
  public class ProjectSettingsV1
  {
    public Guid? SectorsLayerId { get; set; }
    public Dictionary<Guid, double?> MetricsGoalSetting { get; set; }
    public Dictionary<Guid, bool> MetricsHiddenSetting { get; set; }

    private Dictionary<Guid, Guid> _layerCategoryAssignment;
    private Dictionary<Guid, Guid> _categoryLayerAssignment;
    public Dictionary<Guid, Guid> CategoryLayerAssignment
    {
      get => _categoryLayerAssignment;
      set
      {
        _categoryLayerAssignment = value;
        // The reverse map is built only on assignment, so later edits to the dictionary do not
        // reach it. ToDictionary throws if two categories share a layer.
        _layerCategoryAssignment = value.ToDictionary((o) => o.Value, o=> o.Key);
      }
    }

    public Dictionary<Guid, Guid> LayerCategoryAssignment => _layerCategoryAssignment;


    public ProjectSettingsV1()
    {
      MetricsGoalSetting = new Dictionary<Guid, double?>();
      // This goes through the setter so the reverse map also starts empty rather than null.
      CategoryLayerAssignment = new Dictionary<Guid, Guid>();
      MetricsHiddenSetting = new Dictionary<Guid, bool>();
    }
  }

  public class MetricSettingV1
  {
    public bool Hide { get; set; }
    public double? GoalOverride { get; set; }
  }
}
