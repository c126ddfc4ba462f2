/*
 * Converts an area object's geometry into a Brep tinted with its function's color. That Brep is
 * drawn shaded when floor display is on.
 */
using Chameleon.Extensions;
using Chameleon.MainCalculator.ObjectCategories;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Mesh = Rhino.Geometry.Mesh;

namespace Chameleon.DataObjects.ConduitDataObjects;
public class AreaConduitData: IDisplayable
{
	
	private Brep _displayedObject;
	private DisplayMaterial _displayedObjectMaterial;

	public AreaConduitData(GeometryBase rhinoAreaObjectGeometry, SimpleCategory category) 
	{
		var color = category.ObjectFunction.Color;
		
		_displayedObjectMaterial =  new DisplayMaterial(color);
		
		// Curves, surfaces, extrusions, Breps and meshes are converted; any other type leaves the
		// Brep null, and Display then draws nothing.
		if(rhinoAreaObjectGeometry.ObjectType == ObjectType.Curve) 
		{
			// Only the first planar Brep made from the curve is kept, at a tolerance of 0.01.
			_displayedObject = Rhino.Geometry.Brep.CreatePlanarBreps((Curve)rhinoAreaObjectGeometry, 0.01)[0];
		}
		else if(rhinoAreaObjectGeometry.ObjectType == ObjectType.Surface) 
		{
			_displayedObject = ((Rhino.Geometry.Surface)rhinoAreaObjectGeometry).ToBrep();
		}
		else if(rhinoAreaObjectGeometry.ObjectType == ObjectType.Extrusion)
		{
			_displayedObject = ((Rhino.Geometry.Extrusion)rhinoAreaObjectGeometry).ToBrep();
		}
		else if(rhinoAreaObjectGeometry.ObjectType == ObjectType.Brep) 
		{
			_displayedObject = (Brep)rhinoAreaObjectGeometry;
		}
		else if(rhinoAreaObjectGeometry.ObjectType == ObjectType.Mesh) 
		{
			_displayedObject = Rhino.Geometry.Brep.CreateFromMesh((Mesh)rhinoAreaObjectGeometry, true);
		}

		_displayedObject?.Translate(0, 0, 0.05);
	}
	
	public void Display(DisplayPipeline display, ChameleonPlugIn plugIn, Transform? transform)
	{
		if (!plugIn.PlugInSettingsHandler.DisplayFloors || _displayedObject == null) return;
		// FloorOpacity is a percentage turned into transparency: 30 gives 0.7.
		var opacity =(1- (plugIn.PlugInSettingsHandler.FloorOpacity / 100.0));
		
		var displayed = _displayedObject;
		// A preview transform is applied to a copy, so the stored Brep stays put. It is skipped
		// when the transform changes height.
		if (transform != null && !transform.Value.IsHeightBeingChanged())
		{
			displayed =_displayedObject.DuplicateBrep();
			displayed.Transform(transform.Value);
		}

		_displayedObjectMaterial.Transparency= opacity;
		display.DrawBrepShaded(displayed, _displayedObjectMaterial);
	}
	
	/// <summary>
	/// Unlike the preview path in Display, this moves the stored Brep itself.
	/// </summary>
	public void Transform(Transform transform)
	{
		_displayedObject?.Transform(transform);
	}
}
