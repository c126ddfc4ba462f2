// Stand-in for GDAL's C# bindings (OSGeo.OGR, OSGeo.OSR) and GdalConfiguration: thin P/Invoke over libgdal.so.32 (Debian's libgdal32).
using System;
using System.Runtime.InteropServices;
using OSGeo;

public static class GdalConfiguration
{
  /// <summary>
  /// Only registers the OGR drivers; the GdalConfiguration shipped with the GDAL native packages
  /// also sets the native library path and GDAL_DATA.
  /// </summary>
  public static void ConfigureOgr() => Native.OGRRegisterAll();
  public static void ConfigureGdal() => Native.GDALAllRegister();
}

namespace OSGeo
{
  internal static class Native
  {
    const string Lib = "libgdal.so.32";
    [DllImport(Lib)] public static extern void OGRRegisterAll();
    [DllImport(Lib)] public static extern void GDALAllRegister();
    [DllImport(Lib)] public static extern IntPtr CPLGetLastErrorMsg();
    [DllImport(Lib)] public static extern IntPtr OGROpen(string path, int update, IntPtr driver);
    [DllImport(Lib)] public static extern void OGR_DS_Destroy(IntPtr ds);
    [DllImport(Lib)] public static extern int OGR_DS_GetLayerCount(IntPtr ds);
    [DllImport(Lib)] public static extern IntPtr OGR_DS_GetLayer(IntPtr ds, int i);
    [DllImport(Lib)] public static extern IntPtr OGR_L_GetSpatialRef(IntPtr layer);
    [DllImport(Lib)] public static extern int OGR_L_GetExtent(IntPtr layer, [In, Out] double[] envelope, int force);
    [DllImport(Lib)] public static extern IntPtr OGR_L_GetLayerDefn(IntPtr layer);
    [DllImport(Lib)] public static extern long OGR_L_GetFeatureCount(IntPtr layer, int force);
    [DllImport(Lib)] public static extern IntPtr OGR_L_GetNextFeature(IntPtr layer);
    [DllImport(Lib)] public static extern int OGR_FD_GetFieldCount(IntPtr defn);
    [DllImport(Lib)] public static extern IntPtr OGR_FD_GetFieldDefn(IntPtr defn, int i);
    [DllImport(Lib)] public static extern IntPtr OGR_Fld_GetNameRef(IntPtr field);
    [DllImport(Lib)] public static extern void OGR_F_Destroy(IntPtr feature);
    [DllImport(Lib)] public static extern IntPtr OGR_F_GetGeometryRef(IntPtr feature);
    [DllImport(Lib)] public static extern int OGR_F_IsFieldSet(IntPtr feature, int i);
    [DllImport(Lib)] public static extern IntPtr OGR_F_GetFieldAsString(IntPtr feature, int i);
    [DllImport(Lib)] public static extern int OGR_G_GetPointCount(IntPtr geometry);
    [DllImport(Lib)] public static extern double OGR_G_GetX(IntPtr geometry, int i);
    [DllImport(Lib)] public static extern double OGR_G_GetY(IntPtr geometry, int i);
    [DllImport(Lib)] public static extern double OGR_G_GetZ(IntPtr geometry, int i);
    [DllImport(Lib)] public static extern int OGR_G_GetGeometryCount(IntPtr geometry);
    [DllImport(Lib)] public static extern IntPtr OGR_G_GetGeometryRef(IntPtr geometry, int i);
    [DllImport(Lib)] public static extern IntPtr OGR_G_GetGeometryName(IntPtr geometry);
    [DllImport(Lib)] public static extern IntPtr OSRNewSpatialReference(string wkt);
    [DllImport(Lib)] public static extern void OSRRelease(IntPtr srs);
    [DllImport(Lib)] public static extern int OSRSetWellKnownGeogCS(IntPtr srs, string name);
    [DllImport(Lib)] public static extern void OSRSetAxisMappingStrategy(IntPtr srs, int strategy);
    [DllImport(Lib)] public static extern IntPtr OCTNewCoordinateTransformation(IntPtr source, IntPtr target);
    [DllImport(Lib)] public static extern void OCTDestroyCoordinateTransformation(IntPtr transformation);
    [DllImport(Lib)] public static extern int OCTTransform(IntPtr transformation, int count, ref double x, ref double y, ref double z);

    public static string Text(IntPtr p) => p == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(p);

    public static Exception Error(string what)
    {
      var detail = Text(CPLGetLastErrorMsg());
      return new ApplicationException(string.IsNullOrEmpty(detail) ? what : what + ": " + detail);
    }
  }
}

namespace OSGeo.OGR
{
  public class Ogr
  {
    public static DataSource Open(string path, int update)
    {
      var h = Native.OGROpen(path, update, IntPtr.Zero);
      return h != IntPtr.Zero ? new DataSource(h) : throw Native.Error("Cannot open " + path);
    }
  }

  public class DataSource
  {
    readonly IntPtr _h;
    internal DataSource(IntPtr h) { _h = h; }
    ~DataSource() { Native.OGR_DS_Destroy(_h); }
    public int GetLayerCount() => Native.OGR_DS_GetLayerCount(_h);
    public Layer GetLayerByIndex(int i)
    {
      var h = Native.OGR_DS_GetLayer(_h, i);
      return h == IntPtr.Zero ? null : new Layer(h, this);
    }
  }

  public class Layer
  {
    readonly IntPtr _h;
    readonly DataSource _owner;
    internal Layer(IntPtr h, DataSource owner) { _h = h; _owner = owner; }
    public OSR.SpatialReference GetSpatialRef()
    {
      var h = Native.OGR_L_GetSpatialRef(_h);
      return h == IntPtr.Zero ? null : new OSR.SpatialReference(h, this);
    }
    public int GetExtent(Envelope extent, int force)
    {
      var e = new double[4];
      var err = Native.OGR_L_GetExtent(_h, e, force);
      extent.MinX = e[0]; extent.MaxX = e[1]; extent.MinY = e[2]; extent.MaxY = e[3];
      return err;
    }
    public FeatureDefn GetLayerDefn() => new FeatureDefn(Native.OGR_L_GetLayerDefn(_h), this);
    public long GetFeatureCount(int force) => Native.OGR_L_GetFeatureCount(_h, force);
    public Feature GetNextFeature()
    {
      var h = Native.OGR_L_GetNextFeature(_h);
      return h == IntPtr.Zero ? null : new Feature(h, this);
    }
  }

  public class Envelope
  {
    public double MinX, MaxX, MinY, MaxY;
  }

  public class FeatureDefn
  {
    readonly IntPtr _h;
    readonly Layer _owner;
    internal FeatureDefn(IntPtr h, Layer owner) { _h = h; _owner = owner; }
    public int GetFieldCount() => Native.OGR_FD_GetFieldCount(_h);
    public FieldDefn GetFieldDefn(int i) => new FieldDefn(Native.OGR_FD_GetFieldDefn(_h, i), this);
  }

  public class FieldDefn
  {
    readonly IntPtr _h;
    readonly FeatureDefn _owner;
    internal FieldDefn(IntPtr h, FeatureDefn owner) { _h = h; _owner = owner; }
    public string GetName() => Native.Text(Native.OGR_Fld_GetNameRef(_h));
  }

  public class Feature
  {
    readonly IntPtr _h;
    readonly Layer _owner;
    internal Feature(IntPtr h, Layer owner) { _h = h; _owner = owner; }
    ~Feature() { Native.OGR_F_Destroy(_h); }
    public Geometry GetGeometryRef()
    {
      var h = Native.OGR_F_GetGeometryRef(_h);
      return h == IntPtr.Zero ? null : new Geometry(h, this);
    }
    public bool IsFieldSet(int i) => Native.OGR_F_IsFieldSet(_h, i) != 0;
    public string GetFieldAsString(int i) => Native.Text(Native.OGR_F_GetFieldAsString(_h, i));
  }

  public class Geometry
  {
    readonly IntPtr _h;
    readonly object _owner;
    internal Geometry(IntPtr h, object owner) { _h = h; _owner = owner; }
    public int GetPointCount() => Native.OGR_G_GetPointCount(_h);
    public double GetX(int i) => Native.OGR_G_GetX(_h, i);
    public double GetY(int i) => Native.OGR_G_GetY(_h, i);
    public double GetZ(int i) => Native.OGR_G_GetZ(_h, i);
    public int GetGeometryCount() => Native.OGR_G_GetGeometryCount(_h);
    public Geometry GetGeometryRef(int i)
    {
      var h = Native.OGR_G_GetGeometryRef(_h, i);
      return h == IntPtr.Zero ? null : new Geometry(h, this);
    }
    public string GetGeometryName() => Native.Text(Native.OGR_G_GetGeometryName(_h));
  }
}

namespace OSGeo.OSR
{
  public class SpatialReference
  {
    internal readonly IntPtr Handle;
    readonly object _owner;
    internal SpatialReference(IntPtr h, object owner) { Handle = h; _owner = owner; }
    /// <summary>
    /// Unlike the GDAL bindings' constructor, which keeps GDAL 3's authority-compliant axis order
    /// (latitude first for EPSG:4326), this one switches every new reference to the traditional
    /// order, so points transformed here keep x as longitude.
    /// </summary>
    public SpatialReference(string wkt)
    {
      Handle = Native.OSRNewSpatialReference(wkt);
      if (Handle == IntPtr.Zero) throw Native.Error("Invalid spatial reference");
      Native.OSRSetAxisMappingStrategy(Handle, 0); // OAMS_TRADITIONAL_GIS_ORDER: x = longitude/easting
    }
    ~SpatialReference() { if (_owner == null) Native.OSRRelease(Handle); }
    public int SetWellKnownGeogCS(string name) => Native.OSRSetWellKnownGeogCS(Handle, name);
  }

  public class CoordinateTransformation
  {
    readonly IntPtr _h;
    readonly SpatialReference _source, _target;
    public CoordinateTransformation(SpatialReference source, SpatialReference target)
    {
      if (source == null || target == null) throw new ArgumentNullException(source == null ? nameof(source) : nameof(target), "No spatial reference (a shapefile needs its .prj)");
      _source = source;
      _target = target;
      _h = Native.OCTNewCoordinateTransformation(source.Handle, target.Handle);
      if (_h == IntPtr.Zero) throw Native.Error("Cannot create coordinate transformation");
    }
    ~CoordinateTransformation() { if (_h != IntPtr.Zero) Native.OCTDestroyCoordinateTransformation(_h); }
    public void TransformPoint(double[] xyz)
    {
      if (Native.OCTTransform(_h, 1, ref xyz[0], ref xyz[1], ref xyz[2]) == 0) throw Native.Error("Cannot transform point");
    }
  }
}
