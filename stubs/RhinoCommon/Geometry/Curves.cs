// Stand-in for the Rhino host (RhinoCommon): geometry base, points, polyline curves and area properties, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
    /// <summary>
    /// Imitates RhinoCommon geometry in which every curve is a polyline. GeometryBase routes
    /// bounding boxes, transforms and duplication through each subclass's point list via Points,
    /// Map and CopyData. AreaMassProperties adds up (area, area times centroid) pieces from G's
    /// polygon helpers and divides by the total area.
    /// </summary>
    public abstract class GeometryBase
    {
        ArchivableDictionary _userDictionary;
        public ArchivableDictionary UserDictionary => _userDictionary ??= new ArchivableDictionary();
        public abstract ObjectType ObjectType { get; }
        public virtual bool IsValid => Points().Any();
        internal abstract IEnumerable<Point3d> Points();
        internal abstract void Map(Func<Point3d, Point3d> f);
        internal abstract void CopyData();

        public BoundingBox GetBoundingBox(bool accurate) => BoundingBox.Of(Points());

        public GeometryBase Duplicate()
        {
            var g = (GeometryBase)MemberwiseClone();
            g.CopyData();
            g._userDictionary = _userDictionary?.Clone();
            return g;
        }

        public bool Transform(Transform xform)
        {
            Map(xform.Apply);
            // This stub always reports success, unlike RhinoCommon, which returns false when the
            // transform fails.
            return true;
        }

        public bool Translate(double x, double y, double z) => Transform(Rhino.Geometry.Transform.Translation(x, y, z));
    }

    public class Point : GeometryBase
    {
        public Point(Point3d location) { Location = location; }
        public Point3d Location { get; set; }
        public override ObjectType ObjectType => ObjectType.Point;
        internal override IEnumerable<Point3d> Points() { yield return Location; }
        internal override void Map(Func<Point3d, Point3d> f) => Location = f(Location);
        internal override void CopyData() { }
    }

    public class Polyline : List<Point3d>
    {
        public Polyline() { }
        public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
        public NurbsCurve ToNurbsCurve() => Count < 2 ? null : new NurbsCurve(this);
    }

    // every curve is a polyline (degree 1); a closed one repeats its first point at the end
    public abstract class Curve : GeometryBase
    {
        internal List<Point3d> P = new List<Point3d>();
        public override ObjectType ObjectType => ObjectType.Curve;
        public override bool IsValid => P.Count >= 2;
        internal override IEnumerable<Point3d> Points() => P;
        internal override void Map(Func<Point3d, Point3d> f) { for (int i = 0; i < P.Count; i++) P[i] = f(P[i]); }
        internal override void CopyData() => P = new List<Point3d>(P);

        public bool IsClosed => P.Count >= 4 && P[0].DistanceTo(P[P.Count - 1]) <= 1e-10;
        public bool IsPlanar(double tolerance) => G.IsPlanar(P, tolerance);
        public NurbsCurve ToNurbsCurve() => new NurbsCurve(P);

        public bool Reverse()
        {
            P.Reverse();
            return true;
        }

        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(P);
            return true;
        }

        public CurveOrientation ClosedCurveOrientation()
        {
            var z = IsClosed ? G.Newell(P).Z : 0;
            return z > 0 ? CurveOrientation.CounterClockwise : z < 0 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
        }

        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance) =>
            IsClosed ? G.Contains(P.Select(p => G.To2D(p, plane)).ToList(), G.To2D(testPoint, plane), tolerance) : PointContainment.Unset;

        /// <summary>
        /// The degree is ignored and the result is the polyline through the points, unlike
        /// RhinoCommon, which fits a smooth curve of that degree.
        /// </summary>
        public static Curve CreateInterpolatedCurve(IEnumerable<Point3d> points, int degree)
        {
            var list = points.ToList();
            return list.Count < 2 ? null : new NurbsCurve(list);
        }

        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) =>
            G.Chain(inputCurves.Where(c => c != null).Select(c => c.P), joinTolerance).Select(p => (Curve)new NurbsCurve(p)).ToArray();
    }

    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points) { P = new List<Point3d>(points); }
    }

    public class AreaMassProperties
    {
        AreaMassProperties() { }
        public double Area { get; private set; }
        public Point3d Centroid { get; private set; }

        public static AreaMassProperties Compute(Curve closedPlanarCurve) => Compute(closedPlanarCurve, 0.001);
        public static AreaMassProperties Compute(Curve closedPlanarCurve, double planarTolerance) => Of(Parts(closedPlanarCurve, planarTolerance));
        /// <summary>
        /// The moment flags are ignored: area and centroid are always computed.
        /// </summary>
        public static AreaMassProperties Compute(Brep brep, bool area, bool firstMoments, bool secondMoments, bool productMoments) => Of(Parts(brep, 0));
        public static AreaMassProperties Compute(Surface surface, bool area, bool firstMoments, bool secondMoments, bool productMoments) => Of(Parts(surface, 0));
        public static AreaMassProperties Compute(Mesh mesh, bool area, bool firstMoments, bool secondMoments, bool productMoments) => Of(Parts(mesh, 0));
        public static AreaMassProperties Compute(IEnumerable<GeometryBase> geometry) => Of(geometry.SelectMany(g => Parts(g, 0.001) ?? []).ToList());

        // pieces as (area, area * centroid)
        static List<(double A, Vector3d M)> Parts(GeometryBase g, double tolerance) => g switch
        {
            Curve c => c.IsClosed && c.IsPlanar(tolerance) ? [G.LoopMass(G.Open(c.P), G.Normal(c.P))] : null,
            Surface s => Parts(s.ToBrep(), tolerance),
            Brep b => b.F.Select(G.FaceMass).ToList(),
            Mesh m => m.Fc.SelectMany(f => Enumerable.Range(1, f.Length - 2).Select(i => G.Triangle(m.V[f[0]], m.V[f[i]], m.V[f[i + 1]]))).ToList(),
            _ => null
        };

        static AreaMassProperties Of(List<(double A, Vector3d M)> parts)
        {
            if (parts == null || parts.Count == 0) return null;
            double a = parts.Sum(p => p.A);
            var m = parts.Aggregate(new Vector3d(), (s, p) => s + p.M);
            return new AreaMassProperties { Area = a, Centroid = a == 0 ? Point3d.Origin : Point3d.Origin + m / a };
        }
    }
}
