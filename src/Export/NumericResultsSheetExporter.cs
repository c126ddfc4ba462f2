/*
 * Writes numeric section results into an Excel worksheet. The first section's items set the row
 * layout: a description column of labels, then one column per section with values in matching
 * rows. The whole block goes out in one Range assignment, then ColorSheet tints each item's rows.
 * Any exception replaces the content with a single failure message, and the columns are
 * auto-fitted either way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Excel = Microsoft.Office.Interop.Excel;


namespace Chameleon.Export
{
    public static class NumericResultsSheetExporter
    {

        public static void ExportSheet(Excel.Worksheet sheet, List<NumericSectionIterator> sectionIterator)
        {
            // Because the sheet is cleared first, a failed export leaves only the failure message.
            sheet.Cells.Clear();
            try
            {

                // An empty list makes First throw, which lands in the catch. The first section's
                // items define the rows of every column.
                var totalResultsIterator = sectionIterator.First().IteratorItems;

                var columns = new List<List<object>> { GetDescriptionColumn(totalResultsIterator) };
                // The first section also gets its own value column.
                columns.AddRange(sectionIterator.Select(o => GetSectorExportResult(o, totalResultsIterator)));

                // The range size comes from the description column's length, so every section
                // column must have that same length.
                var rowsCount = columns[0].Count;
                var columnsCount = columns.Count;
                Excel.Range start = sheet.Cells[1, 1];
                Excel.Range end = sheet.Cells[rowsCount, columnsCount];
                Excel.Range range = sheet.Range[start, end];
                range.Value2 = columns.To2dArray();
                ColorSheet(sheet, rowsCount, columnsCount, totalResultsIterator);
            }
            catch (Exception e)
            {
                // Any exception in the try block ends here, including ones from ColorSheet.
                ExportFailed(sheet);
            }

            sheet.Columns.AutoFit();
           
        }

        public static void ExportFailed(Excel.Worksheet sheet)
        {
            Excel.Range start = sheet.Cells[1, 1];
            Excel.Range end = sheet.Cells[1, 1];
            Excel.Range range = sheet.Range[start, end];
            range.Value2 = new object[1, 1] { { "Failed to export results" } };

        }


        /// <summary>
        /// Each item adds a blank spacer cell, an area cell (none for a Point item) and one cell per
        /// calculation. A section with no result for an item gets "-" in each of those cells, so
        /// rows stay aligned with the description column.
        /// </summary>
        private static List<object> GetSectorExportResult(NumericSectionIterator sectionResults,  List<NumericSectionIteratorItem> allItems)
        {
            // Three header cells, matching the description column's first three rows.
            var exportColumn = new List<object>
            {
                sectionResults.SectionName,
                sectionResults.SectorsArea.ToNumberString(),
                sectionResults.ObjectsCount
            };

            foreach (var sectorItem in allItems)
            {
                exportColumn.Add("");

                var itemCalcResults = sectionResults.GetSectorCalculatedResults(sectorItem);

                // Values follow the section's own Calculations order, so rows line up only when
                // its count and order match the item's calculations.
                if (itemCalcResults != null)
                {
                    if (sectorItem.Type != ObjectDimension.Point)
                        exportColumn.Add(itemCalcResults.Area.ToNumberString());

                    foreach (var item in itemCalcResults.Calculations)
                    {
                        exportColumn.Add(item.Value.ToNumberString());
                    }
                }
                else
                {
                    // Placeholders mirror the item's layout: one for the area unless the item is a
                    // Point, then one per calculation.
                    if (sectorItem.Type != ObjectDimension.Point)
                        exportColumn.Add("-");
                    foreach (var item in sectorItem.SectionFunctionCalculations.Calculations)
                    {
                        exportColumn.Add("-");
                    }
                }
            }

            return exportColumn;
        }

        /// <summary>
        /// Point items add no area label here, and the sector columns add no area cell for them
        /// either, so the column counts match.
        /// </summary>
        private static List<object> GetDescriptionColumn(List<NumericSectionIteratorItem> allItems)
        {
            var exportColumn = new List<object>
            {
                "Sectors ➞",
                "Sector area",
                "Sector objects count"
            };

            foreach (var sectorItem in allItems)
            {
                exportColumn.Add(sectorItem.Name);

                if(sectorItem.Type == ObjectDimension.Building)
                    exportColumn.Add("Floor area");
                if (sectorItem.Type == ObjectDimension.Area)
                    exportColumn.Add("Area");

                foreach (var calcResult in sectorItem.SectionFunctionCalculations.Calculations)
                {
                    exportColumn.Add(calcResult.Key.Name);
                }
            }

            return exportColumn;
        }

        /// <summary>
        /// Colours each item's name row in its own colour, with a lighter border and a faint fill,
        /// then right-aligns the value cells.
        /// </summary>
        public static void ColorSheet(Excel.Worksheet ws, int rowsCount, int columnsCount, List<NumericSectionIteratorItem> allSortedSections)
        {
            ws.BaseColorSheet(rowsCount, columnsCount, true);

            // Starts past the three header rows. Each item spans a name row, one row per
            // calculation and an area row unless it is a Point. An Area item with 2 calculations
            // therefore moves this by 4, and a Point item with 2 moves it by 3.
            var currentRowCount = 3;
            foreach (var section in allSortedSections)
            {
                // The range is a single row, the item's name row, across all columns.
                Excel.Range range = ws.Range[ExcelUtils.GetExcelStringIndex(0, currentRowCount), ExcelUtils.GetExcelStringIndex(columnsCount - 1, currentRowCount)];

                range.SetBorderColor(ColorTranslator.ToOle(section.Color.LightenColor(0.5)), true);
                range.Interior.Color = ColorTranslator.ToOle(section.Color.LightenColor(0.075));

                currentRowCount += section.SectionFunctionCalculations.Calculations.Count + 1;
                if (section.Type != ObjectDimension.Point)
                    currentRowCount++;

            }

            // Uses the same GetExcelStringIndex scheme as the item rows, starting at index 1 in
            // both directions.
            Excel.Range rangeAll = ws.Range[ExcelUtils.GetExcelStringIndex(1, 1), ExcelUtils.GetExcelStringIndex(columnsCount - 1, rowsCount - 1)];
            rangeAll.HorizontalAlignment = Excel.XlHAlign.xlHAlignRight;
        }


    }
}
