/*
 * Writes analyzer results into Excel worksheets as two tables: one with a column per sector, and
 * one with a block of rows per object type. Each write method first fills a 0-based object[,] in
 * memory through the Print and Iterate helpers. It then assigns that array to a 1-based sheet
 * range in a single Value2 call, so array cell [r,c] lands on sheet row r+1, column c+1. Column 0
 * holds field descriptions, column 1 the totals, and later columns hold one sector or category
 * each. Formatting runs after the values are written and repeats the same row arithmetic, so
 * layout and colouring must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using ChameleonRhino.UI;
using Microsoft.Office.Interop.Excel;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Chameleon.Export
{
    public class Writer
    {
        /// <summary>
        /// Row order of the per-sector table: entry k goes to array row k+1, below the header row.
        /// ColorMagic reads the same list to size and format its ranges, so adding or reordering
        /// entries changes both the values and the formatting.
        /// </summary>
        private List<ExcelField> _perSectorExcelFields = new List<ExcelField>()
            {
                ExcelFields.GeneralHeading,
                ExcelFields.SectorArea,
                ExcelFields.FloorArea,
                ExcelFields.FloorAreaNetto,
                ExcelFields.FootprintArea,
                ExcelFields.Coverage,
                ExcelFields.Density,
                ExcelFields.FloorSpaceIndex,
                ExcelFields.BuildingsCount,
                ExcelFields.InitialInvestment,
                ExcelFields.Profit,
                ExcelFields.HighestBuilding,
                ExcelFields.LowestBuilding,
                ExcelFields.TotalResidents,
                ExcelFields.TotalWorkers,
                ExcelFields.ParkingsHeading,
                ExcelFields.CarParkingSpotsNeeded,
                ExcelFields.CarParkingSpots,
                ExcelFields.CarParkingArea,
                ExcelFields.CarParkingSpotsAboveground,
                ExcelFields.CarParkingAreaAboveground,
                ExcelFields.CarParkingSpotsBelowground,
                ExcelFields.CarParkingAreaBelowground,
                ExcelFields.BikeParkingSpotsNeeded,
                ExcelFields.BikeParkingSpots,
                ExcelFields.BikeParkingArea,
                ExcelFields.EcologyHeading,
                ExcelFields.GreeneryArea,
                ExcelFields.GreeneryCoverage,
                ExcelFields.TreeCount,
                ExcelFields.TreesCO2Comsumption,
                ExcelFields.FarmsArea,
                ExcelFields.FarmFoodProduction,
                ExcelFields.SolarPanelsArea,
                ExcelFields.SolarPanelsEnergyProduction,
                ExcelFields.ResidentialHeading,
                ExcelFields.ResidentialArea,
                ExcelFields.ResidentialAreaNetto,
                ExcelFields.ResidentialHighestBuilding,
                ExcelFields.ResidentialLowestBuilding,
                ExcelFields.ResidentialParkingsNeeded,
                ExcelFields.ResidentialBikeParkingsNeeded,
                ExcelFields.ResidentialFlatsCount,
                ExcelFields.ResidentialResidentCount,
                ExcelFields.ResidentialStudentCount,
                ExcelFields.OfficeHeading,
                ExcelFields.OfficeArea,
                ExcelFields.OfficeAreaNetto,
                ExcelFields.OfficeHighestBuilding,
                ExcelFields.OfficeLowestBuilding,
                ExcelFields.OfficeParkingsNeeded,
                ExcelFields.OfficeBikeParkingsNeeded,
                ExcelFields.OfficeWorkers,
                ExcelFields.ServiceHeading,
                ExcelFields.ServiceArea,
                ExcelFields.ServiceAreaNetto,
                ExcelFields.ServiceHighestBuilding,
                ExcelFields.ServiceLowestBuilding,
                ExcelFields.ServiceParkingsNeeded,
                ExcelFields.ServiceBikeParkingsNeeded,
                ExcelFields.ServiceWorkers
            };
        
        
        /// <summary>
        /// Builds the per-sector table: column 0 for descriptions, column 1 for the project totals,
        /// then one column per sector in SectorResults order. With the 61 fields listed above and 3
        /// sectors, the array is 62 x 5 and fills sheet cells A1:E62.
        /// </summary>
        public void WritePerSector(Worksheet sheet, AnalyzerResults analyzerResults)
        {
            // Clears the whole sheet so no cells from an earlier, larger export remain outside the
            // new range.
            sheet.Cells.Clear();
            
            int rows = _perSectorExcelFields.Count + 1;
            // The +2 reserves column 0 for descriptions and column 1 for the totals.
            int columns = analyzerResults.SectorResults.Count + 2;
            object[,] excelWorksheet = new object[rows,columns];

            int i = 0;
            excelWorksheet[0, i] = "Sectors";
            // Descriptions start at row 1 because row 0 is the header row holding "Sectors" and
            // the column names.
            PrintDescription(_perSectorExcelFields, 1, excelWorksheet);
            i++;
            // Column 1 gets the totals; IterateSector also writes the TotalResults sector name
            // into the header row.
            IterateSector(analyzerResults.TotalResults, i, excelWorksheet);
            

            i++;
            // Sectors take columns 2 onward, in list order.
            foreach (var result in analyzerResults.SectorResults)
            {
                IterateSector(result, i, excelWorksheet);
                i++;
            }
            
            
            // Cells is 1-based, so [rows, columns] is the sheet cell that receives the array's
            // last element.
            var firstCell = sheet.Cells[1, 1];
            var lastCell = sheet.Cells[rows, columns];

            var writeRange = sheet.Range[firstCell, lastCell];

            // One assignment writes the whole array; the range must have the same shape as the
            // array.
            writeRange.Value2 = excelWorksheet;
            sheet.Columns.AutoFit();
            // Passes the sector count, not the column count; each field's Format callback decides
            // what to do with it.
            ColorMagic(sheet, analyzerResults.SectorResults.Count);
        }


        /// <summary>
        /// Builds the per-category table: one block per object type present, each with a heading
        /// row (type name, "Total", category names) followed by one row per field of that type.
        /// Blocks appear in the fixed order Building, Parking, BikeParking, Greenery, SolarPanel,
        /// Farm, Tree, separated by two empty rows.
        /// </summary>
        public void WritePerCategory(Worksheet sheet, AnalyzerResults analyzerResults)
        {
            
            // The clear happens before the empty check, so with no category results the sheet is
            // left blank.
            sheet.Cells.Clear();
            var categories = analyzerResults.TotalResults.CategoryResults
                .GroupBy(o => o.Category.Type);

            // The Total column of every block comes from the project-wide SectorResult, not from a
            // sum over that block's categories.
            var total = analyzerResults.TotalResults.SectorResult;

            if (categories.Count() == 0)
                return;
            
            // For example, 4 building categories and 2 farm categories give 6 columns, and the
            // farm block leaves its last two columns empty.
            int columns = categories.Max(o => o.Count()) + 2; //The most 'crowded' object type determines row width
            Dictionary<ChameleonObjectType, IGrouping<ChameleonObjectType, PerCategoryResults>> categoryTypes
                = categories.ToDictionary(o => o.Key, o => o);


            // Each present type adds its field count plus 3, covering the heading row and two
            // blank separator rows; types not checked here add nothing.
            int rows = 0;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Building))
                rows += ExcelFields.BuildingsExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Parking))
                rows += ExcelFields.ParkingsExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.BikeParking))
                rows += ExcelFields.BikeParkingsExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Greenery))
                rows += ExcelFields.GreeneryExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.SolarPanel))
                rows += ExcelFields.SolarPanelsExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Farm))
                rows += ExcelFields.FarmExcelFields.Count + 3;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Tree))
                rows += ExcelFields.TreesExcelFields.Count + 3;

            // With Buildings at 10 fields and Trees at 4: 13 + 7 - 2 = 18 rows. The building
            // heading is row 0 with fields in 1..10, rows 11-12 are blank, and the tree heading is
            // row 13 with fields in 14..17.
            rows = Math.Max(rows - 2, 0); //"- 2" because first description and the last headline won't appear
            object[,] excelWorksheet = new object[rows, columns];

            // The heading goes to rowIndex - 1, so starting at 1 puts the first block's heading in
            // row 0.
            int i = 1; //Discard first row for general headline
            if (categoryTypes.ContainsKey(ChameleonObjectType.Building))
            {
                // Each call returns the next block's first field row. The order of these checks
                // must match the row counting above and the formatting pass below.
                i = PrintSingleCategory(ExcelFields.BuildingsExcelFields, i, excelWorksheet,
                    "Building categories", categoryTypes[ChameleonObjectType.Building].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Parking))
            {
                i = PrintSingleCategory(ExcelFields.ParkingsExcelFields, i, excelWorksheet,
                    "Car parking lot categories", categoryTypes[ChameleonObjectType.Parking].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.BikeParking))
            {
                i = PrintSingleCategory(ExcelFields.BikeParkingsExcelFields, i, excelWorksheet,
                    "Bike parking lot categories", categoryTypes[ChameleonObjectType.BikeParking].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Greenery))
            {
                i = PrintSingleCategory(ExcelFields.GreeneryExcelFields, i, excelWorksheet,
                    "Greenery categories", categoryTypes[ChameleonObjectType.Greenery].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.SolarPanel))
            {
                i = PrintSingleCategory(ExcelFields.SolarPanelsExcelFields, i, excelWorksheet,
                    "Solar panel categories", categoryTypes[ChameleonObjectType.SolarPanel].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Farm))
            {
                i = PrintSingleCategory(ExcelFields.FarmExcelFields, i, excelWorksheet,
                    "Farm categories", categoryTypes[ChameleonObjectType.Farm].ToList() ,total);
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Tree))
            {
                i = PrintSingleCategory(ExcelFields.TreesExcelFields, i, excelWorksheet,
                    "Trees categories", categoryTypes[ChameleonObjectType.Tree].ToList() ,total);
            }


            var firstCell = sheet.Cells[1, 1];
            var lastCell = sheet.Cells[rows, columns];

            var writeRange = sheet.Range[firstCell, lastCell];

            writeRange.Value2 = excelWorksheet;
            sheet.Columns.AutoFit();

            // Column 1 covers every row, including headings and blank separators.
            var headlinesRange = sheet.Range[sheet.Cells[1, 1], sheet.Cells[rows, 1]];
            headlinesRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(242, 242, 242));
            var totalsRange = sheet.Range[sheet.Cells[1, 2], sheet.Cells[rows, 2]];
            totalsRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(217, 217, 217));
            totalsRange.Font.Bold = true;

            // Replays the block offsets from zero, so i is each block's 0-based heading row in the
            // array (sheet row i+1), matching the rows PrintSingleCategory used.
            i = 0;
            if (categoryTypes.ContainsKey(ChameleonObjectType.Building))
            {
                // Passes the block's heading offset, its category count and the type's light
                // colour to Utils.
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.Building].Count(), ChamiGraphics.BuildingsLight.ToSystemColor());
                i += ExcelFields.BuildingsExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Parking))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.Parking].Count(), ChamiGraphics.ParkingsLight.ToSystemColor());
                i += ExcelFields.ParkingsExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.BikeParking))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.BikeParking].Count(), ChamiGraphics.BikeParkingsLight.ToSystemColor());
                i += ExcelFields.BikeParkingsExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Greenery))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.Greenery].Count(), ChamiGraphics.GreeneryLight.ToSystemColor());
                i += ExcelFields.GreeneryExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.SolarPanel))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.SolarPanel].Count(), ChamiGraphics.SolarPanelsLight.ToSystemColor());
                i += ExcelFields.SolarPanelsExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Farm))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.Farm].Count(), ChamiGraphics.FarmsLight.ToSystemColor());
                i += ExcelFields.FarmExcelFields.Count + 3;
            }
            if (categoryTypes.ContainsKey(ChameleonObjectType.Tree))
            {
                Utils.SetSubHeadingFormatting(sheet, i, categoryTypes[ChameleonObjectType.Tree].Count(), ChamiGraphics.TreeLight.ToSystemColor());
                i += ExcelFields.TreesExcelFields.Count + 3;
            }
        }

        /// <summary>
        /// Writes each field's Description into column 0, one row per field from rowStartIndex
        /// down. The caller must size the array so that rowStartIndex + excelFields.Count rows fit.
        /// </summary>
        public void PrintDescription(List<ExcelField> excelFields, int rowStartIndex, object[,] result)
        {
            int rowIndex = rowStartIndex;
            foreach (var excelField in excelFields)
            {
                result[rowIndex, 0] = excelField.Description;
                rowIndex++;
            }
        }

        /// <summary>
        /// Fills one type block: descriptions from rowIndex down, and the heading row rowIndex - 1
        /// with the block name, "Total", and each category name from column 2 onward. Returns
        /// rowIndex + Count + 3, the first field row of the next block, leaving two blank rows
        /// after this one; rowIndex must be at least 1.
        /// </summary>
        private int PrintSingleCategory(List<ExcelField> excelFields, int rowIndex, object[,] result,
            string name, List<PerCategoryResults> categories, AreaCalculations totalResults)
        {
            PrintDescription(excelFields, rowIndex, result);
            result[rowIndex - 1, 0] = name;
            result[rowIndex - 1, 1] = "Total";
            
            
            IterateCategoryTotal(excelFields, totalResults, rowIndex, result);

            // Categories take columns from 2 in list order, so the array needs categories.Count +
            // 2 columns; the Max over groups in WritePerCategory provides this.
            int i = 2;
            foreach (var o in categories)
            {
                result[rowIndex - 1, i] = o.Category.Name;
                IterateCategory(excelFields, o, i, rowIndex, result);
                i++;
            }

            rowIndex += excelFields.Count + 3;
            return rowIndex;
        }

            
        /// <summary>
        /// Fills one column of the per-sector table: the sector name in the header row, then each
        /// field's GetValue of the sector's SectorResult in the row matching its position in
        /// _perSectorExcelFields.
        /// </summary>
        public void IterateSector(PerSectorResults sectorResults, int columnIndex, object[,] excelWorksheet)
        {
            excelWorksheet[0, columnIndex] = sectorResults.SectorName;

            int i = 1;
            foreach (var o in _perSectorExcelFields)
            {
                excelWorksheet[i, columnIndex] = o.GetValue(sectorResults.SectorResult);
                i++;
            }
        }
        
        /// <summary>
        /// Writes one category's values down column columnIndex, in excelFields order from
        /// rowStartIndex, read from that category's CategoryResult.
        /// </summary>
        public void IterateCategory(List<ExcelField> excelFields, PerCategoryResults categoryResults, int columnIndex, int rowStartIndex, object[,] excelWorksheet)
        {
            int rowIndex = rowStartIndex;
            foreach (var o in excelFields)
            {
                excelWorksheet[rowIndex, columnIndex] = o.GetValue(categoryResults.CategoryResult);
                rowIndex++;
            }
        }
        
        /// <summary>
        /// Works like IterateCategory but writes into column 1, reading from the AreaCalculations
        /// passed in as totals.
        /// </summary>
        public void IterateCategoryTotal(List<ExcelField> excelFields, AreaCalculations totalResults, int rowStartIndex, object[,] excelWorksheet)
        {
            int rowIndex = rowStartIndex;
            foreach (var o in excelFields)
            {
                excelWorksheet[rowIndex, 1] = o.GetValue(totalResults);
                rowIndex++;
            }
        }

        
        /// <summary>
        /// Formats the per-sector table after its values are written: light grey on the description
        /// column, darker grey and bold on the totals column when hasTotal is set, then each
        /// field's optional Format callback. The row span comes from _perSectorExcelFields, so it
        /// covers the header row and every field row.
        /// </summary>
        public void ColorMagic(Worksheet ws, int columnsCount, bool hasTotal = true)
        {
            int rows = _perSectorExcelFields.Count + 1;
            // Sheet cells [1,1] through [rows,1] are column A from the header down to the last
            // field row.
            var firstDescriptionCell = ws.Cells[1, 1];
            var lastDescriptionCell = ws.Cells[rows, 1];
            var descriptionsRange = ws.Range[firstDescriptionCell, lastDescriptionCell];
            descriptionsRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(242, 242, 242));

            if (hasTotal)
            {
                var firstTotalCell = ws.Cells[1, 2];
                var lastTotalCell = ws.Cells[rows, 2];
                var totalsRange = ws.Range[firstTotalCell, lastTotalCell];
                totalsRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(217, 217, 217));
                totalsRange.Font.Bold = true;
            }

            // index starts at 1, like the array row the field was written to in IterateSector, so
            // it equals the field's sheet row minus one; fields with a null Format are skipped.
            int index = 1;
            foreach (var excelField in _perSectorExcelFields)
            {
                excelField.Format?.Invoke(ws, index, columnsCount);
                index++;
            }
        }

    }
}
