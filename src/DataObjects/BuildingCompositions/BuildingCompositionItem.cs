/*
 * A single building composition section, a type and the number of floors it spans; Clone copies
 * both values into a new, independent item.
 */
using System;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;

namespace Chameleon.DataObjects.BuildingCompositions;

public class BuildingCompositionItem : ICloneable
{
    public ChameleonBuildingType Type { get; set; }

    public int FloorCount { get; set; }

    public object Clone()
    {
        return new BuildingCompositionItem
        {
            Type = Type,
            FloorCount = FloorCount
        };
    }
}
