// Stands in for the Rhino host's document (RhinoDoc): tables, undo records, file open/save and the static document events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.FileIO;
using Rhino.UI;

namespace Rhino
{
  /// <summary>
  /// Holds only some of Rhino's unit systems; those present have the same values as in Rhino.
  /// </summary>
  public enum UnitSystem { None = 0, Millimeters = 2, Centimeters = 3, Meters = 4, Kilometers = 5, Inches = 8, Feet = 9 }

  public class DocumentEventArgs : EventArgs
  {
    internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
  }

  public class DocumentOpenEventArgs : DocumentEventArgs
  {
    internal DocumentOpenEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }
    public string FileName { get; }
    /// <summary>
    /// Never set, so always false here, whereas in Rhino it is true when a file is being imported
    /// into the already open document.
    /// </summary>
    public bool Merge { get; }
  }

  public class DocumentSaveEventArgs : DocumentEventArgs
  {
    internal DocumentSaveEventArgs(RhinoDoc doc, string fileName) : base(doc) { FileName = fileName; }
    public string FileName { get; }
  }

  public sealed class RhinoDoc
  {
    static uint s_lastSerial, s_lastUndo;
    static readonly List<RhinoDoc> s_open = new List<RhinoDoc>();
    // A record's steps each take whether they run for redo.
    readonly Stack<List<Action<bool>>> _undo = new Stack<List<Action<bool>>>(), _redo = new Stack<List<Action<bool>>>();
    List<Action<bool>> _record;
    uint _recordSerial;

    RhinoDoc()
    {
      RuntimeSerialNumber = ++s_lastSerial;
      Layers = new LayerTable(this);
      Objects = new ObjectTable(this);
      Views = new ViewTable(this);
      lock (s_open) s_open.Add(this);
      ActiveDoc = this;
    }

    public static RhinoDoc ActiveDoc { get; set; }
    public uint RuntimeSerialNumber { get; }
    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) { lock (s_open) return s_open.FirstOrDefault(d => d.RuntimeSerialNumber == serialNumber); }
    public LayerTable Layers { get; }
    public ObjectTable Objects { get; }
    public ViewTable Views { get; }
    public EarthAnchorPoint EarthAnchorPoint { get; set; } = new EarthAnchorPoint();
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
    public string Path { get; private set; }
    public bool Modified { get; set; }

    // Host entry points: a new empty document (one layer "Default"), open and save in the stand-in's file format, close.
    public static RhinoDoc Create()
    {
      ActiveDoc?.Close();
      var doc = new RhinoDoc();
      doc.Layers.Add(new Layer { Name = "Default" });
      doc.Modified = false;
      NewDocument?.Invoke(doc, new DocumentEventArgs(doc));
      return doc;
    }

    public static RhinoDoc Open(string path)
    {
      // A missing or unreadable file throws here, before the active document is closed, whereas
      // Rhino's Open reports failure by returning null.
      string text = File.ReadAllText(path);
      ActiveDoc?.Close();
      var doc = new RhinoDoc { Path = System.IO.Path.GetFullPath(path) };
      var e = new DocumentOpenEventArgs(doc, doc.Path);
      BeginOpenDocument?.Invoke(doc, e);
      DocumentFile.Read(doc, text);
      EndOpenDocument?.Invoke(doc, e);
      doc.Views.Redraw();
      EndOpenDocumentInitialViewUpdate?.Invoke(doc, e);
      doc.Modified = false;
      return doc;
    }

    public bool SaveAs(string path)
    {
      path = System.IO.Path.GetFullPath(path);
      var e = new DocumentSaveEventArgs(this, path);
      BeginSaveDocument?.Invoke(this, e);
      File.WriteAllText(path, DocumentFile.Write(this));
      Path = path;
      Modified = false;
      EndSaveDocument?.Invoke(this, e);
      return true;
    }

    public void Close()
    {
      CloseDocument?.Invoke(this, new DocumentEventArgs(this));
      Panels.CloseAll(this);
      lock (s_open) s_open.Remove(this);
      if (ActiveDoc == this) ActiveDoc = null;
    }

    // Undo: records hold the custom undo events added while they are open and the inverse of each change the layer and object
    // tables made meanwhile; Undo/Redo run a record's steps last to first, and what they add again (handlers' events, the
    // tables' inverses) forms the record for the other direction.
    public uint BeginUndoRecord(string description)
    {
      if (_record != null) return 0;
      _record = new List<Action<bool>>();
      return _recordSerial = ++s_lastUndo;
    }

    public bool EndUndoRecord(uint undoRecordSerialNumber)
    {
      if (_record == null || undoRecordSerialNumber != _recordSerial) return false;
      if (_record.Count > 0) { _undo.Push(_record); _redo.Clear(); }
      _record = null;
      return true;
    }

    public bool AddCustomUndoEvent(string description, EventHandler<CustomUndoEventArgs> undoEvent, object tag)
    {
      if (_record == null || undoEvent == null) return false;
      _record.Add(redo => undoEvent(this, new CustomUndoEventArgs(this, tag, redo)));
      return true;
    }

    internal void AddUndo(Action undo) => _record?.Add(redo => undo());

    public bool Undo() => Replay(_undo, _redo, false);
    public bool Redo() => Replay(_redo, _undo, true);

    bool Replay(Stack<List<Action<bool>>> from, Stack<List<Action<bool>>> to, bool redo)
    {
      if (from.Count == 0 || _record != null) return false;
      var record = from.Pop();
      _record = new List<Action<bool>>();
      for (int i = record.Count - 1; i >= 0; i--) record[i](redo);
      if (_record.Count > 0) to.Push(_record);
      _record = null;
      return true;
    }

    public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject, DeleteRhinoObject, UndeleteRhinoObject, PurgeRhinoObject;
    public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
    public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
    public static event EventHandler<RhinoTransformObjectsEventArgs> BeforeTransformObjects;
    public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects, DeselectObjects;
    public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
    public static event EventHandler<LayerTableEventArgs> LayerTableEvent;
    public static event EventHandler<DocumentEventArgs> NewDocument, CloseDocument;
    public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument, EndOpenDocument, EndOpenDocumentInitialViewUpdate;
    public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument, EndSaveDocument;

    // Raised by the tables: 'a'dd, 'd'elete, 'u'ndelete, 'p'urge.
    internal void Raise(char kind, RhinoObject obj)
    {
      Modified = true;
      (kind == 'a' ? AddRhinoObject : kind == 'd' ? DeleteRhinoObject : kind == 'u' ? UndeleteRhinoObject : PurgeRhinoObject)?.Invoke(this, new RhinoObjectEventArgs(obj));
    }
    internal void Raise(RhinoReplaceObjectEventArgs e) { Modified = true; ReplaceRhinoObject?.Invoke(this, e); }
    internal void Raise(RhinoModifyObjectAttributesEventArgs e) { Modified = true; ModifyObjectAttributes?.Invoke(this, e); }
    internal void Raise(RhinoTransformObjectsEventArgs e) => BeforeTransformObjects?.Invoke(this, e);
    internal void Raise(RhinoObjectSelectionEventArgs e) => (e.Selected ? SelectObjects : DeselectObjects)?.Invoke(this, e);
    internal void Raise(RhinoDeselectAllObjectsEventArgs e) => DeselectAllObjects?.Invoke(this, e);
    internal void Raise(LayerTableEventArgs e) { Modified = true; LayerTableEvent?.Invoke(this, e); }
  }
}
