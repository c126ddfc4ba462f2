// Stands in for the Rhino host's document objects: layers, objects, attributes, the Earth anchor point and the object event arguments.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Color = System.Drawing.Color;

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint { Point = 1, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Extrusion = 0x40000000 }

  public enum TextHorizontalAlignment { Left = 0 }
  public enum TextVerticalAlignment { Top = 0 }

  public abstract class ModelComponent
  {
    public Guid Id { get; set; }
    public int Index { get; set; } = -1;
    public bool IsDeleted { get; internal set; }
  }

  // A layer taken from a document's table is live: renaming it or changing its visibility raises Modified at once.
  // Visibility carries down to the sublayers: they go off with their parent, keeping their persistent visibility (the one
  // last set on them), and come back on with it where that is on; each layer that changes raises Modified.
  public class Layer : ModelComponent
  {
    [NonSerialized] internal RhinoDoc Doc;
    string _name;
    bool _visible = true, _persistentVisible = true;

    public string Name { get => _name; set { var old = _name; _name = value; Doc?.AddUndo(() => Name = old); Changed(); } }

    public bool IsVisible
    {
      get => _visible;
      set
      {
        bool old = _persistentVisible;
        _persistentVisible = value;
        Doc?.AddUndo(() => IsVisible = old);
        SetVisible(value);
      }
    }
    public Color Color { get; set; } = Color.Black;
    public Guid ParentLayerId { get; set; }
    internal Layer Parent => Doc?.Layers.List.FirstOrDefault(l => l.Id == ParentLayerId);
    public string FullPath => Parent == null ? Name : Parent.FullPath + "::" + Name;

    public Layer[] GetChildren()
    {
      var children = Doc?.Layers.List.Where(l => !l.IsDeleted && l.ParentLayerId == Id).ToArray();
      return children?.Length > 0 ? children : null;
    }

    void SetVisible(bool visible)
    {
      if (_visible == visible) return;
      _visible = visible;
      Changed();
      foreach (var child in GetChildren() ?? new Layer[0]) child.SetVisible(visible && child._persistentVisible);
    }

    void Changed() => Doc?.Layers.Raise(LayerTableEventType.Modified, this);
  }

  public class ObjectAttributes
  {
    Dictionary<string, string> _userStrings = new Dictionary<string, string>();
    public int LayerIndex { get; set; }

    public bool SetUserString(string key, string value)
    {
      if (string.IsNullOrEmpty(key)) return false;
      if (value == null) _userStrings.Remove(key); else _userStrings[key] = value;
      return true;
    }

    internal ObjectAttributes Duplicate() => new ObjectAttributes { LayerIndex = LayerIndex, _userStrings = new Dictionary<string, string>(_userStrings) };
  }

  public class ObjectEnumeratorSettings
  {
    public bool HiddenObjects { get; set; }
    public bool DeletedObjects { get; set; }
  }

  public class RhinoObject
  {
    internal bool Selected;

    internal RhinoObject(RhinoDoc doc, Guid id, GeometryBase geometry, ObjectAttributes attributes)
    {
      Document = doc;
      Id = id;
      Geometry = geometry;
      Attributes = attributes;
    }

    public RhinoDoc Document { get; }
    public Guid Id { get; }
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; set; }
    public ObjectType ObjectType => Geometry.ObjectType;
    public bool IsDeleted { get; internal set; }

    // Visible when not deleted and its layer and that layer's parents are all visible.
    public bool Visible
    {
      get
      {
        for (var l = IsDeleted ? null : Document.Layers.FindIndex(Attributes.LayerIndex); l != null; l = l.Parent)
          if (!l.IsVisible) return false;
        return !IsDeleted;
      }
    }

    // Nothing is ever dragged in the stand-in.
    public bool GetDynamicTransform(out Transform transform)
    {
      transform = Transform.Identity;
      return false;
    }
  }

  // Model to WGS84 (x = longitude, y = latitude, z = elevation), a linear approximation around the base point on a sphere of
  // radius 6378137 m.
  public class EarthAnchorPoint
  {
    public double EarthBasepointLatitude { get; set; }
    public double EarthBasepointLongitude { get; set; }
    public double EarthBasepointElevation { get; set; }
    public Point3d ModelBasePoint { get; set; } = Point3d.Origin;
    public Vector3d ModelNorth { get; set; } = Vector3d.YAxis;
    public Vector3d ModelEast { get; set; } = Vector3d.XAxis;
    public string Name { get; set; } = "";

    public Transform GetModelToEarthTransform(UnitSystem modelUnitSystem)
    {
      // Only millimetres, centimetres, kilometres, inches and feet are converted in this stub;
      // every other unit system, not just metres, is taken as one metre per model unit, whereas
      // Rhino scales from any model unit to metres.
      double metres = modelUnitSystem == UnitSystem.Millimeters ? 0.001 : modelUnitSystem == UnitSystem.Centimeters ? 0.01
        : modelUnitSystem == UnitSystem.Kilometers ? 1000 : modelUnitSystem == UnitSystem.Inches ? 0.0254 : modelUnitSystem == UnitSystem.Feet ? 0.3048 : 1;
      double degrees = metres * 180 / (Math.PI * 6378137);
      Vector3d east = ModelEast, north = ModelNorth;
      east.Unitize();
      north.Unitize();
      var up = Vector3d.CrossProduct(east, north);
      up.Unitize();
      var b = ModelBasePoint - Point3d.Origin;
      double kx = degrees / Math.Cos(EarthBasepointLatitude * Math.PI / 180);
      // Row r: scale * axis . (p - ModelBasePoint) + base value.
      return new Transform
      {
        M00 = kx * east.X, M01 = kx * east.Y, M02 = kx * east.Z, M03 = EarthBasepointLongitude - kx * (east * b),
        M10 = degrees * north.X, M11 = degrees * north.Y, M12 = degrees * north.Z, M13 = EarthBasepointLatitude - degrees * (north * b),
        M20 = metres * up.X, M21 = metres * up.Y, M22 = metres * up.Z, M23 = EarthBasepointElevation - metres * (up * b),
        M33 = 1
      };
    }
  }

  public class RhinoObjectEventArgs : EventArgs
  {
    internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }
    public RhinoObject TheObject { get; }
  }

  public class RhinoReplaceObjectEventArgs : EventArgs
  {
    internal RhinoReplaceObjectEventArgs(RhinoDoc doc, Guid id) { Document = doc; ObjectId = id; }
    public RhinoDoc Document { get; }
    public Guid ObjectId { get; }
  }

  public class RhinoModifyObjectAttributesEventArgs : EventArgs
  {
    internal RhinoModifyObjectAttributesEventArgs(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes)
    { RhinoObject = obj; OldAttributes = oldAttributes; NewAttributes = newAttributes; }
    public RhinoObject RhinoObject { get; }
    public ObjectAttributes OldAttributes { get; }
    public ObjectAttributes NewAttributes { get; }
  }

  public class RhinoTransformObjectsEventArgs : EventArgs
  {
    internal RhinoTransformObjectsEventArgs(Transform xform, RhinoObject[] objects) { Transform = xform; Objects = objects; }
    public Transform Transform { get; }
    public RhinoObject[] Objects { get; }
    public int ObjectCount => Objects.Length;
  }

  public class RhinoObjectSelectionEventArgs : EventArgs
  {
    internal RhinoObjectSelectionEventArgs(RhinoDoc doc, bool selected) { Document = doc; Selected = selected; }
    public RhinoDoc Document { get; }
    internal bool Selected { get; }
  }

  public class RhinoDeselectAllObjectsEventArgs : EventArgs
  {
    internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
  }
}
