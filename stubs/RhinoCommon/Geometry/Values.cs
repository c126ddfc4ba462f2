// Stand-in for the Rhino host (RhinoCommon): geometry value types and the user dictionary, written from the plug-in's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public enum PointContainment { Unset, Inside, Outside, Coincident }
    public enum CurveOrientation { Undefined = 0, Clockwise = -1, CounterClockwise = 1 }
    public enum TransformSimilarityType { OrientationReversing = -1, NotSimilarity = 0, OrientationPreserving = 1 }

    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(Point3d point) : this(point.X, point.Y, point.Z) { }
        public static Point3d Origin => new Point3d(0, 0, 0);
        internal double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        internal double DistanceTo(Point3d p) => (this - p).Length;
        public void Transform(Transform xform) => this = xform.Apply(this);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public override bool Equals(object obj) => obj is Point3d p && p.X == X && p.Y == Y && p.Z == Z;
        public override int GetHashCode() => (X, Y, Z).GetHashCode();
        /// <summary>
        /// The three values are formatted with the current culture here, so the decimal separator
        /// can be a comma, while RhinoCommon formats each coordinate with the invariant culture.
        /// </summary>
        public override string ToString() => $"{X},{Y},{Z}";
    }

    public struct Point3f
    {
        public float X, Y, Z;
        public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public bool IsZero => X == 0 && Y == 0 && Z == 0;
        internal double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        internal double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public bool Unitize()
        {
            var l = Length;
            if (l == 0) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }
        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator *(Vector3d v, double d) => new Vector3d(v.X * d, v.Y * d, v.Z * d);
        public static Vector3d operator *(double d, Vector3d v) => v * d;
        public static Vector3d operator /(Vector3d v, double d) => new Vector3d(v.X / d, v.Y / d, v.Z / d);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
    }

    public struct Plane
    {
        public Point3d Origin { get; set; }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }
        public Vector3d Normal => ZAxis;
        public double OriginZ { get => Origin.Z; set => Origin = new Point3d(Origin.X, Origin.Y, value); }

        public Plane(Point3d origin, Vector3d normal) : this()
        {
            normal.Unitize();
            // world X stays the X axis for a horizontal plane, otherwise X is horizontal
            var x = Math.Abs(normal.X) < 1e-12 && Math.Abs(normal.Y) < 1e-12 ? Vector3d.XAxis : Vector3d.CrossProduct(Vector3d.ZAxis, normal);
            x.Unitize();
            Origin = origin; ZAxis = normal; XAxis = x; YAxis = Vector3d.CrossProduct(normal, x);
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection) : this()
        {
            xDirection.Unitize();
            var z = Vector3d.CrossProduct(xDirection, yDirection);
            z.Unitize();
            Origin = origin; XAxis = xDirection; ZAxis = z; YAxis = Vector3d.CrossProduct(z, xDirection);
        }

        public static Plane WorldXY => new Plane(Point3d.Origin, Vector3d.ZAxis);

        public bool Translate(Vector3d delta)
        {
            Origin += delta;
            return true;
        }
    }

    public struct BoundingBox
    {
        public Point3d Min { get; set; }
        public Point3d Max { get; set; }
        public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }
        public Point3d Center => new Point3d((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2);

        internal static BoundingBox Of(IEnumerable<Point3d> points)
        {
            var lo = new[] { double.MaxValue, double.MaxValue, double.MaxValue };
            var hi = new[] { double.MinValue, double.MinValue, double.MinValue };
            foreach (var p in points)
                for (int i = 0; i < 3; i++) { lo[i] = Math.Min(lo[i], p[i]); hi[i] = Math.Max(hi[i], p[i]); }
            return lo[0] > hi[0] ? new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1))
                : new BoundingBox(new Point3d(lo[0], lo[1], lo[2]), new Point3d(hi[0], hi[1], hi[2]));
        }
    }

    public struct Sphere
    {
        internal Point3d Center;
        internal double Radius;
        public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }
    }

    public struct Transform
    {
        public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

        double[] A => new[] { M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33 };
        static Transform Of(double[] a) => new Transform
        {
            M00 = a[0], M01 = a[1], M02 = a[2], M03 = a[3], M10 = a[4], M11 = a[5], M12 = a[6], M13 = a[7],
            M20 = a[8], M21 = a[9], M22 = a[10], M23 = a[11], M30 = a[12], M31 = a[13], M32 = a[14], M33 = a[15]
        };

        public static Transform Identity => new Transform { M00 = 1, M11 = 1, M22 = 1, M33 = 1 };
        public static Transform Unset => Of(Enumerable.Repeat(-1.23432101234321E+308, 16).ToArray());

        public static Transform Translation(double dx, double dy, double dz)
        {
            var t = Identity;
            t.M03 = dx; t.M13 = dy; t.M23 = dz;
            return t;
        }

        public static Transform Scale(Point3d anchor, double scaleFactor) =>
            Scale(new Plane(anchor, Vector3d.ZAxis), scaleFactor, scaleFactor, scaleFactor);

        public static Transform Scale(Plane plane, double xScaleFactor, double yScaleFactor, double zScaleFactor)
        {
            var e = new[] { plane.XAxis, plane.YAxis, plane.ZAxis };
            var s = new[] { xScaleFactor, yScaleFactor, zScaleFactor };
            var a = new double[16];
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    for (int k = 0; k < 3; k++) a[r * 4 + c] += s[k] * e[k][r] * e[k][c];
            return Affine(a, plane.Origin);
        }

        public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
        {
            rotationAxis.Unitize();
            double c = Math.Cos(angleRadians), s = Math.Sin(angleRadians);
            var k = rotationAxis;
            var a = new double[16];
            var cross = new[] { new[] { 0, -k.Z, k.Y }, new[] { k.Z, 0, -k.X }, new[] { -k.Y, k.X, 0 } };
            for (int r = 0; r < 3; r++)
                for (int j = 0; j < 3; j++) a[r * 4 + j] = (r == j ? c : 0) + s * cross[r][j] + (1 - c) * k[r] * k[j];
            return Affine(a, rotationCenter);
        }

        // linear part a (3x3 in a 4x4 array) acting about the fixed point o
        static Transform Affine(double[] a, Point3d o)
        {
            for (int r = 0; r < 3; r++) a[r * 4 + 3] = o[r] - (a[r * 4] * o.X + a[r * 4 + 1] * o.Y + a[r * 4 + 2] * o.Z);
            a[15] = 1;
            return Of(a);
        }

        internal Point3d Apply(Point3d p)
        {
            var w = M30 * p.X + M31 * p.Y + M32 * p.Z + M33;
            return new Point3d((M00 * p.X + M01 * p.Y + M02 * p.Z + M03) / w,
                (M10 * p.X + M11 * p.Y + M12 * p.Z + M13) / w, (M20 * p.X + M21 * p.Y + M22 * p.Z + M23) / w);
        }

        public TransformSimilarityType SimilarityType
        {
            get
            {
                if (M30 != 0 || M31 != 0 || M32 != 0 || M33 == 0) return TransformSimilarityType.NotSimilarity;
                var c = new[] { new Vector3d(M00, M10, M20) / M33, new Vector3d(M01, M11, M21) / M33, new Vector3d(M02, M12, M22) / M33 };
                double s = c[0] * c[0], tol = 1e-9 * s;
                if (s == 0 || Math.Abs(c[1] * c[1] - s) > tol || Math.Abs(c[2] * c[2] - s) > tol
                    || Math.Abs(c[0] * c[1]) > tol || Math.Abs(c[0] * c[2]) > tol || Math.Abs(c[1] * c[2]) > tol)
                    return TransformSimilarityType.NotSimilarity;
                return c[0] * Vector3d.CrossProduct(c[1], c[2]) > 0
                    ? TransformSimilarityType.OrientationPreserving : TransformSimilarityType.OrientationReversing;
            }
        }

        public bool TryGetInverse(out Transform inverseTransform)
        {
            double[] a = A, b = Identity.A;
            for (int col = 0; col < 4; col++)
            {
                int p = col;
                for (int r = col + 1; r < 4; r++) if (Math.Abs(a[r * 4 + col]) > Math.Abs(a[p * 4 + col])) p = r;
                if (Math.Abs(a[p * 4 + col]) < 1e-300 || double.IsNaN(a[p * 4 + col])) { inverseTransform = Unset; return false; }
                for (int j = 0; j < 4; j++)
                {
                    (a[col * 4 + j], a[p * 4 + j]) = (a[p * 4 + j], a[col * 4 + j]);
                    (b[col * 4 + j], b[p * 4 + j]) = (b[p * 4 + j], b[col * 4 + j]);
                }
                var d = a[col * 4 + col];
                for (int j = 0; j < 4; j++) { a[col * 4 + j] /= d; b[col * 4 + j] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == col) continue;
                    var f = a[r * 4 + col];
                    for (int j = 0; j < 4; j++) { a[r * 4 + j] -= f * a[col * 4 + j]; b[r * 4 + j] -= f * b[col * 4 + j]; }
                }
            }
            inverseTransform = Of(b);
            return true;
        }

        public static bool operator ==(Transform a, Transform b) => a.A.SequenceEqual(b.A);
        public static bool operator !=(Transform a, Transform b) => !(a == b);
        public override bool Equals(object obj) => obj is Transform t && t == this;
        public override int GetHashCode() => A.Aggregate(17, (h, v) => h * 31 + v.GetHashCode());
    }
}

namespace Rhino.Collections
{
    public class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        readonly Dictionary<string, object> _items = new Dictionary<string, object>();
        public ArchivableDictionary() { }
        public ArchivableDictionary(int version, string name) { Version = version; Name = name; }
        public int Version { get; set; }
        public string Name { get; set; }
        public object this[string key] { get => _items[key]; set => _items[key] = value; }
        public bool ContainsKey(string key) => _items.ContainsKey(key);
        public bool Set(string key, string val) { _items[key] = val; return true; }
        public bool Set(string key, double val) { _items[key] = val; return true; }
        public bool TryGetString(string key, out string value)
        {
            value = _items.TryGetValue(key, out var o) ? o as string : null;
            return value != null;
        }
        public ArchivableDictionary Clone()
        {
            var copy = new ArchivableDictionary(Version, Name);
            foreach (var kv in _items) copy._items[kv.Key] = kv.Value is ArchivableDictionary d ? d.Clone() : kv.Value;
            return copy;
        }
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
