/*
 * Turns a list of floors into building metrics. The constructor groups the floors by floor type
 * and sums each group's shape areas and floor heights. Each group then goes to the residential,
 * office or service step, which derives netto area, flats, people and parking needs from the
 * category's ratios. Profit and investment are taken from the summed totals afterwards. Aggregate
 * adds these figures into a sector's AreaCalculations, the section methods refill shared static UI
 * panels, and PrintObjectInfo draws a six-line flag in the viewport.
 */
using System.Collections.Generic;
using Rhino.Display;
using System.Drawing;
using System.Linq;
using Rhino.UI.Controls;
using Chameleon.ChameleonCategories._3d;
using Chameleon.DataObjects;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Chameleon.UI.Builders.ObjectSections;
using Chameleon.UI.ObjectSettings.Sections;
using Rhino.DocObjects;

namespace Chameleon.ChameleonObjects
{
    public class Building : ChameleonObject
    {
        #region Section controls

        /// <summary>
        /// Both panels are static, so one instance serves every building; each use refills them
        /// from the current building before they are shown.
        /// </summary>
        private static BuildingObjectInfo _buildingInfoSection = new BuildingObjectInfo();
        private static BuildingCompositionSection _buildingCompositionSection = new BuildingCompositionSection();

        #endregion

        /// <summary>
        /// Used only by the Has...Section checks, which look for a floor type among its default
        /// item and its listed items.
        /// </summary>
        private BuildingComposition _composition;

        public Building(
            List<FloorData> floors,
            ObjectCalculationResult basics,
            BuildingCategory category,
            BuildingComposition composition) : base(basics, category)
        {
            // Grouping means each floor type's Add step runs at most once, so the plain
            // assignments inside those steps never overwrite an earlier group's values.
            var floorTypeGroups = from o in floors group o by o.FloorType;
            foreach (var floorTypeGroup in floorTypeGroups)
            {
                int numberOfFloors = floorTypeGroup.Count();

                double totalFloorArea = 0;
                
                foreach (var floorData in floorTypeGroup)
                {
                    // A floor may have several shapes, and all of their areas count toward the
                    // group total.
                    totalFloorArea += floorData.FloorShape.Sum(o => o.Area);
                    // Height adds the height of every floor in every group, including floor types
                    // that match none of the three Add steps below, so it is the stacked height of
                    // all floors.
                    Height += floorData.FloorHeight;
                }

                // A floor type that is none of these three still adds height but no area, so it
                // stays out of FloorArea, profit and investment.
                if (floorTypeGroup.Key == ChameleonBuildingType.Residential) AddResidential(totalFloorArea, numberOfFloors, category);
                if (floorTypeGroup.Key == ChameleonBuildingType.Office) AddOffice(totalFloorArea, numberOfFloors, category);
                if (floorTypeGroup.Key == ChameleonBuildingType.Service) AddService(totalFloorArea, numberOfFloors, category);
            }

            // These read the totals summed from the per-type values, so they must come after the
            // loop. For example, 1000 m2 of residential area with a netto ratio of 0.8 and a
            // profit of 10 per netto m2 gives 800 × 10 = 8000.
            this.Profit = FloorAreaNetto * category.ProfitPerNettoM2;
            this.Investment = FloorArea * category.InvestmentPerM2;

            this._composition = composition;
        }

        /// <summary>
        /// Derives the residential figures in a chain: area gives netto area and flat count, flats
        /// give residents and parking needs, and residents give school students. For example, 1200
        /// m2 at 60 m2 per flat gives 20 flats, and 2.5 tenants per flat gives 50 residents. Counts
        /// stay fractional doubles and are rounded only for display.
        /// </summary>
        private void AddResidential(double area, int floorCount, BuildingCategory category)
        {
            ResidentialArea = area;

            ResidentialFloorsCount = floorCount;
            ResidentialAreaNetto = ResidentialArea * category.ResidentialNettoAreaRatio;
            ResidentialFlatsCount = ResidentialArea / category.ResidentialAreaPerFlat;
            ResidentialResidents = ResidentialFlatsCount * category.ResidentialTenantsPerFlat;
            ResidentialParkingsNeed = ResidentialFlatsCount * category.ResidentialCarsPerFlat;
            ResidentialBikeParkingsNeed = ResidentialFlatsCount * category.ResidentialBikesPerFlat;
            ResidentialStudentsSchool = ResidentialResidents * category.ResidentialStudentsRatio;
        }

        /// <summary>
        /// Workers come from area per person, and parking needs scale per 1000 m2 of gross area.
        /// For example, 2500 m2 with 10 cars per 1000 m2 needs 2500 / 1000 × 10 = 25 places.
        /// </summary>
        private void AddOffice(double area, int floorCount, BuildingCategory category)
        {
            OfficesArea = area;

            OfficesFloorsCount = floorCount;
            OfficesAreaNetto = OfficesArea * category.OfficesNettoAreaRatio;
            OfficesWorkers = OfficesArea / category.OfficesM2PerPerson;
            OfficesParkingsNeed = OfficesArea / 1000 * category.OfficesCarsPer1000m2;
            OfficesBikeParkingsNeed = OfficesArea / 1000 * category.OfficesBikesPer1000m2;
        }

        /// <summary>
        /// Uses the same formulas as the office step, with the service ratios from the category.
        /// </summary>
        private void AddService(double area, int floorCount, BuildingCategory category)
        {
            ServicesArea = area;
            
            ServicesFloorsCount = floorCount;
            ServicesAreaNetto = ServicesArea * category.ServicesNettoAreaRatio;
            ServicesWorkers = ServicesArea / category.ServicesM2PerPerson;
            ServicesParkingsNeed = ServicesArea / 1000 * category.ServicesCarsPer1000m2;
            ServicesBikeParkingsNeed = ServicesArea / 1000 * category.ServicesBikesPer1000m2;
        }

        /// <summary>
        /// Taken from the category rather than from the floors, so a mixed-use building is classed
        /// by its category alone; Aggregate uses this to pick the min and max height bucket.
        /// </summary>
        public ChameleonBuildingType BuildingType => ((BuildingCategory)Category).BuildingType;

        public double Height { get; }
        public double Profit { get; }
        public double Investment { get; }

        /// <summary>
        /// A type with no floors keeps its default of zero, so these sums reflect only the types
        /// that are present.
        /// </summary>
        public double FloorArea => ResidentialArea + OfficesArea + ServicesArea;
        public double FloorAreaNetto => ResidentialAreaNetto + OfficesAreaNetto + ServicesAreaNetto;
        public int FloorsCount => ResidentialFloorsCount + OfficesFloorsCount + ServicesFloorsCount;

        public double People => ResidentialResidents + OfficesWorkers + ServicesWorkers;
        /// <summary>
        /// Residents count toward People but not toward Workers.
        /// </summary>
        public double Workers => OfficesWorkers + ServicesWorkers;

        public double CarParkingsNeed => ResidentialParkingsNeed + OfficesParkingsNeed + ServicesParkingsNeed;
        public double BikeParkingsNeed => ResidentialBikeParkingsNeed + OfficesBikeParkingsNeed + ServicesBikeParkingsNeed;

        #region Subject specific calculations

        public double ResidentialArea { get; set; }
        public double ResidentialAreaNetto { get; set; }
        public int ResidentialFloorsCount { get; set; }
        public double ResidentialFlatsCount { get; set; }
        public double ResidentialResidents { get; set; }
        public double ResidentialParkingsNeed { get; set; }
        public double ResidentialBikeParkingsNeed { get; set; }
        public double ResidentialStudentsSchool { get; set; }

        public double OfficesArea { get; set; }
        public double OfficesAreaNetto { get; set; }
        public int OfficesFloorsCount { get; set; }
        public double OfficesParkingsNeed { get; set; }
        public double OfficesBikeParkingsNeed { get; set; }
        public double OfficesWorkers { get; set; }

        public double ServicesArea { get; set; }
        public double ServicesAreaNetto { get; set; }
        public int ServicesFloorsCount { get; set; }
        public double ServicesParkingsNeed { get; set; }
        public double ServicesBikeParkingsNeed { get; set; }
        public double ServicesWorkers { get; set; }

        #endregion
        
        /// <summary>
        /// The composition panel receives the category's default composition, any custom
        /// composition stored on the Rhino object, and the category's color scheme.
        /// </summary>
        public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject, ChameleonPlugIn plugIn)
        {
            BuildingCategory category = (BuildingCategory)Category;
            BuildingComposition objComposition = rhinoObject.GetCustomBuildingComposition();

            _buildingInfoSection.UpdateObjectInfo(this);

            _buildingCompositionSection.SetCompositionInfo(category.BuildingComposition, objComposition, category.ColorScheme, rhinoObject, plugIn);

            holder.Add(_buildingInfoSection);
            holder.Add(_buildingCompositionSection);
        }

        public override void UpdateInfoSection()
        {
            _buildingInfoSection.UpdateObjectInfo(this);
        }

        public override void Aggreagate(AreaCalculations result)
        {
            // Count, footprint, investment and profit are added for every building; the footprint
            // uses the object's own area, not the summed floor area.
            result.SectorBuildingsCount++;
            result.SectorFootprintArea += this.Area;
            result.SectorBuildingsInvestment += this.Investment;
            result.SectorBuildingsProfit += this.Profit;

            // A type's figures are added only when the building has floor area of that type.
            if (this.ResidentialArea != 0)
            {
                result.SectorResidentialArea += this.ResidentialArea;
                result.SectorResidentialAreaNetto += this.ResidentialAreaNetto;
                result.SectorResidentialFloorsCount += this.ResidentialFloorsCount;
                result.SectorResidentialFlatsCount += this.ResidentialFlatsCount;
                result.SectorResidentialResidents += this.ResidentialResidents;
                result.SectorResidentialParkingsNeed += this.ResidentialParkingsNeed;
                result.SectorResidentialBikeParkingsNeed += this.ResidentialBikeParkingsNeed;
                result.SectorResidentialStudents += this.ResidentialStudentsSchool;
            }
            if (this.OfficesArea != 0)
            {
                result.SectorOfficesArea += this.OfficesArea;
                result.SectorOfficesAreaNetto += this.OfficesAreaNetto;
                result.SectorOfficesFloorsCount += this.OfficesFloorsCount;
                result.SectorOfficesParkingsNeed += this.OfficesParkingsNeed;
                result.SectorOfficesBikeParkingsNeed += this.OfficesBikeParkingsNeed;
                result.SectorOfficesWorkers += this.OfficesWorkers;
            }
            if (this.ServicesArea != 0)
            {
                result.SectorServicesArea += this.ServicesArea;
                result.SectorServicesAreaNetto += this.ServicesAreaNetto;
                result.SectorServicesFloorsCount += this.ServicesFloorsCount;
                result.SectorServicesParkingsNeed += this.ServicesParkingsNeed;
                result.SectorServicesBikeParkingsNeed += this.ServicesBikeParkingsNeed;
                result.SectorServicesWorkers += this.ServicesWorkers;
            }

            // Height extremes are bucketed by the category's building type, not by floor type. A
            // null bound means no building of that type has been seen yet, so the first one sets
            // both bounds. For example, heights 12 and then 30 leave max 30 and min 12.
            if (this.BuildingType == ChameleonBuildingType.Residential)
            {
                if (result.SectorResidentialMaxHeight == null || this.Height > result.SectorResidentialMaxHeight)
                    result.SectorResidentialMaxHeight = this.Height;
                if (result.SectorResidentialMinHeight == null || this.Height < result.SectorResidentialMinHeight)
                    result.SectorResidentialMinHeight = this.Height;
            }
            if (this.BuildingType == ChameleonBuildingType.Office)
            {
                if (result.SectorOfficesMaxHeight == null || this.Height > result.SectorOfficesMaxHeight)
                    result.SectorOfficesMaxHeight = this.Height;
                if (result.SectorOfficesMinHeight == null || this.Height < result.SectorOfficesMinHeight)
                    result.SectorOfficesMinHeight = this.Height;
            }
            if (this.BuildingType == ChameleonBuildingType.Service)
            {
                if (result.SectorServicesMaxHeight == null || this.Height > result.SectorServicesMaxHeight)
                    result.SectorServicesMaxHeight = this.Height;
                if (result.SectorServicesMinHeight == null || this.Height < result.SectorServicesMinHeight)
                    result.SectorServicesMinHeight = this.Height;
            }
        }

        private bool CheckSectionTypePresence(ChameleonBuildingType type)
        {
            // True when the type is the composition's default item or appears in any listed item;
            // the check reads the composition, not the actual floors.
            return _composition.DefaultCompositionItem.Type == type || _composition.CompositionItems.Any(o => o.Type == type);
        }

        public bool HasResidentialSection => CheckSectionTypePresence(ChameleonBuildingType.Residential);
        public bool HasOfficeSection => CheckSectionTypePresence(ChameleonBuildingType.Office);
        public bool HasServiceSection => CheckSectionTypePresence(ChameleonBuildingType.Service);

        public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
        {
            // The flag is six units high, one per line of the text below, so the background fits
            // the text.
            int flagHeight = 6;
            int flagWidth = 12;

            // The plane faces the camera at the stored flag location and is sized to the flag; the
            // background is drawn first so the text lands on top of it.
            var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);
            ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

            // Counts are rounded only here, for display; the properties keep their fractional
            // values.
            string text =
                $"Footprint area: {Utils.ToAreaString(Area)}\n" +
                $"Gross floor area: {Utils.ToAreaString(FloorArea)}\n" +
                $"Height: {$"{Utils.ToDistanceString(Height)} ({Utils.ToNumberString(FloorsCount)} floors)"}\n" +
                $"People: {Utils.ToRoundedNumberString(People)}\n" +
                $"Car places needed: {Utils.ToRoundedNumberString(CarParkingsNeed)}\n" +
                $"Bike places needed: {Utils.ToRoundedNumberString(BikeParkingsNeed)}";
            ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
        }
    }
}
