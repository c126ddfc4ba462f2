/*
 * Holds a calculated area, its sector id, and where the info display for that object is placed.
 */
using System;
using Rhino.Geometry;

namespace Chameleon.DataObjects
{
    public class ObjectCalculationResult
    {
        public Guid SectorId { get; set; }
        public Point3d ObjectInfoConduitLocation { get; set; }
        public double Area { get; set; }
    }
}
