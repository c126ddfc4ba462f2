/*
 * Records an area on the ground, the id of its sector, and a middle point for that area.
 */
using System;
using Rhino.Geometry;

namespace Chameleon.DataObjects
{
    public class GroundAreaData
    {
        public double Area { get; set; }
        public Guid SectorId { get; set; }
        public Point3d MiddlePoint { get; set; }
    }
}
