/*
 * Carries the parsed form of a building: its floors, the breps of its top shape, and the building
 * type of that top.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace Chameleon.DataObjects
{
    public class BuildingParseOutput
    {
        public List<FloorData> Floors       { get; set; }
        public List<Brep>      TopShape     { get; set; }
        public Chameleon.DataObjects.Enums.ChameleonBuildingType TopShapeType { get; set; }
    }
}
