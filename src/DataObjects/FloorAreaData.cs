/*
 * Builds planar floor shapes at height Z from curves and sums their areas. Pieces under 15 area
 * are dropped, and IsValid is false when nothing remains.
 */
using System.Collections.Generic;
using System.Linq;
using Chameleon.Extensions;
using Rhino.Geometry;

namespace Chameleon.DataObjects
{
	public class FloorAreaData
	{
		public List<Brep> Shapes {get;private set;}

		public double TotalArea {get;private set;}
		public double Z {get;private set;}
		public bool IsValid => TotalArea > 0;
		
		public FloorAreaData(List<NurbsCurve> curves, double z)
		{
			Shapes = [];
			TotalArea = 0;
			Z = z;
			// Curves are joined at 0.01 tolerance, and only closed results are kept.
			var currBrepCurves = Curve.JoinCurves(curves, 0.01).Where(c => c.IsClosed).ToList();
			currBrepCurves.ForEach(c => c.NormalizeDirection());
			var tempBreps = Brep.CreatePlanarBreps(currBrepCurves, 0.01)?.Where(o => o != null).ToList() ?? [];
				
			foreach (var brep in tempBreps)
			{
				var area = AreaMassProperties.Compute(brep, true, false, false, false)?.Area ?? 0;
				// A piece whose area cannot be computed counts as 0 and is skipped along with
				// pieces under 15.
				if(area < 15) continue;
				
				Shapes.Add(brep);
				TotalArea += area;
			}
		}
	}
}
