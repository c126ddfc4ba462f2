// Stand-in for the Rhino host (RhinoCommon): triangle/quad meshes, written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    /// <summary>
    /// Builds meshes as a vertex list V and index faces Fc of three or four entries, and the list
    /// wrappers edit those two lists directly. Closedness, solidity and normal unification compare
    /// edges by rounded vertex position through G.Key, so coincident vertices with different
    /// indices still count as joined. Planar boundaries, closed polylines and brep faces are turned
    /// into triangles by G.Triangulate.
    /// </summary>
    public class MeshingParameters
    {
        /// <summary>
        /// Holds no settings. CreateFromBrep and CreateFromPlanarBoundary ignore their meshing
        /// parameters and always triangulate the flat loops, while RhinoCommon uses these
        /// parameters to set mesh density.
        /// </summary>
        public static MeshingParameters FastRenderMesh => new MeshingParameters();
    }

    public class Mesh : GeometryBase
    {
        internal List<Point3d> V = new List<Point3d>();
        internal List<int[]> Fc = new List<int[]>();
        public Mesh() { }
        public override ObjectType ObjectType => ObjectType.Mesh;
        public MeshVertexList Vertices => new MeshVertexList(this);
        public MeshFaceList Faces => new MeshFaceList(this);
        public MeshFaceNormalList FaceNormals => new MeshFaceNormalList(this);
        public MeshVertexNormalList Normals => new MeshVertexNormalList(this);
        public override bool IsValid => Fc.Count > 0 && Fc.All(f => f.All(i => i >= 0 && i < V.Count));
        public bool IsClosed => Fc.Count > 0 && G.EdgeUses(Loops()).Values.All(n => n >= 2);
        public bool IsSolid => Fc.Count > 0 && G.EdgeUses(Loops()).Values.All(n => n == 2);
        internal IEnumerable<List<Point3d>> Loops() => Fc.Select(f => f.Select(i => V[i]).ToList());

        internal override IEnumerable<Point3d> Points() => V;
        internal override void Map(Func<Point3d, Point3d> f) { for (int i = 0; i < V.Count; i++) V[i] = f(V[i]); }
        internal override void CopyData() { V = new List<Point3d>(V); Fc = Fc.Select(f => (int[])f.Clone()).ToList(); }

        public Mesh DuplicateMesh() => (Mesh)Duplicate();

        public void Append(Mesh other)
        {
            int o = V.Count;
            V.AddRange(other.V);
            Fc.AddRange(other.Fc.Select(f => f.Select(i => i + o).ToArray()));
        }

        public void Append(IEnumerable<Mesh> meshes)
        {
            foreach (var m in meshes.ToList()) Append(m);
        }

        public bool Compact()
        {
            var used = Fc.SelectMany(f => f).Distinct().OrderBy(i => i).ToList();
            var map = used.Select((v, i) => (v, i)).ToDictionary(x => x.v, x => x.i);
            V = used.Select(i => V[i]).ToList();
            Fc = Fc.Select(f => f.Select(i => map[i]).ToArray()).ToList();
            return true;
        }

        // +1 outward, -1 inward, 0 not a closed solid
        public int SolidOrientation()
        {
            if (!IsSolid) return 0;
            var o = V[Fc[0][0]];
            double vol = Fc.Sum(f => Enumerable.Range(1, f.Length - 2)
                .Sum(i => (V[f[0]] - o) * Vector3d.CrossProduct(V[f[i]] - o, V[f[i + 1]] - o)));
            return vol > 0 ? 1 : vol < 0 ? -1 : 0;
        }

        public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation)
        {
            // Only the face winding changes. The normal flags do nothing because no normals are
            // stored, whereas RhinoCommon also flips stored normals.
            if (faceOrientation) Fc = Fc.Select(f => Enumerable.Reverse(f).ToArray()).ToList();
        }

        // turns faces so that neighbours run their shared edge in opposite directions; returns the number turned
        public int UnifyNormals()
        {
            var key = Fc.Select(f => f.Select(i => G.Key(V[i])).ToArray()).ToList();
            var byEdge = new Dictionary<((long, long, long), (long, long, long)), List<int>>();
            IEnumerable<((long, long, long) A, (long, long, long) B)> Edges(int f) =>
                key[f].Select((k, j) => (k, key[f][(j + 1) % key[f].Length]));
            for (int f = 0; f < Fc.Count; f++)
                foreach (var e in Edges(f))
                {
                    var u = e.A.CompareTo(e.B) < 0 ? (e.A, e.B) : (e.B, e.A);
                    if (!byEdge.TryGetValue(u, out var list)) byEdge[u] = list = new List<int>();
                    list.Add(f);
                }
            var seen = new bool[Fc.Count];
            int flipped = 0;
            for (int s = 0; s < Fc.Count; s++)
            {
                if (seen[s]) continue;
                seen[s] = true;
                var queue = new Queue<int>(new[] { s });
                while (queue.Count > 0)
                {
                    int f = queue.Dequeue();
                    foreach (var e in Edges(f).ToList())
                        foreach (int g in byEdge[e.A.CompareTo(e.B) < 0 ? (e.A, e.B) : (e.B, e.A)])
                        {
                            if (seen[g]) continue;
                            seen[g] = true;
                            if (Edges(g).Contains(e))
                            {
                                Array.Reverse(Fc[g]);
                                Array.Reverse(key[g]);
                                flipped++;
                            }
                            queue.Enqueue(g);
                        }
                }
            }
            return flipped;
        }

        public static Mesh CreateFromBox(BoundingBox box, int xCount, int yCount, int zCount)
        {
            var m = new Mesh();
            Point3d o = box.Min;
            var d = box.Max - box.Min;
            Vector3d ex = new Vector3d(d.X, 0, 0), ey = new Vector3d(0, d.Y, 0), ez = new Vector3d(0, 0, d.Z);
            int nx = Math.Max(1, xCount), ny = Math.Max(1, yCount), nz = Math.Max(1, zCount);
            void Side(Point3d c, Vector3d u, Vector3d v, int nu, int nv)
            {
                int b = m.V.Count;
                for (int j = 0; j <= nv; j++)
                    for (int i = 0; i <= nu; i++) m.V.Add(c + u * ((double)i / nu) + v * ((double)j / nv));
                for (int j = 0; j < nv; j++)
                    for (int i = 0; i < nu; i++)
                    {
                        int a = b + j * (nu + 1) + i;
                        m.Fc.Add(new[] { a, a + 1, a + nu + 2, a + nu + 1 });
                    }
            }
            Side(o, ey, ex, ny, nx);
            Side(o + ez, ex, ey, nx, ny);
            Side(o, ex, ez, nx, nz);
            Side(o + ey, ez, ex, nz, nx);
            Side(o, ez, ey, nz, ny);
            Side(o + ex, ey, ez, ny, nz);
            return m;
        }

        public static Mesh CreateFromSphere(Sphere sphere, int xCount, int yCount)
        {
            int nx = Math.Max(3, xCount), ny = Math.Max(2, yCount);
            var m = new Mesh();
            var c = sphere.Center;
            double r = sphere.Radius;
            m.V.Add(c + new Vector3d(0, 0, -r));
            for (int j = 1; j < ny; j++)
            {
                double phi = -Math.PI / 2 + Math.PI * j / ny;
                for (int i = 0; i < nx; i++)
                {
                    double th = 2 * Math.PI * i / nx;
                    m.V.Add(c + new Vector3d(Math.Cos(phi) * Math.Cos(th), Math.Cos(phi) * Math.Sin(th), Math.Sin(phi)) * r);
                }
            }
            m.V.Add(c + new Vector3d(0, 0, r));
            int Ring(int j, int i) => 1 + (j - 1) * nx + i % nx;
            for (int i = 0; i < nx; i++)
            {
                m.Fc.Add(new[] { 0, Ring(1, i + 1), Ring(1, i) });
                for (int j = 1; j < ny - 1; j++) m.Fc.Add(new[] { Ring(j, i), Ring(j, i + 1), Ring(j + 1, i + 1), Ring(j + 1, i) });
                m.Fc.Add(new[] { Ring(ny - 1, i), Ring(ny - 1, i + 1), m.V.Count - 1 });
            }
            return m;
        }

        public static Mesh CreateFromClosedPolyline(Polyline polyline) =>
            polyline == null || polyline.Count < 4 || polyline[0].DistanceTo(polyline[polyline.Count - 1]) > 1e-10
                ? null : FromFace([G.Open(polyline)]);

        public static Mesh CreateFromPlanarBoundary(Curve boundary, MeshingParameters parameters, double tolerance) =>
            boundary == null || !boundary.IsClosed || !boundary.IsPlanar(tolerance) ? null : FromFace([G.Open(boundary.P)]);

        public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters) =>
            brep.F.Select(FromFace).Where(m => m != null).ToArray();

        static Mesh FromFace(List<List<Point3d>> loops)
        {
            var m = new Mesh { V = loops.SelectMany(l => l).ToList(), Fc = G.Triangulate(loops) };
            return m.Fc.Count == 0 ? null : m;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class MeshVertexList
    {
        readonly Mesh _m;
        internal MeshVertexList(Mesh mesh) { _m = mesh; }

        public int Count
        {
            get => _m.V.Count;
            set
            {
                if (value < _m.V.Count) _m.V.RemoveRange(value, _m.V.Count - value);
                while (_m.V.Count < value) _m.V.Add(Point3d.Origin);
            }
        }

        public Point3f this[int index]
        {
            get => new Point3f((float)_m.V[index].X, (float)_m.V[index].Y, (float)_m.V[index].Z);
            set => _m.V[index] = new Point3d(value.X, value.Y, value.Z);
        }

        public int Add(Point3d vertex)
        {
            _m.V.Add(vertex);
            return _m.V.Count - 1;
        }
    }

    public class MeshFaceList
    {
        readonly Mesh _m;
        internal MeshFaceList(Mesh mesh) { _m = mesh; }
        public int Count => _m.Fc.Count;

        public int AddFace(int vertex1, int vertex2, int vertex3)
        {
            _m.Fc.Add(new[] { vertex1, vertex2, vertex3 });
            return _m.Fc.Count - 1;
        }

        public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4)
        {
            _m.Fc.Add(new[] { vertex1, vertex2, vertex3, vertex4 });
            return _m.Fc.Count - 1;
        }
    }

    // normals are display data: nothing stores or reads them here
    public class MeshFaceNormalList
    {
        readonly Mesh _m;
        internal MeshFaceNormalList(Mesh mesh) { _m = mesh; }
        public bool ComputeFaceNormals() => _m.Fc.Count > 0;
    }

    public class MeshVertexNormalList
    {
        readonly Mesh _m;
        internal MeshVertexNormalList(Mesh mesh) { _m = mesh; }
        public bool ComputeNormals() => _m.Fc.Count > 0;
    }
}
