// Stand-in for the Rhino host (RhinoCommon): plane sections and the polygon algorithms behind the geometry, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Face = System.Collections.Generic.List<System.Collections.Generic.List<Rhino.Geometry.Point3d>>;
using P2 = System.ValueTuple<double, double>;

namespace Rhino.Geometry.Intersect
{
    /// <summary>
    /// Cuts breps and meshes with a plane, handling every face only as planar point loops.
    /// G.Section finds where each loop edge crosses the plane, orders those hits along the cut
    /// direction, pairs them into segments and joins the segments with G.Chain into open or closed
    /// polylines. G also holds the polygon math used by the curve, area and mesh code: Newell
    /// normals, planarity checks, signed area and centroid sums, point-in-polygon tests, and ear
    /// clipping with holes bridged into the outer loop. RhinoCommon intersects the true surfaces
    /// instead.
    /// </summary>
    public static class Intersection
    {
        public static bool BrepPlane(Brep brep, Plane plane, double tolerance, out Curve[] intersectionCurves, out Point3d[] intersectionPoints)
        {
            intersectionCurves = G.Section(brep.F, plane, tolerance).Select(c => (Curve)new NurbsCurve(c)).ToArray();
            // This stub never reports isolated intersection points, whereas RhinoCommon can return
            // points where the plane only touches the brep.
            intersectionPoints = new Point3d[0];
            // Always true here; RhinoCommon returns false when the intersection fails.
            return true;
        }

        public static Polyline[] MeshPlane(Mesh mesh, Plane plane)
        {
            var chains = G.Section(mesh.Loops().Select(l => new Face { l }), plane, 1e-6);
            return chains.Count == 0 ? null : chains.Select(c => new Polyline(c)).ToArray();
        }
    }
}

namespace Rhino.Geometry
{
    internal static class G
    {
        internal static Vector3d Newell(List<Point3d> l)
        {
            var n = new Vector3d();
            for (int i = 1; i + 1 < l.Count; i++) n += Vector3d.CrossProduct(l[i] - l[0], l[i + 1] - l[0]);
            return n;
        }

        // unit normal of a polygon; for collinear points world Z
        internal static Vector3d Normal(List<Point3d> l)
        {
            var n = Newell(l);
            if (n.Length < 1e-12 && l.Count > 2)
            {
                var far = l.OrderBy(p => -p.DistanceTo(l[0])).First() - l[0];
                n = l.Select(p => Vector3d.CrossProduct(far, p - l[0])).OrderBy(v => -v.Length).First();
            }
            return n.Unitize() ? n : Vector3d.ZAxis;
        }

        internal static List<Point3d> Open(IEnumerable<Point3d> points)
        {
            var l = points.ToList();
            if (l.Count > 1 && l[0].DistanceTo(l[l.Count - 1]) <= 1e-10) l.RemoveAt(l.Count - 1);
            return l;
        }

        internal static bool IsPlanar(List<Point3d> l, double tolerance)
        {
            if (l.Count < 4) return true;
            var n = Normal(l);
            var c = Point3d.Origin + l.Aggregate(new Vector3d(), (s, p) => s + (p - Point3d.Origin)) / l.Count;
            return l.All(p => Math.Abs((p - c) * n) <= tolerance);
        }

        internal static Face Copy(Face f) => f.Select(l => new List<Point3d>(l)).ToList();

        internal static (long, long, long) Key(Point3d p) => ((long)Math.Round(p.X * 1e6), (long)Math.Round(p.Y * 1e6), (long)Math.Round(p.Z * 1e6));

        // how many loop edges run along each edge (by position): 2 everywhere means closed
        internal static Dictionary<((long, long, long), (long, long, long)), int> EdgeUses(IEnumerable<List<Point3d>> loops)
        {
            var uses = new Dictionary<((long, long, long), (long, long, long)), int>();
            foreach (var l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    var a = Key(l[i]);
                    var b = Key(l[(i + 1) % l.Count]);
                    if (a.Equals(b)) continue;
                    var k = a.CompareTo(b) < 0 ? (a, b) : (b, a);
                    uses[k] = uses.TryGetValue(k, out var n) ? n + 1 : 1;
                }
            return uses;
        }

        // (area, area * centroid) of a polygon; holes of a face are subtracted
        internal static (double A, Vector3d M) LoopMass(List<Point3d> l, Vector3d n)
        {
            double a = 0;
            var m = new Vector3d();
            for (int i = 1; i + 1 < l.Count; i++)
            {
                var t = Vector3d.CrossProduct(l[i] - l[0], l[i + 1] - l[0]) * n / 2;
                a += t;
                m += ((l[0] - Point3d.Origin) + (l[i] - Point3d.Origin) + (l[i + 1] - Point3d.Origin)) * (t / 3);
            }
            return a < 0 ? (-a, -m) : (a, m);
        }

        internal static (double A, Vector3d M) FaceMass(Face f)
        {
            var n = Normal(f[0]);
            var (a, m) = LoopMass(f[0], n);
            foreach (var hole in f.Skip(1))
            {
                var (ha, hm) = LoopMass(hole, n);
                a -= ha;
                m -= hm;
            }
            return (a, m);
        }

        internal static (double A, Vector3d M) Triangle(Point3d a, Point3d b, Point3d c)
        {
            var area = Vector3d.CrossProduct(b - a, c - a).Length / 2;
            return (area, ((a - Point3d.Origin) + (b - Point3d.Origin) + (c - Point3d.Origin)) * (area / 3));
        }

        internal static P2 To2D(Point3d p, Plane plane)
        {
            var v = p - plane.Origin;
            return (v * plane.XAxis, v * plane.YAxis);
        }

        internal static PointContainment Contains(List<P2> poly, P2 t, double tolerance)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                var (ax, ay) = poly[j];
                var (bx, by) = poly[i];
                double dx = bx - ax, dy = by - ay, len = dx * dx + dy * dy;
                double s = len == 0 ? 0 : Math.Max(0, Math.Min(1, ((t.Item1 - ax) * dx + (t.Item2 - ay) * dy) / len));
                double ex = ax + s * dx - t.Item1, ey = ay + s * dy - t.Item2;
                if (Math.Sqrt(ex * ex + ey * ey) <= tolerance) return PointContainment.Coincident;
                if ((ay > t.Item2) != (by > t.Item2) && t.Item1 < dx * (t.Item2 - ay) / dy + ax) inside = !inside;
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        // is loop `inner` coplanar with and inside loop `outer`
        internal static bool Inside(List<Point3d> outer, Vector3d outerNormal, List<Point3d> inner, Vector3d innerNormal, double tolerance)
        {
            if (Vector3d.CrossProduct(outerNormal, innerNormal).Length > 1e-6 || Math.Abs((inner[0] - outer[0]) * outerNormal) > tolerance)
                return false;
            var plane = new Plane(outer[0], outerNormal);
            var poly = outer.Select(p => To2D(p, plane)).ToList();
            foreach (var p in inner)
            {
                var c = Contains(poly, To2D(p, plane), tolerance);
                if (c != PointContainment.Coincident) return c == PointContainment.Inside;
            }
            return false;
        }

        // joins pieces end to end within tolerance; a chain whose ends meet is closed (first point repeated)
        internal static List<List<Point3d>> Chain(IEnumerable<List<Point3d>> pieces, double tolerance)
        {
            bool Closes(List<Point3d> c) => c.Count > 3 && c[0].DistanceTo(c[c.Count - 1]) <= tolerance;
            var open = pieces.Where(p => p.Count >= 2).Select(p => new List<Point3d>(p)).ToList();
            var result = new List<List<Point3d>>();
            while (open.Count > 0)
            {
                var c = open[open.Count - 1];
                open.RemoveAt(open.Count - 1);
                for (bool grown = true; grown && !Closes(c);)
                {
                    grown = false;
                    for (int i = open.Count - 1; i >= 0 && !grown; i--)
                    {
                        var s = open[i];
                        Point3d head = c[0], end = c[c.Count - 1];
                        if (end.DistanceTo(s[0]) <= tolerance) c.AddRange(s.Skip(1));
                        else if (end.DistanceTo(s[s.Count - 1]) <= tolerance) c.AddRange(Enumerable.Reverse(s).Skip(1));
                        else if (head.DistanceTo(s[s.Count - 1]) <= tolerance) c.InsertRange(0, s.Take(s.Count - 1));
                        else if (head.DistanceTo(s[0]) <= tolerance) c.InsertRange(0, Enumerable.Reverse(s).Take(s.Count - 1));
                        else continue;
                        open.RemoveAt(i);
                        grown = true;
                    }
                }
                if (Closes(c)) c[c.Count - 1] = c[0];
                result.Add(c);
            }
            return result;
        }

        // section of planar faces by a plane: per face the crossings of its loop edges, paired along the cut line
        internal static List<List<Point3d>> Section(IEnumerable<Face> faces, Plane plane, double tolerance)
        {
            var segments = new List<List<Point3d>>();
            Point3d o = plane.Origin;
            var n = plane.ZAxis;
            foreach (var f in faces)
            {
                var fn = Newell(f[0]);
                var dir = Vector3d.CrossProduct(n, fn);
                if (dir.Length <= 1e-9 * fn.Length) continue;
                var hits = new List<Point3d>();
                foreach (var l in f)
                    for (int i = 0; i < l.Count; i++)
                    {
                        Point3d a = l[i], b = l[(i + 1) % l.Count];
                        // the same edge seen from both of its faces gives the same point
                        if (a.X > b.X || a.X == b.X && (a.Y > b.Y || a.Y == b.Y && a.Z > b.Z)) (a, b) = (b, a);
                        double da = (a - o) * n, db = (b - o) * n;
                        if (da >= 0 == db >= 0) continue;
                        double t = da / (da - db);
                        hits.Add(t == 1 ? b : a + (b - a) * t);
                    }
                hits = hits.OrderBy(p => (p - o) * dir).ToList();
                for (int i = 0; i + 1 < hits.Count; i += 2)
                    if (!hits[i].Equals(hits[i + 1])) segments.Add(new List<Point3d> { hits[i], hits[i + 1] });
            }
            return Chain(segments, tolerance);
        }

        static double Orient(P2 a, P2 b, P2 c) => (b.Item1 - a.Item1) * (c.Item2 - a.Item2) - (b.Item2 - a.Item2) * (c.Item1 - a.Item1);

        // ear clipping of a planar face; holes are first bridged into the outer loop. Indices run over the loops' points in order.
        internal static List<int[]> Triangulate(Face loops)
        {
            var all = loops.SelectMany(l => l).ToList();
            var result = new List<int[]>();
            if (all.Count < 3) return result;
            var plane = new Plane(all[0], Normal(loops[0]));
            var P = all.Select(p => To2D(p, plane)).ToArray();
            double scale = P.Max(p => Math.Max(Math.Abs(p.Item1), Math.Abs(p.Item2))), eps = 1e-12 * scale * scale;
            var idx = new List<List<int>>();
            int offset = 0;
            foreach (var l in loops) { idx.Add(Enumerable.Range(offset, l.Count).ToList()); offset += l.Count; }
            double Area(List<int> r) => Enumerable.Range(0, r.Count).Sum(i => Orient((0, 0), P[r[i]], P[r[(i + 1) % r.Count]]));
            for (int i = 0; i < idx.Count; i++) if (Area(idx[i]) > 0 != (i == 0)) idx[i].Reverse();
            bool Proper(P2 p, P2 q, P2 c, P2 d) => Orient(p, q, c) * Orient(p, q, d) < 0 && Orient(c, d, p) * Orient(c, d, q) < 0;

            var poly = idx[0];
            var pending = idx.Skip(1).OrderByDescending(r => r.Max(i => P[i].Item1)).ToList();
            while (pending.Count > 0)
            {
                var h = pending[0];
                pending.RemoveAt(0);
                int s = 0;
                for (int i = 1; i < h.Count; i++) if (P[h[i]].Item1 > P[h[s]].Item1) s = i;
                var hr = h.Skip(s).Concat(h.Take(s)).ToList();
                var m = P[hr[0]];
                var walls = new[] { poly, h }.Concat(pending).ToList();
                int best = -1;
                double bestDistance = double.MaxValue;
                for (int k = 0; k < poly.Count; k++)
                {
                    P2 a = P[poly[(k + poly.Count - 1) % poly.Count]], b = P[poly[k]], c = P[poly[(k + 1) % poly.Count]];
                    double d = (b.Item1 - m.Item1) * (b.Item1 - m.Item1) + (b.Item2 - m.Item2) * (b.Item2 - m.Item2);
                    bool l1 = Orient(a, b, m) > 0, l2 = Orient(b, c, m) > 0;
                    if (d >= bestDistance || !(Orient(a, b, c) > 0 ? l1 && l2 : l1 || l2)) continue;
                    if (walls.Any(r => Enumerable.Range(0, r.Count).Any(i => Proper(m, b, P[r[i]], P[r[(i + 1) % r.Count]])))) continue;
                    best = k;
                    bestDistance = d;
                }
                if (best >= 0) poly.InsertRange(best + 1, hr.Concat(new[] { hr[0], poly[best] }).ToList());
            }

            while (poly.Count > 3)
            {
                int n = poly.Count, cut = -1;
                for (int i = 0; i < n && cut < 0; i++)
                {
                    int a = poly[(i + n - 1) % n], b = poly[i], c = poly[(i + 1) % n];
                    if (Orient(P[a], P[b], P[c]) <= eps) continue;
                    bool ear = poly.All(q => q == a || q == b || q == c || P[q].Equals(P[a]) || P[q].Equals(P[b]) || P[q].Equals(P[c])
                        || Orient(P[a], P[b], P[q]) < 0 || Orient(P[b], P[c], P[q]) < 0 || Orient(P[c], P[a], P[q]) < 0);
                    if (ear) { result.Add(new[] { a, b, c }); cut = i; }
                }
                if (cut < 0)
                {
                    // no ear: drop the flattest corner (collinear or degenerate input)
                    double w = double.MaxValue;
                    for (int i = 0; i < n; i++)
                    {
                        var o = Math.Abs(Orient(P[poly[(i + n - 1) % n]], P[poly[i]], P[poly[(i + 1) % n]]));
                        if (o < w) { w = o; cut = i; }
                    }
                }
                poly.RemoveAt(cut);
            }
            if (poly.Count == 3 && Orient(P[poly[0]], P[poly[1]], P[poly[2]]) > eps) result.Add(poly.ToArray());
            return result;
        }
    }
}
