/*
 * Sector category. A valid object defines a sector of its own. It is measured without looking up
 * any other sector and stored as a Sector entry named from the Rhino object, with no conduit data.
 */
using System.Collections.Generic;
using Chameleon.DataObjects.Enums;
using Rhino.DocObjects;
using Rhino.Geometry;
using Chameleon.ChameleonObjects;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Builders.Categories;
using Chameleon.UI.ChameleonSettings;

namespace Chameleon.ChameleonCategories._2d
{
    public class SectorCategory : Chameleon2dCategory
    {
        public override ChameleonObjectType Type => ChameleonObjectType.Sector;

        /// <summary>
        /// _uiBuilder is static on the base class. If it is non-null, that one instance is returned
        /// for every category that reads it; otherwise each access builds a new SectorUiBuilder.
        /// </summary>
        public override ICategoryUiBuilder UiBuilder => _uiBuilder ?? new SectorUiBuilder(this);
        
        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                // No sector list is passed, because the object is itself a sector; SectorId is set
                // to its own id. Unlike Calculate2dData, the label uses the middle point with no
                // lift.
                var area = Calculator.ComputeGroundArea((Curve) rhinoObject.Geometry, null);
                var conduitLocation = area.MiddlePoint;

                // store calculated Data in current building
                var areaCalculation = new ObjectCalculationResult()
                {
                    Area = area.Area,
                    SectorId = rhinoObject.Id,
                    ObjectInfoConduitLocation = conduitLocation
                };

                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Sector(areaCalculation, this, rhinoObject.GetChameleonName());
                plugIn.CurrentConduitData[rhinoObject.Id] = null;
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            return (SectorCategory) MemberwiseClone();
        }

        public override double GetCategory2dFootprint(AreaCalculations areaCalculation)
        {
            // This returns the sector's total area from the sector aggregates.
            return areaCalculation.SectorArea;
        }
    }
}
