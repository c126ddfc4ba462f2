/*
 * Building category. It holds per-use settings (floor height, net-area ratio, occupancy and
 * parking rates for residential, office and service use) plus a floor composition. For each valid
 * mesh, brep or extrusion it prepares the composition and has ParseBuilding slice the object into
 * typed floors. It then stores a Building entry with BuildingConduitData, or an invalid entry if
 * no floor is left. GetFloorHeight tells the slicer how far to step for each floor type.
 */
using Chameleon.ChameleonObjects;
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Newtonsoft.Json;
using Rhino.DocObjects;
using Rhino.Geometry;
using Chameleon.UI.Builders.Categories;
using System.Collections.Generic;
using System.Linq;
using Chameleon.UI.ChameleonSettings;
using Eto.Forms;

namespace Chameleon.ChameleonCategories._3d
{
    public class BuildingCategory : Chameleon3dCategory
    {
        public override ChameleonObjectType Type => ChameleonObjectType.Building;
        /// <summary>
        /// _uiBuilder is static and shared with the other categories. If it is non-null, it is
        /// returned instead of a new BuildingUiBuilder.
        /// </summary>
        public override ICategoryUiBuilder UiBuilder => _uiBuilder ?? new BuildingUiBuilder(this);

        public BuildingCategory()
        {
            // The three floor heights share one constant, and the three net-area ratios share
            // another. InvestmentPerM2 and ProfitPerNettoM2 stay 0 until assigned.
            ServiceFloorHeight = ResidentialFloorHeight = OfficeFloorHeight = ChameleonConstants.FloorHeight;
            ServicesNettoAreaRatio = OfficesNettoAreaRatio = ResidentialNettoAreaRatio = ChameleonConstants.NettoAreaRatio;

            ResidentialAreaPerFlat = ChameleonConstants.ResidentialAreaPerFlat;
            ResidentialTenantsPerFlat = ChameleonConstants.ResidentialTenantsPerFlat;
            ResidentialCarsPerFlat = ChameleonConstants.ResidentialCarsPerFlat;
            ResidentialBikesPerFlat = ChameleonConstants.ResidentialBikesPerFlat;
            ResidentialStudentsRatio = ChameleonConstants.ResidentialStudentsPercentage;

            OfficesM2PerPerson = ChameleonConstants.OfficesM2PerPerson;
            OfficesCarsPer1000m2 = ChameleonConstants.OfficesCarsPer1000m2;
            OfficesBikesPer1000m2 = ChameleonConstants.OfficesBikesPer1000m2;

            ServicesM2PerPerson = ChameleonConstants.ServicesM2PerPerson;
            ServicesCarsPer1000m2 = ChameleonConstants.ServicesCarsPer1000m2;
            ServicesBikesPer1000m2 = ChameleonConstants.ServicesBikesPer1000m2;

            // BuildingComposition is not set here. CalculateObject, BuildingType and ShallowCopy
            // all read it, so it must be assigned before they run.
            ColorScheme = new ColorScheme();
        }

        /// <summary>
        /// Input Data
        /// </summary>
        public BuildingComposition BuildingComposition { get; set; }
        public ColorScheme ColorScheme { get; set; }

        /// <summary>
        /// Calculations Input Data
        /// </summary>
        public double InvestmentPerM2 { get; set; }
        public double ProfitPerNettoM2 { get; set; }
        public double ResidentialFloorHeight { get; set; }
        public double ResidentialNettoAreaRatio { get; set; }
        public double ResidentialAreaPerFlat { get; set; }
        public double ResidentialTenantsPerFlat { get; set; }
        public double ResidentialCarsPerFlat { get; set; }
        public double ResidentialBikesPerFlat { get; set; }
        public double ResidentialStudentsRatio { get; set; }

        public double OfficeFloorHeight { get; set; }
        public double OfficesNettoAreaRatio { get; set; }
        public double OfficesM2PerPerson { get; set; }
        public double OfficesCarsPer1000m2 { get; set; }
        public double OfficesBikesPer1000m2 { get; set; }

        public double ServiceFloorHeight { get; set; }
        public double ServicesNettoAreaRatio { get; set; }
        public double ServicesM2PerPerson { get; set; }
        public double ServicesCarsPer1000m2 { get; set; }
        public double ServicesBikesPer1000m2 { get; set; }


        /// <summary>
        /// Calculated Data
        /// </summary>
        public ChameleonBuildingType BuildingType => BuildingComposition.DefaultCompositionItem.Type;

        /// <summary>
        /// When CheckObject fails nothing further happens. Otherwise exactly one of two outcomes is
        /// written under the object id: an invalid entry, or a Building plus its conduit.
        /// </summary>
        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            if (CheckObject(rhinoObject, this, sectors))
            {
                // get bbox
                var bbox = Calculator.GetBoundingBox(rhinoObject);
                // The object's own composition is used if the extension returns one; otherwise the
                // category's composition is used.
                var composition = rhinoObject.GetCustomBuildingComposition() ?? BuildingComposition;
                // This is called before ParseBuilding, which takes floor types from this
                // composition in order through GetNextFloorType.
                composition.PrepareForIteration();

                // parse building
                var buildingParseOutput = ParseBuilding(rhinoObject, this, composition, bbox);

                // setup conduit that will display building characteristics
                var conduitLocation = new Point3d(bbox.Center.X, bbox.Center.Y, bbox.Max.Z + 3);
                // The label sits 3 units above the bounding box top (top at z 20 gives z 23), and
                // that point alone picks the sector.
                var sectorGuid = Calculator.ComputePointSectorIndex(conduitLocation, sectors);

                // ParseBuilding moves the highest slice into TopShape, so an object with only one
                // slice containing a floor also ends up here.
                if (buildingParseOutput.Floors.Count == 0)
                {
                    CreateInvalidObject(rhinoObject, sectors, this, "Unable to find any valid floor in this object");
                }
                else
                {
                    // The area is the sum of the lowest remaining floor's regions; regions of 120
                    // and 80 give 200. Each region already exceeds 15.
                    double area = buildingParseOutput.Floors[0].FloorShape.Sum(o => o.Area);

                    // store calculated Data in current building
                    var areaCalculation = new ObjectCalculationResult()
                    {
                        Area = area,
                        ObjectInfoConduitLocation = conduitLocation,
                        SectorId = sectorGuid
                    };

                    plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Building(buildingParseOutput.Floors, areaCalculation, this, composition);
                    plugIn.CurrentConduitData[rhinoObject.Id] = new BuildingConduitData(this, buildingParseOutput);
                }
            }
        }

        public double GetFloorHeight(ChameleonBuildingType floorType)
        {
            if (floorType == ChameleonBuildingType.Residential) return ResidentialFloorHeight;
            if (floorType == ChameleonBuildingType.Office) return OfficeFloorHeight;
            if (floorType == ChameleonBuildingType.Service) return ServiceFloorHeight;

            // Any value other than the three handled types throws, which stops ParseBuilding and
            // the calculation.
            throw new System.Exception("Not supported building type");
        }

        public override ChameleonCategory ShallowCopy()
        {
            var c = (BuildingCategory) MemberwiseClone();
            // The composition is cloned so the copy has its own floor sequence. Other
            // reference-typed properties are still shared between copy and source.
            c.BuildingComposition = (BuildingComposition) BuildingComposition.Clone();
            return c;
        }
    }
}
