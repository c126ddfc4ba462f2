/*
 * Builds a sphere mesh that stands for a tree above a given point, and draws it shaded when the
 * view settings turn trees on. Display draws a transformed copy and leaves the stored mesh as it
 * is. Transform changes the stored mesh for good.
 */
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Chameleon.DataObjects.ConduitDataObjects
{
    public class TreeConduitData : IDisplayable
    {
        private Mesh _tree;
        private DisplayMaterial _material = new DisplayMaterial(Color.DarkGreen);

        public TreeConduitData(Point3d point, double r = 4.5)
        {
            // The center sits 1.5 r above the point, so the sphere's bottom is 0.5 r above it:
            // with the default r of 4.5 the center is at Z + 6.75 and the bottom at Z + 2.25.
            Point3d treePoint = new Point3d(point.X, point.Y, point.Z + r * 1.5);

            _tree = Mesh.CreateFromSphere(new Sphere(treePoint, r), 10, 6);
        }

        public void Display(DisplayPipeline display, ChameleonPlugIn plugIn, Transform? transform)
        {
            if (!plugIn.ViewSettingsHandler.DisplayTrees)
                return;

            // Floor opacity is read as a percentage and turned into transparency, so an opacity of
            // 80 gives 1.0 - 0.8 = 0.2.
            double currentOpacity = 1.0 - plugIn.ViewSettingsHandler.FloorOpacity / 100d;
            _material.Transparency = currentOpacity;

            var toDisplay = _tree;
            if (transform != null)
            {
                // The mesh is duplicated so the transform affects only this draw and the stored
                // tree keeps its position.
                toDisplay = toDisplay.DuplicateMesh();
                toDisplay.Transform(transform.Value);
            }
            display.DrawMeshShaded(toDisplay, _material);
        }

        public void Transform(Transform transform)
        {
            _tree.Transform(transform);
        }
    }
}
