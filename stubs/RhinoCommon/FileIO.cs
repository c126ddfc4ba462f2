// Stands in for the Rhino host's file I/O: the stand-in's own plain-text document format (not .3dm) and the plug-in data archives.
//
// Document file: a first line "RhinoCommon stand-in document 1", then whitespace-separated tokens, one line per item:
//   units, Earth anchor point, current layer index, layer count; one line per layer (deleted ones kept, so indices hold);
//   object count; one line per object: id, geometry, attributes (with user strings); then per plug-in that writes
//   document data: its class name and the list of values its WriteDocument wrote.
// A value is written as its type name (left out where a field's, element's or item's declared type is a value type or
// string) then its content: strings and type names as ' + text with %, space, tab, CR and LF percent-escaped; numbers in
// invariant culture (doubles round-trip); lists and arrays as count + items; dictionaries as count + comparer ("~" for
// the default) + key/value pairs; any other object as its fields in declaration order (base class fields after).
// "~" is null and "@n" the n-th object already written (objects shared or cyclic are written once).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.PlugIns;
using Color = System.Drawing.Color;

namespace Rhino.FileIO
{
  // The stand-in only opens whole documents: never an import.
  public class FileReadOptions
  {
    public bool ImportMode { get; }
    public bool ImportReferenceMode { get; }
  }

  public class FileWriteOptions { }

  public class BinaryArchiveWriter
  {
    internal readonly List<object> Items = new List<object>();
    public void WriteDictionary(ArchivableDictionary dictionary) => Items.Add(dictionary);
  }

  public class BinaryArchiveReader
  {
    readonly Queue<object> _items;
    internal BinaryArchiveReader(IEnumerable<object> items) { _items = new Queue<object>(items); }
    public ArchivableDictionary ReadDictionary() => (ArchivableDictionary)_items.Dequeue();
  }

  internal static class DocumentFile
  {
    const string Header = "RhinoCommon stand-in document 1";

    internal static string Write(RhinoDoc doc)
    {
      var g = new ObjectGraph();
      g.Line(doc.ModelUnitSystem, doc.EarthAnchorPoint, doc.Layers.CurrentIndex, doc.Layers.List.Count);
      foreach (var layer in doc.Layers.List) g.Line(layer);
      var objects = doc.Objects.ToArray();
      g.Line(objects.Length);
      foreach (var obj in objects) g.Line(obj.Id, obj.Geometry, obj.Attributes);
      foreach (var plugIn in PlugIn.Loaded.ToArray())
      {
        var archive = new BinaryArchiveWriter();
        if (plugIn.Write(doc, archive)) g.Line(plugIn.GetType().FullName, archive.Items);
      }
      return Header + "\n" + g.Text;
    }

    // Layers and objects are added with their events; each plug-in's data goes to its ReadDocument.
    internal static void Read(RhinoDoc doc, string text)
    {
      int end = text.IndexOf('\n');
      if (end < 0 || text.Substring(0, end).Trim() != Header) throw new FormatException("Not a stand-in document");
      var g = new ObjectGraph(text.Substring(end + 1));
      doc.ModelUnitSystem = (UnitSystem)g.Get();
      doc.EarthAnchorPoint = (EarthAnchorPoint)g.Get();
      int current = (int)g.Get(), count = (int)g.Get();
      for (int i = 0; i < count; i++)
      {
        var layer = (Layer)g.Get();
        layer.Doc = doc;
        doc.Layers.List.Add(layer);
        if (!layer.IsDeleted) doc.Layers.Raise(LayerTableEventType.Added, layer);
      }
      doc.Layers.CurrentIndex = current;
      count = (int)g.Get();
      for (int i = 0; i < count; i++) doc.Objects.Insert((Guid)g.Get(), (GeometryBase)g.Get(), (ObjectAttributes)g.Get());
      while (!g.End)
      {
        string name = (string)g.Get();
        var items = (List<object>)g.Get();
        PlugIn.Loaded.FirstOrDefault(p => p.GetType().FullName == name)?.Read(doc, new BinaryArchiveReader(items));
      }
    }
  }
}

namespace Rhino.DocObjects.Custom
{
  // Writes and reads values (geometry, attributes, user data, layers) as tokens; see the format in the comment above.
  internal sealed class ObjectGraph
  {
    static readonly CultureInfo CI = CultureInfo.InvariantCulture;
    static readonly Assembly Self = typeof(ObjectGraph).Assembly;
    readonly StringBuilder _out = new StringBuilder();
    readonly ObjectIDGenerator _ids = new ObjectIDGenerator();
    readonly Queue<string> _in;
    readonly List<object> _read = new List<object>();

    internal ObjectGraph() { }
    internal ObjectGraph(string text) { _in = new Queue<string>(text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)); }
    internal string Text => _out.ToString();
    internal bool End => _in.Count == 0;

    internal void Line(params object[] values)
    {
      foreach (var v in values) Put(v);
      _out.Append('\n');
    }

    void T(string token) => _out.Append(token).Append(' ');
    static string Esc(string s) => "'" + Regex.Replace(s, "[% \t\r\n]", m => "%" + ((int)m.Value[0]).ToString("X2"));
    static string Unesc(string s) => Regex.Replace(s.Substring(1), "%([0-9A-F]{2})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
    static bool Own(Type t) => t.Assembly == Self;

    static IEnumerable<FieldInfo> Fields(Type t)
    {
      for (; t != null; t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)) yield return f;
    }

    // A value type or string field, element or item is written without its type name: the reader knows it.
    static bool Known(Type declared) => declared != null && (declared == typeof(string) || declared.IsValueType && Nullable.GetUnderlyingType(declared) == null);
    static Type Arg(Type t, int i) => t.IsGenericType ? t.GetGenericArguments()[i] : null;

    void Put(object o, Type declared = null)
    {
      if (o == null) { T("~"); return; }
      var t = o.GetType();
      if (!t.IsValueType && !(o is string))
      {
        long id = _ids.GetId(o, out bool first);
        if (!first) { T("@" + id); return; }
      }
      if (!Known(declared)) T(Esc(Own(t) || Type.GetType(t.FullName) == t ? t.FullName : t.AssemblyQualifiedName));
      if (o is string s) T(Esc(s));
      else if (o is Color c) T(c.ToArgb().ToString(CI));
      else if (t.IsEnum) T(Convert.ToString(Convert.ChangeType(o, Enum.GetUnderlyingType(t)), CI));
      else if (o is double d) T(d.ToString("R", CI));
      else if (o is float f) T(f.ToString("R", CI));
      else if (t.IsPrimitive || o is decimal || o is Guid) T(Convert.ToString(o, CI));
      else if (o is Array a)
      {
        T(a.Length.ToString(CI));
        foreach (var e in a) Put(e, t.GetElementType());
      }
      else if (!Own(t) && o is IDictionary dict)
      {
        T(dict.Count.ToString(CI));
        var comparer = t.GetProperty("Comparer")?.GetValue(o);
        var standard = Arg(t, 0) == null ? null : typeof(EqualityComparer<>).MakeGenericType(Arg(t, 0)).GetProperty("Default").GetValue(null);
        Put(Equals(comparer, standard) ? null : comparer);
        foreach (DictionaryEntry e in dict) { Put(e.Key, Arg(t, 0)); Put(e.Value, Arg(t, 1)); }
      }
      else if (!Own(t) && o is IList list)
      {
        T(list.Count.ToString(CI));
        foreach (var e in list) Put(e, Arg(t, 0));
      }
      else foreach (var field in Fields(t)) Put(field.GetValue(o), field.FieldType);
    }

    internal object Get(Type declared = null)
    {
      Type t = declared;
      if (!Known(declared) || declared == typeof(string) && _in.Peek() == "~")
      {
        string k = _in.Dequeue();
        if (k == "~") return null;
        if (k[0] == '@') return _read[int.Parse(k.Substring(1), CI) - 1];
        t = Self.GetType(Unesc(k)) ?? Type.GetType(Unesc(k), true);
      }
      if (t == typeof(string)) return Unesc(_in.Dequeue());
      if (t == typeof(Color)) return Color.FromArgb(int.Parse(_in.Dequeue(), CI));
      if (t.IsEnum) return Enum.ToObject(t, Convert.ChangeType(_in.Dequeue(), Enum.GetUnderlyingType(t), CI));
      if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(_in.Dequeue(), t, CI);
      if (t == typeof(Guid)) return Guid.Parse(_in.Dequeue());
      int slot = _read.Count;
      if (!t.IsValueType) _read.Add(null);
      if (t.IsArray)
      {
        var a = Array.CreateInstance(t.GetElementType(), int.Parse(_in.Dequeue(), CI));
        _read[slot] = a;
        for (int i = 0; i < a.Length; i++) a.SetValue(Get(t.GetElementType()), i);
        return a;
      }
      if (!Own(t) && typeof(IDictionary).IsAssignableFrom(t))
      {
        int n = int.Parse(_in.Dequeue(), CI);
        var comparer = Get();
        var d = (IDictionary)(comparer == null ? Activator.CreateInstance(t) : Activator.CreateInstance(t, comparer));
        _read[slot] = d;
        for (int i = 0; i < n; i++) d.Add(Get(Arg(t, 0)), Get(Arg(t, 1)));
        return d;
      }
      if (!Own(t) && typeof(IList).IsAssignableFrom(t))
      {
        int n = int.Parse(_in.Dequeue(), CI);
        var l = (IList)Activator.CreateInstance(t);
        _read[slot] = l;
        for (int i = 0; i < n; i++) l.Add(Get(Arg(t, 0)));
        return l;
      }
      var o = FormatterServices.GetUninitializedObject(t);
      if (!t.IsValueType) _read[slot] = o;
      foreach (var field in Fields(t)) field.SetValue(o, Get(field.FieldType));
      return o;
    }
  }
}
