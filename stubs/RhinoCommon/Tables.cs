// Stands in for the Rhino host's document tables (layers, objects, views) and the events their changes raise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
  public enum LayerTableEventType { Added = 0, Deleted = 1, Undeleted = 2, Modified = 3, Current = 5 }

  public class LayerTableEventArgs : EventArgs
  {
    internal LayerTableEventArgs(RhinoDoc doc, LayerTableEventType type, Layer layer) { Document = doc; EventType = type; NewState = layer; }
    public RhinoDoc Document { get; }
    public LayerTableEventType EventType { get; }
    public Layer NewState { get; }
  }

  public sealed class LayerTable : IEnumerable<Layer>
  {
    readonly RhinoDoc _doc;
    internal readonly List<Layer> List = new List<Layer>();
    internal int CurrentIndex;

    internal LayerTable(RhinoDoc doc) { _doc = doc; }

    public Layer this[int index] => FindIndex(index);
    public Layer FindIndex(int index) => index >= 0 && index < List.Count ? List[index] : null;
    public Layer FindId(Guid layerId) => List.FirstOrDefault(l => l.Id == layerId && !l.IsDeleted);
    public int FindByFullPath(string layerPath, int notFoundReturnValue) =>
      List.FirstOrDefault(l => !l.IsDeleted && string.Equals(l.FullPath, layerPath, StringComparison.OrdinalIgnoreCase))?.Index ?? notFoundReturnValue;
    public Layer CurrentLayer => List[CurrentIndex];

    // Copies the template; -1 for an empty name, a name with "::", a used id, a missing parent or a sibling of the same name.
    public int Add(Layer layer)
    {
      if (string.IsNullOrWhiteSpace(layer?.Name) || layer.Name.Contains("::") || List.Any(l => l.Id == layer.Id)
          || (layer.ParentLayerId != Guid.Empty && FindId(layer.ParentLayerId) == null)
          || List.Any(l => !l.IsDeleted && l.ParentLayerId == layer.ParentLayerId && string.Equals(l.Name, layer.Name, StringComparison.OrdinalIgnoreCase)))
        return -1;
      var added = new Layer { Name = layer.Name, Color = layer.Color, IsVisible = layer.IsVisible, ParentLayerId = layer.ParentLayerId,
        Id = layer.Id == Guid.Empty ? Guid.NewGuid() : layer.Id, Index = List.Count, Doc = _doc };
      List.Add(added);
      SetDeleted(added, false, LayerTableEventType.Added);
      return added.Index;
    }

    // Fails for the current layer and for a layer that still has objects or sublayers; the layer stays in the table as deleted.
    public bool Delete(Layer layer, bool quiet)
    {
      var l = layer == null ? null : FindId(layer.Id);
      if (l == null || l.Index == CurrentIndex || _doc.Objects.FindByLayer(l).Length > 0 || l.GetChildren() != null) return false;
      SetDeleted(l, true, LayerTableEventType.Deleted);
      return true;
    }

    public bool Undelete(int layerIndex)
    {
      var l = FindIndex(layerIndex);
      if (l == null || !l.IsDeleted) return false;
      SetDeleted(l, false, LayerTableEventType.Undeleted);
      return true;
    }

    // The inverse, kept in the open undo record, deletes an added layer and undeletes a deleted one.
    void SetDeleted(Layer l, bool deleted, LayerTableEventType type)
    {
      l.IsDeleted = deleted;
      _doc.AddUndo(() => SetDeleted(l, !deleted, deleted ? LayerTableEventType.Undeleted : LayerTableEventType.Deleted));
      Raise(type, l);
    }

    public bool SetCurrentLayerIndex(int layerIndex, bool quiet)
    {
      var l = FindIndex(layerIndex);
      if (l == null || l.IsDeleted) return false;
      int old = CurrentIndex;
      CurrentIndex = layerIndex;
      _doc.AddUndo(() => SetCurrentLayerIndex(old, true));
      Raise(LayerTableEventType.Current, l);
      return true;
    }

    internal void Raise(LayerTableEventType type, Layer layer) => _doc.Raise(new LayerTableEventArgs(_doc, type, layer));
    public IEnumerator<Layer> GetEnumerator() => List.ToList().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  // Holds the document's objects; deleted ones stay (IsDeleted) until purged. Enumerates the objects that are not deleted.
  public sealed class ObjectTable : IEnumerable<RhinoObject>
  {
    readonly RhinoDoc _doc;
    readonly List<RhinoObject> _list = new List<RhinoObject>();

    internal ObjectTable(RhinoDoc doc) { _doc = doc; }

    RhinoObject[] All() { lock (_list) return _list.ToArray(); }

    public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry == null) return Guid.Empty;
      var obj = Insert(Guid.NewGuid(), geometry.Duplicate(), attributes);
      _doc.AddUndo(() => SetDeleted(obj, true, 'd'));
      return obj.Id;
    }

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Point(point), attributes);

    // An attribute layer that is missing or deleted is replaced by the current layer.
    internal RhinoObject Insert(Guid id, GeometryBase geometry, ObjectAttributes attributes)
    {
      var attrs = attributes?.Duplicate() ?? new ObjectAttributes();
      if (_doc.Layers.FindIndex(attrs.LayerIndex)?.IsDeleted != false) attrs.LayerIndex = _doc.Layers.CurrentIndex;
      var obj = new RhinoObject(_doc, id, geometry, attrs);
      lock (_list) _list.Add(obj);
      _doc.Raise('a', obj);
      return obj;
    }

    public RhinoObject FindId(Guid id) => All().FirstOrDefault(o => o.Id == id && !o.IsDeleted);
    public RhinoObject[] FindByLayer(Layer layer) => All().Where(o => !o.IsDeleted && o.Attributes.LayerIndex == layer.Index).ToArray();
    public RhinoObject[] FindByFilter(ObjectEnumeratorSettings settings) =>
      All().Where(o => (settings.DeletedObjects || !o.IsDeleted) && (settings.HiddenObjects || o.Visible)).ToArray();

    public int Delete(IEnumerable<Guid> objectIds, bool quiet)
    {
      int count = 0;
      foreach (var obj in objectIds.ToList().Select(FindId).Where(o => o != null))
      {
        SetDeleted(obj, true, 'd');
        count++;
      }
      return count;
    }

    public bool Undelete(RhinoObject rhinoObject)
    {
      lock (_list) if (rhinoObject == null || !rhinoObject.IsDeleted || !_list.Contains(rhinoObject)) return false;
      SetDeleted(rhinoObject, false, 'u');
      return true;
    }

    // The inverse, kept in the open undo record, undeletes a deleted object and deletes an added or undeleted one.
    void SetDeleted(RhinoObject obj, bool deleted, char kind)
    {
      obj.IsDeleted = deleted;
      if (deleted) obj.Selected = false;
      _doc.AddUndo(() => SetDeleted(obj, !deleted, deleted ? 'u' : 'd'));
      _doc.Raise(kind, obj);
    }

    public bool Purge(RhinoObject rhinoObject)
    {
      lock (_list) if (!_list.Remove(rhinoObject)) return false;
      rhinoObject.IsDeleted = true;
      _doc.Raise('p', rhinoObject);
      return true;
    }

    // Replace event, then the old object deleted and a new one with the same id added.
    public bool Replace(Guid objectId, GeometryBase geometry)
    {
      var old = FindId(objectId);
      if (old == null || geometry == null) return false;
      // No inverse goes into the open undo record for a replace, so Undo leaves the new geometry
      // in place; in Rhino, replacing an object can be undone.
      _doc.Raise(new RhinoReplaceObjectEventArgs(_doc, objectId));
      lock (_list) _list.Remove(old);
      old.IsDeleted = true;
      _doc.Raise('d', old);
      Insert(objectId, geometry.Duplicate(), old.Attributes);
      return true;
    }

    public Guid Transform(Guid objectId, Transform xform, bool deleteOriginal)
    {
      var obj = FindId(objectId);
      if (obj == null) return Guid.Empty;
      // Raised only when the original is replaced, unlike Rhino, which also raises
      // BeforeTransformObjects for a copy and marks it with ObjectsWillBeCopied.
      if (deleteOriginal) _doc.Raise(new RhinoTransformObjectsEventArgs(xform, new[] { obj }));
      var geometry = obj.Geometry.Duplicate();
      if (!geometry.Transform(xform)) return Guid.Empty;
      if (!deleteOriginal) return Add(geometry, obj.Attributes);
      return Replace(objectId, geometry) ? objectId : Guid.Empty;
    }

    public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
    {
      var obj = FindId(objectId);
      if (obj == null || newAttributes == null) return false;
      var old = obj.Attributes;
      // Adds no step to the open undo record, unlike Rhino, where an attribute change such as a
      // move to another layer can be undone.
      obj.Attributes = newAttributes.Duplicate();
      _doc.Raise(new RhinoModifyObjectAttributesEventArgs(obj, old, obj.Attributes));
      return true;
    }

    public int Select(IEnumerable<Guid> objectIds) => SetSelected(objectIds, true);
    public int Unselect(IEnumerable<Guid> objectIds) => SetSelected(objectIds, false);

    int SetSelected(IEnumerable<Guid> objectIds, bool select)
    {
      var changed = objectIds.Distinct().Select(FindId).Where(o => o != null && o.Selected != select).ToList();
      changed.ForEach(o => o.Selected = select);
      if (changed.Count > 0) _doc.Raise(new RhinoObjectSelectionEventArgs(_doc, select));
      return changed.Count;
    }

    public int UnselectAll()
    {
      var changed = All().Where(o => o.Selected).ToList();
      changed.ForEach(o => o.Selected = false);
      if (changed.Count > 0) _doc.Raise(new RhinoDeselectAllObjectsEventArgs(_doc));
      return changed.Count;
    }

    public IEnumerable<RhinoObject> GetSelectedObjects(bool includeLights, bool includeGrips) => All().Where(o => o.Selected && !o.IsDeleted).ToArray();
    public IEnumerator<RhinoObject> GetEnumerator() => All().Where(o => !o.IsDeleted).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  // Redraw calls the enabled conduits' draw hooks for this document; Pipeline keeps what the last redraw drew.
  public sealed class ViewTable
  {
    readonly RhinoDoc _doc;
    internal ViewTable(RhinoDoc doc) { _doc = doc; }
    public DisplayPipeline Pipeline { get; private set; }

    public void Redraw()
    {
      var pipeline = new DisplayPipeline();
      DisplayConduit.DrawAll(new DrawEventArgs(pipeline, _doc));
      Pipeline = pipeline;
    }
  }
}
