using Rhino;
using Rhino.Geometry;

namespace Chameleon.Import
{
    // GIS data to Chameleon
    // WGS <--> XYZ (RhinoDoc)
    public static class CoordUtils
    {
        /// <summary>
        /// Always reads the active document, not one passed in, so conversions follow whichever
        /// document is active.
        /// </summary>
        private static RhinoDoc ActiveDoc => RhinoDoc.ActiveDoc;
        private static Rhino.DocObjects.EarthAnchorPoint EarthAnchorPoint => ActiveDoc.EarthAnchorPoint;

        /// <summary>
        /// XYZ To WGS setup
        /// </summary>
        public static Transform XYZToWGSTransform()
        {
            // Uses the document's Earth anchor point and model units to map model coordinates to
            // geographic ones.
            return EarthAnchorPoint.GetModelToEarthTransform(ActiveDoc.ModelUnitSystem);
        }

        /// <summary>
        /// WGS To XYZ setup
        /// </summary>
        public static Transform WGSToXYZTransform()
        {
            Transform xForm = XYZToWGSTransform();
            Transform inverse;
            if (xForm.TryGetInverse(out inverse)) return inverse;

            // When the transform cannot be inverted, Transform.Unset is returned and callers get
            // no usable transform.
            return Transform.Unset;
        }

        /// <summary>
        ///  WGS to XYZ 
        /// </summary>
        /// <param name="wgs">geometry that will be Tranformed</param>
        public static Point3d WGSToXYZ(Point3d wgs)
        {
            // Create a point in Rhino that will be tranformed to the point in Chameleon
            var xyz = new Point3d(wgs);

            // Tranform WGS to XYZ
            xyz.Transform(WGSToXYZTransform());

            return xyz;
        }
    }
}
