/*
 * Greenery category for flat areas. A valid object is measured by the shared 2D calculation and
 * stored as a Greenery entry with no conduit data. Its footprint is the sector's greenery-area
 * total.
 */
using System.Collections.Generic;
using Chameleon.DataObjects.Enums;
using Rhino.DocObjects;
using Chameleon.ChameleonObjects;
using Chameleon.DataObjects;
using Chameleon.UI.Builders.Categories;
using Chameleon.UI.ChameleonSettings;
using Eto.Forms;

namespace Chameleon.ChameleonCategories._2d
{
    public class GreeneryCategory : Chameleon2dCategory
    {
        public GreeneryCategory()
        {
            // The area ratio starts from the shared greenery constant and stays editable
            // afterwards.
            AreaRatio = ChameleonConstants.GreeneryAreaRatio;
        }

        public override ChameleonObjectType Type => ChameleonObjectType.Greenery;

        public double AreaRatio { get; set; }

        public override ICategoryUiBuilder UiBuilder => new GreeneryUiBuilder(this);

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate2dData(rhinoObject, sectors);

                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Greenery(areaCalculation, this);
                // Null replaces any earlier conduit entry, so an error marker from a previous
                // failed check is not kept.
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
                
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (GreeneryCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector-level sum, not this object's own area.
            return areaCalculation.SectorGreeneryArea;
        }
        
    }
}
