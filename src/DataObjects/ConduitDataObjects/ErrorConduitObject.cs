/*
 * Draws a red exclamation-mark mesh hovering above an object's bounding box, shown only while
 * error display is enabled.
 */
using Chameleon.Extensions;
using Rhino.Display;
using Rhino.Geometry;

namespace Chameleon.DataObjects.ConduitDataObjects;

internal class ErrorConduitObject: IDisplayable
{
	private Mesh _exclamationMark;
	/// <summary>
	/// The shape is built once and shared; each instance duplicates it before translating.
	/// </summary>
	private static Mesh _exMark = GetExMark();
	
	public ErrorConduitObject(BoundingBox bbox)
	{
		// The mark is centered in XY and raised 5.5 above the box top.
		var placementPoint = new Point3d(bbox.Center.X, bbox.Center.Y, bbox.Max.Z + 5.5);
		_exclamationMark = _exMark.DuplicateMesh();
		_exclamationMark.Translate(placementPoint.X, placementPoint.Y, placementPoint.Z);
	}
	
	public void Display(DisplayPipeline display, ChameleonPlugIn plugIn, Transform? transform)
	{
		if (!plugIn.PlugInSettingsHandler.DisplayErrors) return;
		var material = new DisplayMaterial(System.Drawing.Color.Red, 0);
		
		var drawObject = _exclamationMark;
		
		// The preview transform is applied to a copy and only when XY dimensions are not being
		// changed.
		if (transform != null && !transform.Value.IsXYDimensionBeingChanged())
		{
			drawObject = drawObject.DuplicateMesh();
			drawObject.Transform(transform.Value);
		}

		display.DrawMeshShaded(drawObject, material);
	}

	private static Mesh GetExMark()
	{
		// The dot spans Z 0 to 1.3 and the bar spans 1.75 to 5. Top bar vertices are scaled by
		// 1.25 in X and Y, so the bar widens upward.
		var exMarkPin = Mesh.CreateFromBox(new BoundingBox(new Point3d(-0.65, -0.65, 0), new Point3d(0.65, 0.65, 1.3)), 1, 1, 1);
		var exMarkBox = Mesh.CreateFromBox(new BoundingBox(new Point3d(-0.75, -0.75, 1.75), new Point3d(0.75, 0.75, 5)), 1, 1, 1);
		
		for (int i = 0; i < exMarkBox.Vertices.Count; i++)
		{
			if (exMarkBox.Vertices[i].Z == 5)
			{
				exMarkBox.Vertices[i] =  new Point3f(exMarkBox.Vertices[i].X * 1.25f, exMarkBox.Vertices[i].Y * 1.25f, 5);
			}
		}

		exMarkBox.Append(exMarkPin);
		
		return exMarkBox;
	}
	
	public void Transform(Transform transform)
	{
		if (!transform.IsXYDimensionBeingChanged())
		{
			_exclamationMark.Transform(transform);
		}
	}
}
