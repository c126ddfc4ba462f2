/*
 * Builds a catalogue of report rows for sector results. Each ExcelField pairs a row label in
 * Description with a GetValue delegate that turns the sector-results argument into cell text.
 * Value rows read one Sector* property and pass it through a formatter from Chameleon.Extensions,
 * so changing how a metric prints means changing that call. Heading rows return an empty string
 * and add a Format delegate that calls SetSubHeadingFormatting with the row index, the total and a
 * fill colour. The lists at the end group the fields into ordered sets, and because static
 * initializers run in declaration order they must stay below every field they name.
 */
using System.Collections.Generic;
using Microsoft.Office.Interop.Excel;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;

namespace Chameleon.Export
{
  /// <summary>
  /// Every member is a public static field without readonly, and each list stores the value a field
  /// held when the list was built. Assigning a new ExcelField to a field later therefore leaves the
  /// lists holding the earlier one.
  /// </summary>
  public static class ExcelFields
  {
    /// <summary>
    /// This heading passes the row index and total through unchanged and only supplies its colour.
    /// The six headings differ only in that colour and their label.
    /// </summary>
    public static ExcelField GeneralHeading = new ExcelField()
    {
      Description = "GENERAL CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total, System.Drawing.Color.FromArgb(255, 242, 204))
    };

    /// <summary>
    /// Quantity rows such as areas use ToNumberString. The ratio rows below use
    /// ToFormattedStringPrecise and the parking counts use ToRoundedNumberString, so switching a
    /// row between these helpers is how its printed form is changed.
    /// </summary>
    public static ExcelField SectorArea = new ExcelField()
    {
      Description = "Sector Area [m²]",
      GetValue = sr => (sr.SectorArea).ToNumberString()
    };

    /// <summary>
    /// Gross floor area reads SectorFloorArea and the net row below reads SectorFloorAreaNetto. The
    /// same gross/net pairing repeats in the residential, office and service groups.
    /// </summary>
    public static ExcelField FloorArea = new ExcelField()
    {
      Description = "Gross Floor Area (GFA) [m²]",
      GetValue = sr => (sr.SectorFloorArea).ToNumberString()
    };

    public static ExcelField FloorAreaNetto = new ExcelField()
    {
      Description = "Net Floor Area (NFA) [m²]",
      GetValue = sr => (sr.SectorFloorAreaNetto).ToNumberString()
    };

    public static ExcelField FootprintArea = new ExcelField()
    {
      Description = "Footprint Area [m²]",
      GetValue = sr => (sr.SectorFootprintArea).ToNumberString()
    };

    /// <summary>
    /// Coverage, Density and FloorSpaceIndex are the ratio rows and share ToFormattedStringPrecise.
    /// GreeneryCoverage later uses the same helper.
    /// </summary>
    public static ExcelField Coverage = new ExcelField()
    {
      Description = "Building Coverage Ratio (BCR) [%]",
      GetValue = sr => (sr.SectorCoveragePercentage).ToFormattedStringPrecise()
    };

    public static ExcelField Density = new ExcelField()
    {
      Description = "Floor Footprint Ratio (FFR)",
      GetValue = sr => (sr.SectorDensity).ToFormattedStringPrecise()
    };

    public static ExcelField FloorSpaceIndex = new ExcelField()
    {
      Description = "Floor Area Ratio (FAR)",
      GetValue = sr => (sr.SectorFloorSpaceIndex).ToFormattedStringPrecise()
    };

    /// <summary>
    /// The building count goes through ToNumberString, the helper used for areas, not the rounded
    /// helper used for car parking counts.
    /// </summary>
    public static ExcelField BuildingsCount = new ExcelField()
    {
      Description = "Buildings Count",
      GetValue = sr => (sr.SectorBuildingsCount).ToNumberString()
    };

    public static ExcelField InitialInvestment = new ExcelField()
    {
      Description = "Initial investment",
      GetValue = sr => (sr.SectorBuildingsInvestment).ToNumberString()
    };

    /// <summary>
    /// The label says Income while the value comes from SectorBuildingsProfit.
    /// </summary>
    public static ExcelField Profit = new ExcelField()
    {
      Description = "Income",
      GetValue = sr => (sr.SectorBuildingsProfit).ToNumberString()
    };

    public static ExcelField HighestBuilding = new ExcelField()
    {
      Description = "Highest Building [m]",
      GetValue = sr => (sr.SectorHighestBuilding).ToNumberString()
    };

    public static ExcelField LowestBuilding = new ExcelField()
    {
      Description = "Lowest Building [m]",
      GetValue = sr => (sr.SectorLowestBuilding).ToNumberString()
    };

    /// <summary>
    /// TotalResidents and ResidentialResidentCount both read SectorResidentialResidents with
    /// different labels. A sheet that includes both shows the same figure twice.
    /// </summary>
    public static ExcelField TotalResidents = new ExcelField()
    {
      Description = "Residents",
      GetValue = sr => (sr.SectorResidentialResidents).ToNumberString()
    };

    /// <summary>
    /// Reads the sector-wide SectorWorkers, whereas OfficeWorkers and ServiceWorkers read per-use
    /// worker properties.
    /// </summary>
    public static ExcelField TotalWorkers = new ExcelField()
    {
      Description = "Workers",
      GetValue = sr => (sr.SectorWorkers).ToNumberString()
    };

    /// <summary>
    /// Parking heading. Like the other headings, it yields an empty value and relies on its Format
    /// delegate for appearance.
    /// </summary>
    public static ExcelField ParkingsHeading = new ExcelField()
    {
      Description = "PARKINGS CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total, System.Drawing.Color.FromArgb(208, 233, 246))
    };

    /// <summary>
    /// CarParkingSpotsNeeded and TotalCarParkingsNeed read the same SectorParkingsNeeded under the
    /// same label. This one formats through ToRoundedNumberString and the other through
    /// ToNumberString, so the two can print the same value differently.
    /// </summary>
    public static ExcelField CarParkingSpotsNeeded = new ExcelField()
    {
      Description = "Car parking places needed [count]",
      GetValue = sr => (sr.SectorParkingsNeeded).ToRoundedNumberString()
    };

    /// <summary>
    /// Car spot counts, both total and aboveground/belowground, use ToRoundedNumberString, while
    /// their matching area rows use ToNumberString.
    /// </summary>
    public static ExcelField CarParkingSpots = new ExcelField()
    {
      Description = "Car parking places [count]",
      GetValue = sr => (sr.SectorParkingsCount).ToRoundedNumberString()
    };

    public static ExcelField CarParkingArea = new ExcelField()
    {
      Description = "Car parking lots total area [m²]",
      GetValue = sr => (sr.SectorParkingsArea).ToNumberString()
    };

    public static ExcelField CarParkingSpotsAboveground = new ExcelField()
    {
      Description = "Car parking places - aboveground [count]",
      GetValue = sr => (sr.SectorParkingsAbovegroundCount).ToRoundedNumberString()
    };

    public static ExcelField CarParkingAreaAboveground = new ExcelField()
    {
      Description = "Car parking lots area - aboveground [m²]",
      GetValue = sr => (sr.SectorParkingsAbovegroundArea).ToNumberString()
    };

    public static ExcelField CarParkingSpotsBelowground = new ExcelField()
    {
      Description = "Car parking lots - belowground [count]",
      GetValue = sr => (sr.SectorParkingsUndergroundCount).ToRoundedNumberString()
    };

    public static ExcelField CarParkingAreaBelowground = new ExcelField()
    {
      Description = "Car parking lots area - belowground [m²]",
      GetValue = sr => (sr.SectorParkingsUndergroundArea).ToNumberString()
    };

    /// <summary>
    /// Mirrors the car pair: this field and TotalBikeParkingsNeed read SectorBikeParkingsNeeded
    /// under one label, but this one rounds and the other uses ToNumberString.
    /// </summary>
    public static ExcelField BikeParkingSpotsNeeded = new ExcelField()
    {
      Description = "Bike parking places needed [count]",
      GetValue = sr => (sr.SectorBikeParkingsNeeded).ToRoundedNumberString()
    };

    /// <summary>
    /// Unlike the car spot counts above, the bike spot count uses ToNumberString rather than the
    /// rounded helper.
    /// </summary>
    public static ExcelField BikeParkingSpots = new ExcelField()
    {
      Description = "Bike parking places [count]",
      GetValue = sr => (sr.SectorBikeParkingsCount).ToNumberString()
    };

    public static ExcelField BikeParkingArea = new ExcelField()
    {
      Description = "Bike parking lots total area [m²]",
      GetValue = sr => (sr.SectorBikeParkingsArea).ToNumberString()
    };

    /// <summary>
    /// Ecology heading. Its rows cover greenery, trees, farms and solar panels.
    /// </summary>
    public static ExcelField EcologyHeading = new ExcelField()
    {
      Description = "ECOLOGY CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total, System.Drawing.Color.FromArgb(226, 239, 218))
    };

    public static ExcelField GreeneryArea = new ExcelField()
    {
      Description = "Greenery area [m²]",
      GetValue = sr => (sr.SectorGreeneryArea).ToNumberString()
    };

    public static ExcelField GreeneryCoverage = new ExcelField()
    {
      Description = "Greenery ratio [%]",
      GetValue = sr => (sr.SectorGreeneryPercentage).ToFormattedStringPrecise()
    };

    /// <summary>
    /// Calls ToString() on the count directly instead of a Chameleon.Extensions helper. It
    /// therefore gets the type's default formatting for the current culture rather than the shared
    /// number style.
    /// </summary>
    public static ExcelField TreeCount = new ExcelField()
    {
      Description = "Trees [Count]",
      GetValue = sr => (sr.SectorTreesCount.ToString())
    };

    /// <summary>
    /// CO2 uptake per year is printed with ToNumberString, the same as the area values.
    /// </summary>
    public static ExcelField TreesCO2Comsumption = new ExcelField()
    {
      Description = "Trees CO2 consumption [kg/year]",
      GetValue = sr => (sr.SectorTreesCO2Consumption).ToNumberString()
    };

    public static ExcelField FarmsArea = new ExcelField()
    {
      Description = "Farms area [m²]",
      GetValue = sr => (sr.SectorFarmsArea).ToNumberString()
    };

    public static ExcelField FarmFoodProduction = new ExcelField()
    {
      Description = "Farm food production [kg]",
      GetValue = sr => (sr.SectorFarmFoodProduction).ToNumberString()
    };

    public static ExcelField SolarPanelsArea = new ExcelField()
    {
      Description = "Solar panels [m²]",
      GetValue = sr => (sr.SectorSolarPanelsArea).ToNumberString()
    };

    public static ExcelField SolarPanelsEnergyProduction = new ExcelField()
    {
      Description = "Solar panels output energy [kWh]",
      GetValue = sr => (sr.SectorSolarPanelsEnergyProduction).ToNumberString()
    };

    /// <summary>
    /// Residential heading. The rows under it read properties prefixed SectorResidential.
    /// </summary>
    public static ExcelField ResidentialHeading = new ExcelField()
    {
      Description = "RESIDENTIAL CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total, System.Drawing.Color.FromArgb(252, 228, 214))
    };

    public static ExcelField ResidentialArea = new ExcelField()
    {
      Description = "Residentail GFA [m²]",
      GetValue = sr => (sr.SectorResidentialArea).ToNumberString()
    };

    public static ExcelField ResidentialAreaNetto = new ExcelField()
    {
      Description = "Residentail NFA [m²]",
      GetValue = sr => (sr.SectorResidentialAreaNetto).ToNumberString()
    };

    /// <summary>
    /// Residential heights come from SectorResidentialMaxHeight and SectorResidentialMinHeight, not
    /// from the sector-wide highest and lowest building properties.
    /// </summary>
    public static ExcelField ResidentialHighestBuilding = new ExcelField()
    {
      Description = "Residentail highest building [m]",
      GetValue = sr => (sr.SectorResidentialMaxHeight).ToNumberString()
    };

    public static ExcelField ResidentialLowestBuilding = new ExcelField()
    {
      Description = "Residentail lowest building [m]",
      GetValue = sr => (sr.SectorResidentialMinHeight).ToNumberString()
    };

    public static ExcelField ResidentialFlatsCount = new ExcelField()
    {
      Description = "Residentail Apartments [count]",
      GetValue = sr => (sr.SectorResidentialFlatsCount).ToNumberString()
    };

    /// <summary>
    /// Per-use parking needs use ToNumberString, the same helper as TotalCarParkingsNeed.
    /// </summary>
    public static ExcelField ResidentialParkingsNeeded = new ExcelField()
    {
      Description = "Residentail parking places needed [count]",
      GetValue = sr => (sr.SectorResidentialParkingsNeed).ToNumberString()
    };

    public static ExcelField ResidentialBikeParkingsNeeded = new ExcelField()
    {
      Description = "Residentail bike parkings needed [count]",
      GetValue = sr => (sr.SectorResidentialBikeParkingsNeed).ToNumberString()
    };

    public static ExcelField ResidentialResidentCount = new ExcelField()
    {
      Description = "Residents [count]",
      GetValue = sr => (sr.SectorResidentialResidents).ToNumberString()
    };

    public static ExcelField ResidentialStudentCount = new ExcelField()
    {
      Description = "Students [count]",
      GetValue = sr => (sr.SectorResidentialStudents).ToNumberString()
    };

    /// <summary>
    /// Office heading. The rows under it read properties prefixed SectorOffices.
    /// </summary>
    public static ExcelField OfficeHeading = new ExcelField()
    {
      Description = "OFFICE CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total, System.Drawing.Color.FromArgb(217, 225, 242))
    };

    public static ExcelField OfficeArea = new ExcelField()
    {
      Description = "Office GFA [m²]",
      GetValue = sr => (sr.SectorOfficesArea).ToNumberString()
    };

    public static ExcelField OfficeAreaNetto = new ExcelField()
    {
      Description = "Office NFA [m²]",
      GetValue = sr => (sr.SectorOfficesAreaNetto).ToNumberString()
    };

    public static ExcelField OfficeHighestBuilding = new ExcelField()
    {
      Description = "Office highest building [m]",
      GetValue = sr => (sr.SectorOfficesMaxHeight).ToNumberString()
    };

    public static ExcelField OfficeLowestBuilding = new ExcelField()
    {
      Description = "Office lowest building [m]",
      GetValue = sr => (sr.SectorOfficesMinHeight).ToNumberString()
    };

    /// <summary>
    /// Office bike and car parking needs are separate properties from the residential and service
    /// needs. The sector totals are exposed only through SectorParkingsNeeded and
    /// SectorBikeParkingsNeeded.
    /// </summary>
    public static ExcelField OfficeParkingsNeeded = new ExcelField()
    {
      Description = "Office parkings needed [count]",
      GetValue = sr => (sr.SectorOfficesParkingsNeed).ToNumberString()
    };

    public static ExcelField OfficeBikeParkingsNeeded = new ExcelField()
    {
      Description = "Office bike parkings needed [count]",
      GetValue = sr => (sr.SectorOfficesBikeParkingsNeed).ToNumberString()
    };

    public static ExcelField OfficeWorkers = new ExcelField()
    {
      Description = "Office workers [count]",
      GetValue = sr => (sr.SectorOfficesWorkers).ToNumberString()
    };

    /// <summary>
    /// Service heading. Its format call has the same shape as the others, differing only in colour.
    /// </summary>
    public static ExcelField ServiceHeading = new ExcelField()
    {
      Description = "SERVICE CATEGORY",
      GetValue = sr => "",
      Format = (sh, rowIndex, total) => sh.SetSubHeadingFormatting(rowIndex, total,System.Drawing.Color.FromArgb(247, 209, 209))
    };

    public static ExcelField ServiceArea = new ExcelField()
    {
      Description = "Services GFA [m²]",
      GetValue = sr => (sr.SectorServicesArea).ToNumberString()
    };

    public static ExcelField ServiceAreaNetto = new ExcelField()
    {
      Description = "Services NFA [m²]",
      GetValue = sr => (sr.SectorServicesAreaNetto).ToNumberString()
    };

    public static ExcelField ServiceHighestBuilding = new ExcelField()
    {
      Description = "Services highest building [m]",
      GetValue = sr => (sr.SectorServicesMaxHeight).ToNumberString()
    };

    public static ExcelField ServiceLowestBuilding = new ExcelField()
    {
      Description = "Services lowest building [m]",
      GetValue = sr => (sr.SectorServicesMinHeight).ToNumberString()
    };

    public static ExcelField ServiceParkingsNeeded = new ExcelField()
    {
      Description = "Services parking places needed [count]",
      GetValue = sr => (sr.SectorServicesParkingsNeed).ToNumberString()
    };

    public static ExcelField ServiceBikeParkingsNeeded = new ExcelField()
    {
      Description = "Services bike parking places needed [count]",
      GetValue = sr => (sr.SectorServicesBikeParkingsNeed).ToNumberString()
    };

    /// <summary>
    /// Service workers are a separate property from office workers.
    /// </summary>
    public static ExcelField ServiceWorkers = new ExcelField()
    {
      Description = "Services workers [count]",
      GetValue = sr => (sr.SectorServicesWorkers).ToNumberString()
    };

    /// <summary>
    /// This field is the variant placed in BuildingsExcelFields. It shares its label with
    /// CarParkingSpotsNeeded but not its formatter.
    /// </summary>
    public static ExcelField TotalCarParkingsNeed = new ExcelField()
    {
      Description = "Car parking places needed [count]",
      GetValue = sr => (sr.SectorParkingsNeeded).ToNumberString()
    };

    public static ExcelField TotalBikeParkingsNeed = new ExcelField()
    {
      Description = "Bike parking places needed [count]",
      GetValue = sr => (sr.SectorBikeParkingsNeeded).ToNumberString()
    };

    /// <summary>
    /// Lists gross and net area for the total, residential, office and service uses, then heights,
    /// total parking needs, apartments, residents and workers. Code that iterates the list meets
    /// the fields in this order. No heading field appears in any of these lists.
    /// </summary>
    public static List<ExcelField> BuildingsExcelFields = new List<ExcelField>()
    {
      FloorArea,
      FloorAreaNetto,
      ResidentialArea,
      ResidentialAreaNetto,
      OfficeArea,
      OfficeAreaNetto,
      ServiceArea,
      ServiceAreaNetto,
      HighestBuilding,
      LowestBuilding,
      TotalCarParkingsNeed,
      TotalBikeParkingsNeed,
      ResidentialFlatsCount,
      ResidentialResidentCount,
      TotalWorkers
    };

    /// <summary>
    /// Contains the rounded car spot counts with their areas, total first and then aboveground and
    /// belowground. The parking-needed rows are not included.
    /// </summary>
    public static List<ExcelField> ParkingsExcelFields = new List<ExcelField>()
    {
      CarParkingSpots,
      CarParkingArea,
      CarParkingSpotsAboveground,
      CarParkingAreaAboveground,
      CarParkingSpotsBelowground,
      CarParkingAreaBelowground
    };

    /// <summary>
    /// Bike spots and bike parking area only. The bike needs row is listed in BuildingsExcelFields
    /// instead.
    /// </summary>
    public static List<ExcelField> BikeParkingsExcelFields = new List<ExcelField>()
    {
      BikeParkingSpots,
      BikeParkingArea
    };

    /// <summary>
    /// Greenery area followed by its ratio. The trailing comma is allowed in a collection
    /// initializer and adds no entry.
    /// </summary>
    public static List<ExcelField> GreeneryExcelFields = new List<ExcelField>()
    {
      GreeneryArea,
      GreeneryCoverage,
    };

    /// <summary>
    /// Farm area followed by food production.
    /// </summary>
    public static List<ExcelField> FarmExcelFields = new List<ExcelField>()
    {
      FarmsArea,
      FarmFoodProduction
    };

    /// <summary>
    /// Solar panel area followed by energy output.
    /// </summary>
    public static List<ExcelField> SolarPanelsExcelFields = new List<ExcelField>()
    {
      SolarPanelsArea,
      SolarPanelsEnergyProduction
    };

    /// <summary>
    /// Pairs the tree count, formatted with plain ToString(), with the CO2 consumption row.
    /// </summary>
    public static List<ExcelField> TreesExcelFields = new List<ExcelField>()
    {
      TreeCount,
      TreesCO2Comsumption
    };
  }
}
