/*
 * Writes metric sections into an Excel worksheet as a grid. The first column holds labels built
 * from the first section, and each later column is one section. Every column has a header cell
 * followed by three cells per metric: a blank spacer, the value and the goal. For two metrics the
 * grid has 1 + 2·3 = 7 rows. The grid is written in a single Value2 assignment, then ColorSheet
 * tints each metric's block with that metric's color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Chameleon.Extensions;
using Microsoft.Office.Interop.Excel;
using System.Linq;
using Chameleon.DataObjects;

namespace Chameleon.Export
{
    public class MetricsSheetExporter
    {
        public static void ExportSheet(Worksheet sheet, List<MetricsIterator> metricsIterator)
        {
            // Clearing first removes cells from an earlier export, also when the export fails
            // below.
            sheet.Cells.Clear();
            try
            {
                // First throws on an empty list, which lands in the catch and marks the sheet as
                // failed instead of leaving it empty.
                var sampleMetricsIterator = metricsIterator.First();

                List<List<object>> columns = new List<List<object>>();
                columns.Add(GetDescriptionColumn(sampleMetricsIterator));
                columns
                    .AddRange(metricsIterator
                    .Select(o => GetSectorExportResult(o))
                );

                // The first column's length sets the row count; the grid is rectangular only while
                // every section has as many items as the first.
                var maxRow = columns[0].Count;
                var maxColumn = columns.Count;

                Range startCell = sheet.Cells[1, 1];
                Range endCell = sheet.Cells[maxRow, maxColumn];
                Range writeRange = sheet.Range[startCell, endCell];
                writeRange.Value2 = columns.To2dArray();

                ColorSheet(sheet, maxRow, maxColumn, sampleMetricsIterator);
            }
            catch (Exception)
            {
                // Any failure while building, writing or coloring the grid ends here.
                NumericResultsSheetExporter.ExportFailed(sheet);
            }

            // Runs after success and failure alike.
            sheet.Columns.AutoFit();
        }
        private static string GetMetricGoalCellContent(double? metricGoal, MetricGoalType goalType)
        {
            // A NONE goal shows a dash whatever goal value is stored.
            if (goalType == MetricGoalType.NONE)
                return "-";

            // The wording passed to ToNumberString depends on the goal type: CALCULATED gets the
            // calculation-failure text, every other type gets the not-set text.
            return metricGoal.ToNumberString(goalType == MetricGoalType.CALCULATED ? "failed to be caluclated" : "not set");
        }

        private static List<object> GetSectorExportResult(MetricsIterator sectionIterator)
        {
            List<object> column = new List<object>() { sectionIterator.SectionName };
            foreach (var metricItem in sectionIterator.MetricItems)
            {
                column.Add("");
                // Values pass an empty text to ToNumberString, where goals pass a wording.
                column.Add(metricItem.MetricValue.ToNumberString(""));
                column.Add(GetMetricGoalCellContent(metricItem.MetricGoal, metricItem.MetricGoalType));
            }

            return column;
        }
        private static List<object> GetDescriptionColumn(MetricsIterator metricsIterator)
        {
            List<object> column = new List<object>() { "Sectors ➞" };
            foreach (var item in metricsIterator.MetricItems)
            {
                column.Add("");
                column.Add(item.MetricName);
                // Every goal type other than CALCULATED, NONE included, is labeled Constant.
                column.Add($"Goal ({(item.MetricGoalType == MetricGoalType.CALCULATED ? "Calculated" : "Constant")})");
            }

            return column;
        }

        public static void ColorSheet(Worksheet ws, int rowsCount, int columnsCount, MetricsIterator metricsIterator)
        {
            ExcelUtils.BaseColorSheet(ws, rowsCount, columnsCount, true);
            // index advances by 3 per metric, matching the three cells each metric adds in the
            // column builders, so each pass tints one metric's block across all columns.
            var index = 2;
            foreach (var item in metricsIterator.MetricItems)
            {
                Range sectorSection = ws.Range[ExcelUtils.GetExcelStringIndex(0, index), ExcelUtils.GetExcelStringIndex(columnsCount - 1, index)];
                sectorSection.SetBorderColor(ColorTranslator.ToOle(item.Color.LightenColor(0.5f)), true);
                sectorSection.Interior.Color = ColorTranslator.ToOle(item.Color.LightenColor(0.075f));

                index += 3;
            }

            Range numberCells = ws.Range[ExcelUtils.GetExcelStringIndex(1, 1), ExcelUtils.GetExcelStringIndex(columnsCount - 1, rowsCount - 1)];
            numberCells.HorizontalAlignment = XlHAlign.xlHAlignRight;
        }
    }
}
