/*
 * Reads vector GIS files through GDAL/OGR and adds the features of each file's first layer to a
 * Rhino document on the chosen layer. Import opens every path and builds a transformation from the
 * layer's spatial reference to WGS84. For the first file only, and only if the document lacks the
 * named anchor, it sets the earth anchor point. Each feature with geometry then goes through
 * Points, which adds a point object per vertex, and Decompose, which adds one mesh. Both copy the
 * feature's set fields as user strings and report progress to the modal stored in _modal by
 * Import.
 */
using Rhino;
using Rhino.Geometry;
using Eto.Forms;
using OSGeo.OGR;
using OSGeo.OSR;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Chameleon.UI.Modals;

namespace Chameleon.Import
{
  public class GisImporter
  {
    /// <summary>
    /// Assigned at the start of Import so that SetSuccess and SetError, called deep inside the
    /// decomposition helpers, can reach the modal; when it is null, progress reporting is skipped.
    /// </summary>
    private ImportToLayerModal _modal;

    private void SetSuccess()
    {
      if (_modal != null)
      {
        // Invoke marshals the update onto the UI thread, because the import may run on another
        // thread.
        Application.Instance.Invoke(() => _modal.UpdateProgressSuccess());
      }
    }

    private void SetError()
    {
      if (_modal != null)
      {
        Application.Instance.Invoke(() => _modal.UpdateProgressError());
      }
    }

    public void Import(string[] paths, int selectedLayerIndex, RhinoDoc doc, ImportToLayerModal modal)
    {
      GdalConfiguration.ConfigureOgr();
      GdalConfiguration.ConfigureGdal();
      _modal = modal;

      // A null EarthAnchorPoint also yields true, since null never equals the name.
      var needToConfigureEap = !(doc.EarthAnchorPoint?.Name == "ChameleonEAP");

      foreach (var path in paths)
      {
        RhinoApp.WriteLine("Importing " + path);
        var dataSource = Ogr.Open(path, 0);
        var layers = new List<OSGeo.OGR.Layer>();

        for (var i = 0; i < dataSource.GetLayerCount(); ++i)
        {
          var layer = dataSource.GetLayerByIndex(i);
          if (layer == null)
          {
            Console.WriteLine("FAILURE: Couldn't fetch advertised layer " + i);
            throw new ApplicationException("Couldn't fetch advertised layer " + i);
          }
          layers.Add(layer);
        }

        var spatialReference = layers[0].GetSpatialRef();
        var wgs = new SpatialReference("");
        wgs.SetWellKnownGeogCS("WGS84");
        var coordTransform = new CoordinateTransformation(spatialReference, wgs);

        if (needToConfigureEap)
        {
          // Cleared at once so later paths keep the anchor derived from the first file.
          needToConfigureEap = false;
          Envelope env = new Envelope();
          // The 1 forces OGR to compute the extent even when that requires a scan.
          layers[0].GetExtent(env, 1);

          var envMin = new Point3d();
          var envMax = new Point3d();
          envMin.X = env.MinX;
          envMin.Y = env.MinY;
          envMax.X = env.MaxX;
          envMax.Y = env.MaxY;

          // Extent centre in source units, for example X 10..20 and Y 40..50 give (15, 45, 0).
          // After the transform, element 0 is used as longitude and element 1 as latitude.
          double[] basePointMinMaxAverage = new double[]{
            (envMin.X+envMax.X)/2,
            (envMin.Y+envMax.Y)/2,
            envMin.Z
          };
          coordTransform.TransformPoint(basePointMinMaxAverage);
          var basePoint = new Point3d(basePointMinMaxAverage[0], basePointMinMaxAverage[1], basePointMinMaxAverage[2]);
          doc.EarthAnchorPoint = new EarthAnchorPoint()
          {
            EarthBasepointLatitude = basePoint.Y,
            EarthBasepointLongitude = basePoint.X,
            ModelEast = Vector3d.XAxis,
            ModelNorth = Vector3d.YAxis,
            Name = "ChameleonEAP",
            EarthBasepointElevation = 0.0,
            ModelBasePoint = Point3d.Origin
          };
        }

        var importedCount = 0;
        var layerDef = layers[0].GetLayerDefn();
        // The 0 tells OGR not to force a full scan for the count.
        long objectsCount = layers[0].GetFeatureCount(0);
        Application.Instance.Invoke(() => modal.SetDetectedObjectsCount(objectsCount));
        Feature feat;
        while ((feat = layers[0].GetNextFeature()) != null)
        {
          if (feat.GetGeometryRef() != null)
          {
            // Both handlers run for every feature; Points contributes for geometries that expose
            // vertices directly, and Decompose for polygon-like types.
            Points(feat, coordTransform, layerDef, selectedLayerIndex, doc);
            Decompose(feat, coordTransform, layerDef, selectedLayerIndex, doc);
            ++importedCount;
          }
        }
      }
    }

    private void Points(Feature feat, CoordinateTransformation coordTransform, FeatureDefn def, int layerIndex, RhinoDoc doc)
    {
      var geometry = feat.GetGeometryRef();
      // Only the vertices reported by the top-level geometry are visited, and every one becomes a
      // separate point object carrying the same feature attributes.
      for (var i = 0; i < geometry.GetPointCount(); ++i)
      {
        Point3d point = GetPoint(geometry, i, coordTransform);
        var objectId = doc.Objects.AddPoint(point, new ObjectAttributes() { LayerIndex = layerIndex });
        SetSuccess();

        HandleAttributes(def, feat, doc.Objects.FindId(objectId));
      }
    }

    private class PointEqualityComparer : IEqualityComparer<Point3d>
    {
      public bool Equals(Point3d x, Point3d y)
      {
        return x.X == y.X && x.Y == y.Y && x.Z == y.Z;
      }

      public int GetHashCode(Point3d obj)
      {
        return obj.GetHashCode();
      }
    }
    private static void HandleAttributes(FeatureDefn def, Feature feat, RhinoObject rhinoObject)
    {
      // Only fields set on this feature are copied, each under its field name with its value
      // rendered as a string.
      for (int i = 0; i < def.GetFieldCount(); i++)
      {
        if (feat.IsFieldSet(i))
        {
          FieldDefn fieldDef = def.GetFieldDefn(i);
          var attrName = fieldDef.GetName();
          var attrValue = feat.GetFieldAsString(i);
          rhinoObject.Attributes.SetUserString(attrName, attrValue);
        }
      }
    }

    private static Point3d GetPoint(Geometry geometry, int pointIndex, CoordinateTransformation coordTransform)
    {
      double[] xyz = new double[3];
      xyz[0] = geometry.GetX(pointIndex);
      xyz[1] = geometry.GetY(pointIndex);
      xyz[2] = geometry.GetZ(pointIndex);
      // A NaN Z, as read from 2D data, is replaced by 0 so the transform and the conversion
      // receive finite input.
      if (Double.IsNaN(geometry.GetZ(pointIndex)))
      {
        xyz[2] = 0.0;
      }
      coordTransform.TransformPoint(xyz);
      var point = new Point3d() { X = xyz[0], Y = xyz[1], Z = xyz[2] };
      return CoordUtils.WGSToXYZ(point);
    }

    private void Decompose(Feature feat, CoordinateTransformation coordTransform, FeatureDefn def, int layerIndex, RhinoDoc doc)
    {
      Geometry geometry = feat.GetGeometryRef();
      int sz = geometry.GetGeometryCount();
      var type = geometry.GetGeometryName();

      // Point features produce no mesh and no progress update here; Points has already handled and
      // reported them.
      if (type == "POINT") return;
      Guid objectId;
      if (type == "MULTIPOLYGON")
      {
        var result = new Mesh();
        for (int i = 0; i < sz; i++)
        {
          DecomposePolygon(geometry.GetGeometryRef(i), coordTransform, result);
        }
        objectId = doc.Objects.AddMesh(result, new ObjectAttributes() { LayerIndex = layerIndex });
      }
      else if (type == "GEOMETRYCOLLECTION")
      {
        var result = new Mesh();
        for (var i = 0; i < sz; i++)
        {
          DecomposeGeometryCollection(geometry.GetGeometryRef(i), coordTransform, result, doc);
        }
        result.FaceNormals.ComputeFaceNormals();
        result.Normals.ComputeNormals();
        result.Compact();

        // SolidOrientation returns -1 for a closed mesh whose normals point inward, so the mesh is
        // flipped to face outward; open meshes return 0 and stay as they are.
        if (-1 == result.SolidOrientation())
        {
          result.Flip(true, true, true);
        }
        objectId = doc.Objects.AddMesh(result, new ObjectAttributes() { LayerIndex = layerIndex });
      }
      else if (type == "POLYGON")
      {
        var result = new Mesh();
        DecomposePolygon(geometry, coordTransform, result);
        objectId = doc.Objects.AddMesh(result, new ObjectAttributes() { LayerIndex = layerIndex });
      }
      else
      {
        RhinoApp.WriteLine("Not yet supported top level geometry type ({0})", type);
        SetError();
        return;
      }
      // AddMesh returns Guid.Empty when the document rejects the mesh, and then no attributes are
      // attached.
      if (objectId == Guid.Empty)
      {
        RhinoApp.WriteLine("Error: Empty object");
        SetError();
        return;
      }
      SetSuccess();

      HandleAttributes(def, feat, doc.Objects.FindId(objectId));
    }

    private static void DecomposeGeometryCollection(Geometry geometry, CoordinateTransformation coordTransform, Mesh result, RhinoDoc doc)
    {
      var count = geometry.GetGeometryCount();
      var type = geometry.GetGeometryName();
      // Multipolygon members are meshed polygon by polygon. Any other member is read as a set of
      // faces, each reduced to a single triangle.
      if (type == "MULTIPOLYGON")
      {
        for (int i = 0; i < count; i++)
        {
          var part = geometry.GetGeometryRef(i);
          HandlePolygon(part, coordTransform, result, doc);
        }
      }
      else
      {
        for (var i = 0; i < count; i++)
        {
          var face = geometry.GetGeometryRef(i);
          // Only the first ring of each face is used, and only its first three vertices. A closed
          // triangle ring A,B,C,A therefore yields A,B,C.
          HandleTriangle(face.GetGeometryRef(0), coordTransform, result);
        }
      }
    }

    private static void DecomposePolygon(Geometry geometry, CoordinateTransformation coordTransform, Mesh result)
    {
      var sz = geometry.GetGeometryCount();
      // Ring 0 is the outer boundary. A degree 1 interpolated curve keeps the ring's straight
      // segments, which TryGetPolyline relies on.
      var outerCurve = GetCurve(geometry.GetGeometryRef(0), coordTransform);
      // Only a polygon without inner rings is meshed here; with holes, nothing is appended and a
      // message is written instead.
      if (sz == 1)
      {
        outerCurve.TryGetPolyline(out Polyline boundary);
        var m = Mesh.CreateFromClosedPolyline(boundary);

        if (m != null)
        {
          result.Append(m);
        }
      }
      else
      {
        RhinoApp.WriteLine("Error: Not implemented");
      }
    }

    private static Curve GetCurve(Geometry geometry, CoordinateTransformation coordTransform)
    {
      var points = new List<Point3d>();
      for (int pointIndex = 0; pointIndex < geometry.GetPointCount(); ++pointIndex)
      {
        points.Add(GetPoint(geometry, pointIndex, coordTransform));
      }
      return Curve.CreateInterpolatedCurve(points, 1);
    }

    /// <summary>
    /// Input has only 3 points, interpret as triangle
    /// </summary>
    private static void HandleTriangle(Geometry geometry, CoordinateTransformation coordTransform, Mesh mesh)
    {
      // Each triangle adds three new vertices, so vertices are not shared between neighbouring
      // triangles.
      var p1 = GetPoint(geometry, 0, coordTransform);
      var p2 = GetPoint(geometry, 1, coordTransform);
      var p3 = GetPoint(geometry, 2, coordTransform);

      mesh.Faces.AddFace(
          mesh.Vertices.Add(p1),
          mesh.Vertices.Add(p2),
          mesh.Vertices.Add(p3));
    }

    private static void HandlePolygon(Geometry geometry, CoordinateTransformation coordTransform, Mesh result, RhinoDoc doc)
    {
      var sz = geometry.GetGeometryCount();
      var outerCurve = GetCurve(geometry.GetGeometryRef(0), coordTransform);
      if (sz == 1)
      {
        // The tolerance is 0.001 in model units. A null result is skipped.
        var m = Mesh.CreateFromPlanarBoundary(outerCurve, MeshingParameters.FastRenderMesh, 0.001);
        if (m != null)
        {
          result.Append(m);
        }
        // This unifies normals across the whole accumulated mesh, not just the part that was
        // appended.
        result.UnifyNormals();
      }
      else
      {
        var curves = new List<Curve>() { outerCurve };
        for (var i = 1; i < sz; i++)
        {
          curves.Add(GetCurve(geometry.GetGeometryRef(i), coordTransform));
        }
        // The outer ring plus every inner ring go to CreatePlanarBreps so the holes are cut out.
        // Only the first resulting brep is meshed.
        var breps = Brep.CreatePlanarBreps(curves, 0.001);
        if (breps == null)
        {
          RhinoApp.WriteLine("Error: Cannot construct brep shape");
        }
        else
        {
          result.Append(Mesh.CreateFromBrep(breps[0], MeshingParameters.FastRenderMesh));
        }
      }
    }
  }
}
