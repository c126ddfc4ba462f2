// Stand-in for the Rhino host (RhinoCommon): planar-faced Breps and extrusions, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using Face = System.Collections.Generic.List<System.Collections.Generic.List<Rhino.Geometry.Point3d>>;

namespace Rhino.Geometry
{
    public abstract class Surface : GeometryBase
    {
        public override ObjectType ObjectType => ObjectType.Surface;
        public abstract Brep ToBrep();
        public virtual bool IsSolid => ToBrep().IsSolid;
        public bool IsPlanar(double tolerance) => G.IsPlanar(Points().ToList(), tolerance);
    }

    // profiles swept along Dir; Profiles[0] is the outer one (counter-clockwise about Dir), the rest holes
    public class Extrusion : Surface
    {
        internal Face Profiles = new Face();
        internal Vector3d Dir;
        internal bool Closed, Capped;
        internal Extrusion() { }
        public override ObjectType ObjectType => ObjectType.Extrusion;
        public override bool IsValid => Profiles[0].Count >= 2 && !Dir.IsZero;
        public override bool IsSolid => Closed && Capped;

        // a horizontal profile is extruded upwards for a positive height
        public static Extrusion Create(Curve planarCurve, double height, bool cap)
        {
            if (planarCurve == null || !planarCurve.IsPlanar(0.001) || height == 0) return null;
            var n = G.Normal(planarCurve.P);
            if (n.Z < 0) n = -n;
            var e = new Extrusion { Closed = planarCurve.IsClosed, Dir = n * height };
            e.Capped = cap && e.Closed;
            e.Profiles.Add(e.Closed ? G.Open(planarCurve.P) : new List<Point3d>(planarCurve.P));
            if (e.Closed && G.Newell(e.Profiles[0]) * e.Dir < 0) e.Profiles[0].Reverse();
            return e;
        }

        public bool AddInnerProfile(Curve innerProfileCurve)
        {
            if (!Closed || innerProfileCurve == null || !innerProfileCurve.IsClosed) return false;
            var loop = G.Open(innerProfileCurve.P);
            if (G.Newell(loop) * Dir > 0) loop.Reverse();
            Profiles.Add(loop);
            return true;
        }

        public override Brep ToBrep()
        {
            var b = new Brep();
            foreach (var l in Profiles)
                for (int i = 0; i < (Closed ? l.Count : l.Count - 1); i++)
                {
                    Point3d p = l[i], q = l[(i + 1) % l.Count];
                    b.F.Add(new Face { new List<Point3d> { p, q, q + Dir, p + Dir } });
                }
            if (Capped)
            {
                b.F.Add(Profiles.Select(l => Enumerable.Reverse(l).ToList()).ToList());
                b.F.Add(Profiles.Select(l => l.Select(p => p + Dir).ToList()).ToList());
            }
            return b;
        }

        internal override IEnumerable<Point3d> Points() => Profiles.SelectMany(l => l.Concat(l.Select(p => p + Dir)));

        internal override void Map(Func<Point3d, Point3d> f)
        {
            var o = Profiles[0][0];
            Dir = f(o + Dir) - f(o);
            foreach (var l in Profiles) for (int i = 0; i < l.Count; i++) l[i] = f(l[i]);
        }

        internal override void CopyData() => Profiles = G.Copy(Profiles);
    }

    // a Brep is a list of planar faces, each a list of loops (outer first, then holes) of 3-D points
    public class Brep : GeometryBase
    {
        internal List<Face> F = new List<Face>();
        public Brep() { }
        public override ObjectType ObjectType => ObjectType.Brep;
        public override bool IsValid => F.Count > 0 && F.All(f => f.All(l => l.Count >= 3));
        public bool IsSolid => F.Count > 0 && G.EdgeUses(F.SelectMany(f => f)).Values.All(n => n == 2);
        public bool IsManifold => G.EdgeUses(F.SelectMany(f => f)).Values.All(n => n <= 2);
        public bool IsSurface => F.Count == 1;
        public BrepLoopList Loops => new BrepLoopList(F.Sum(f => f.Count));
        public Brep DuplicateBrep() => (Brep)Duplicate();
        public void Append(Brep other) => F.AddRange(other.F.Select(G.Copy));

        internal override IEnumerable<Point3d> Points() => F.SelectMany(f => f.SelectMany(l => l));
        internal override void Map(Func<Point3d, Point3d> f)
        {
            foreach (var l in F.SelectMany(x => x)) for (int i = 0; i < l.Count; i++) l[i] = f(l[i]);
        }
        internal override void CopyData() => F = F.Select(G.Copy).ToList();

        public static Brep TryConvertBrep(GeometryBase geometry) => geometry switch
        {
            Brep b => b,
            Surface s => s.ToBrep(),
            Mesh m => CreateFromMesh(m, true),
            _ => null
        };

        // one face per mesh face; a non-planar quad becomes two triangles
        public static Brep CreateFromMesh(Mesh mesh, bool trimmedTriangles)
        {
            // trimmedTriangles is ignored here; in Rhino it decides whether triangles become
            // trimmed planar faces, and a non-planar quad stays one face rather than being split
            // in two.
            var b = new Brep();
            foreach (var f in mesh.Fc)
            {
                var pts = f.Select(i => mesh.V[i]).ToList();
                if (pts.Count == 4 && !G.IsPlanar(pts, 1e-9))
                {
                    b.F.Add(new Face { new List<Point3d> { pts[0], pts[1], pts[2] } });
                    b.F.Add(new Face { new List<Point3d> { pts[0], pts[2], pts[3] } });
                }
                else b.F.Add(new Face { pts });
            }
            return b.F.Count > 0 ? b : null;
        }

        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

        // loops nest by containment: even depth starts a face, odd depth is a hole in the loop just around it
        public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
        {
            var loops = inputLoops.Where(c => c != null && c.IsClosed && c.IsPlanar(tolerance))
                .Select(c => (L: G.Open(c.P), N: G.Normal(c.P), A: G.Newell(c.P).Length / 2)).ToList();
            int k = loops.Count;
            var parent = Enumerable.Repeat(-1, k).ToArray();
            var depth = new int[k];
            for (int i = 0; i < k; i++)
                for (int j = 0; j < k; j++)
                    if (j != i && loops[j].A > loops[i].A && G.Inside(loops[j].L, loops[j].N, loops[i].L, loops[i].N, tolerance))
                    {
                        depth[i]++;
                        if (parent[i] < 0 || loops[j].A < loops[parent[i]].A) parent[i] = j;
                    }
            var faces = new Dictionary<int, Face>();
            for (int i = 0; i < k; i++)
                if (depth[i] % 2 == 0 || depth[parent[i]] % 2 == 1) faces[i] = new Face { loops[i].L };
            for (int i = 0; i < k; i++)
                if (!faces.ContainsKey(i)) faces[parent[i]].Add(loops[i].L);
            return faces.Count == 0 ? null : faces.Values.Select(f => new Brep { F = { f } }).ToArray();
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepLoopList
    {
        internal BrepLoopList(int count) { Count = count; }
        public int Count { get; }
    }
}
