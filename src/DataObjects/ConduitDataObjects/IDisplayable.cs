/*
 * Contract for objects drawn in a display pipeline, optionally transformed, and transformable.
 */
using Rhino.Display;
using Rhino.Geometry;

namespace Chameleon.DataObjects.ConduitDataObjects;

public interface IDisplayable
{
    void Display(DisplayPipeline display, ChameleonPlugIn plugIn, Transform? transform);
    void Transform(Transform transform);
}
