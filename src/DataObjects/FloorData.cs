/*
 * Describes one floor of a building: its height, its building type and the area shapes that make
 * up its outline.
 */
using System.Collections.Generic;
using Rhino.Geometry;

namespace Chameleon.DataObjects
{
    public class FloorData
    {
        public double FloorHeight   { get; set; }
        public Chameleon.DataObjects.Enums.ChameleonBuildingType FloorType { get; set; }
        public List<FloorAreaData> FloorShape { get; set; }
    }

}
