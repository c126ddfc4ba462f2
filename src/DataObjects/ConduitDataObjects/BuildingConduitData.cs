/*
 * Gathers a building's floor slices into Breps colored by category function, plus one ceiling
 * Brep. Each is drawn shaded with a translucent wire outline. One constructor merges all slices
 * under a single category color. The other makes one Brep per category group. Both append the
 * ceiling last in gray with a near-black outline.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Chameleon.MainCalculator.ObjectCategories;
using Rhino.Display;
using Rhino.Geometry;

namespace Chameleon.DataObjects.ConduitDataObjects
{
	public class BuildingConduitData: IDisplayable
	{
		private List<(Brep, Color, DisplayMaterial)> _displayedObjects ;
		
		/// <summary>
		/// Static colors are shared by every instance for the ceiling fill and outline.
		/// </summary>
		private static Color CEILING_COLOR = Color.FromArgb(165, 165, 165);
		private static Color CEILING_OUTLINE = Color.FromArgb(11,11,11); 
		
		public BuildingConduitData (List<FloorAreaData> objectSlices, FloorAreaData ceiling, SimpleCategory category)
		{
			var displayColor = category.ObjectFunction.Color;

			var floor = new Brep();
			var cTop = new Brep() ;
			
			foreach(var slice in objectSlices) floor.AppendMany(slice.Shapes);
			cTop.AppendMany(ceiling.Shapes);
			_displayedObjects =
			[
				(floor, displayColor, new DisplayMaterial(displayColor)),
				(cTop, CEILING_OUTLINE, new DisplayMaterial(CEILING_COLOR))
			];
		}

		public BuildingConduitData(List<IGrouping<SimpleCategory, FloorAreaData>> groupedCategoryResults, FloorAreaData ceiling)
		{
			_displayedObjects = groupedCategoryResults.Select(categoryResults =>
			{
				var displayColor = categoryResults.Key.ObjectFunction.Color;

				var floor = new Brep();
				foreach (var slice in categoryResults) floor.AppendMany(slice.Shapes);
				var material = new DisplayMaterial(displayColor);
				return (floor, displayColor, material);
			}).ToList();
			
			var cTop = new Brep();
			cTop.AppendMany(ceiling.Shapes);
			_displayedObjects.Add((cTop, CEILING_OUTLINE, new DisplayMaterial(CEILING_COLOR)));

		}
		
		public void Display(DisplayPipeline display, ChameleonPlugIn plugIn, Transform? transform)
		{
			if (!plugIn.PlugInSettingsHandler.DisplayFloors) return;
			var opacity =(1- (plugIn.PlugInSettingsHandler.FloorOpacity / 100.0));

			
			foreach (var (brep, color, displayObject) in _displayedObjects)
			{
				// The outline reuses the entry's color at alpha 120.
				var outlineColor = Color.FromArgb(120, color);
				var displayed = brep;
				// A preview transform works on a duplicate and is skipped while the height is
				// being changed, leaving stored Breps unchanged.
				if (transform != null && !transform.Value.IsHeightBeingChanged())
				{
					displayed = displayed.DuplicateBrep();
					displayed.Transform(transform.Value);
				}
				displayObject.Transparency = opacity;
				display.DrawBrepShaded(displayed, displayObject); 
				display.DrawBrepWires(displayed, outlineColor, -1);
			}
		}
		
		/// <summary>
		/// Moves every stored Brep, the ceiling included.
		/// </summary>
		public void Transform(Transform transform)
		{
			foreach (var displayedObject in _displayedObjects)
			{
				displayedObject.Item1.Transform(transform);
			}
		}
	}
	
}
