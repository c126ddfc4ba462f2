/*
 * Holds one sector's outcome: its Rhino object id, center point, height, boundary curve, area,
 * name, error and per-metric goal overrides keyed by metric Id. IsValid is true exactly when Error
 * is null or empty.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Rhino.Geometry;
using System;
using System.Collections.Generic;


namespace Chameleon.MainCalculator
{
    public class SectorCalculationResult
    {

        public SectorCalculationResult()
        {
            // Starts empty so lookups by metric Id need no null check.
            MetricsGoalsOverride = new Dictionary<Guid, double>();
        }

        public Guid RhinoObjectId { get; set; }
        public Point3d CenterPoint { get; set; }
        public double OriginalObjectHeight { get; set; }



        public NurbsCurve Curve { get; set; }
        public double Area { get; set; }
        public string Name { get; set; }
 
        public string Error { get; set; }



        public Dictionary<Guid, double> MetricsGoalsOverride { get; set; }



        public bool IsValid
        {
            get
            {
                return String.IsNullOrEmpty(Error);
            }
        }
    }
}
