/*
 * Writes a floor-distribution area table to an Excel worksheet and draws one doughnut chart per
 * section beneath it. FloorDistributionIterator turns aggregated results for Building-dimension
 * objects into items sorted by area. The exporter needs PrepareSheet to run first, because chart
 * placement uses the column width and row height it measures. ExportSheet writes all values as one
 * block and colors each item's row. It then creates, updates, repositions or deletes charts, using
 * the chart dictionary, row count and section count kept from the previous call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Chameleon.MainCalculator.ObjectFunctions;
using Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace Chameleon.Export
{
    public class FloorDistributionIterator
    {
        public string SectionName { get; set; }
        public List<ChartSectionIteratorItem> IteratorItems { get; set; }

        /// <summary>
        /// Keeps only entries whose category's object function has the Building dimension and sorts
        /// them by area, largest first; equal areas keep their source order because
        /// OrderByDescending is stable.
        /// </summary>
        public static List<ChartSectionIteratorItem> FloorDistributionItemsFromCategoryResults(AggregatedCategoryResults aggregatedResults)
        {
            var floorDistribution = aggregatedResults.CategoryResults
                .Where(o => o.Key.ObjectFunction.Type == ObjectDimension.Building)
                .Select(o =>
                {
                    var categoryLayer = ChameleonPlugIn.Instance.DocumentSettingsHandler.GetObjectCategoryLayer(o.Key.Id);

                    // A category with no layer gets a light grey fill.
                    var color = categoryLayer?.Color ?? Color.FromArgb(242, 242, 242);

                    return new ChartSectionIteratorItem
                    {
                        Id = o.Key.Id,
                        Name = o.Key.Name,
                        Color = color,
                        Area = o.Value.Area
                    };
                })
                .OrderByDescending(o => o.Area)
                .ToList();

            return floorDistribution;
        }

        /// <summary>
        /// Same filter and ordering as the category variant, but keyed by function, with the color
        /// taken directly from the function.
        /// </summary>
        public static List<ChartSectionIteratorItem> FloorDistributionItemsFromFunctionResults(AggregatedCategoryResults aggregatedResults)
        {
            var floorDistribution = aggregatedResults.FunctionResults
                .Where(o => o.Key.Type == ObjectDimension.Building)
                .Select(o => new ChartSectionIteratorItem
                {
                    Id = o.Key.Id,
                    Name = o.Key.Name,
                    Color = o.Key.Color,
                    Area = o.Value.Area
                })
                .OrderByDescending(o => o.Area)
                .ToList();

            return floorDistribution;
        }
    }


    public class FloorDistributionSheetExporter
    {
        /// <summary>
        /// Keyed by zero-based section index and kept across exports, so existing charts are
        /// updated instead of recreated.
        /// </summary>
        private Dictionary<int, ChartObject> _charts = new Dictionary<int, ChartObject>();
        /// <summary>
        /// Item count of the first section at the last export; a change means the table height
        /// changed and the charts must move.
        /// </summary>
        private int _previousMaxRows = 0;
        /// <summary>
        /// Section count at the last export, used to delete charts for sections that disappeared.
        /// </summary>
        private int _previousSections = 0;
        private double _columnWidth = 0d;
        private double _columnHeight = 0d;

        public void PrepareSheet(Worksheet sheet)
        {
            // Column width is set before measuring, so B2's offsets reflect the new width.
            sheet.Columns.ColumnWidth = ExcelUtils.AREA_ANALYSIS_COLUMN_WIDTH;

            // find column width and height in points
            Range columnRange = sheet.Range["B2"];
            // B2's Left equals column A's width in points and its Top equals row 1's height;
            // charts are positioned in these units.
            _columnWidth = columnRange.Left;
            _columnHeight = columnRange.Top;
        }

        public void ExportSheet(Worksheet sheet, List<FloorDistributionIterator> sectionIterator)
        {
            // Clearing cells leaves chart objects in place; they are managed separately below.
            sheet.Cells.Clear();

            try
            {
                // The first section's items label the rows, and each other section writes its own
                // list row by row, so every list must line up with the first. An empty section
                // list throws here and ends up in ExportFailed.
                var iterationOrder = sectionIterator.First().IteratorItems;

                // Each inner list becomes one sheet column: labels first, then one column per
                // section. With 2 sections of 3 items, 4 rows by 3 columns fill A1:C4.
                var sheetData = new List<List<object>> { GetDescriptionColumn(iterationOrder) };
                sectionIterator.ForEach(o =>
                    {
                        sheetData.Add(GetSectorExportResult(o.SectionName, o.IteratorItems));
                    }
                );

                var rows = sheetData[0].Count;
                var columns = sheetData.Count;

                var range = sheet.Range[(Range) sheet.Cells[1, 1], (Range) sheet.Cells[rows, columns]];
                range.Value2 = sheetData.To2dArray();

                ColorSheet(sheet, rows, columns, iterationOrder);
            }
            catch (Exception)
            {
                // A failed data write marks the sheet as failed, but the chart step below still
                // runs.
                NumericResultsSheetExporter.ExportFailed(sheet);
            }
            
            try
            {
                var firstIterator = sectionIterator.First();
                
                // On the first export the stored count is 0, so any non-empty table counts as a
                // change.
                var iterationChanged = firstIterator.IteratorItems.Count != _previousMaxRows;
                _previousMaxRows = firstIterator.IteratorItems.Count;
                
                for (var section = 0; section < sectionIterator.Count; section++)
                {
                    if (!_charts.ContainsKey(section))
                    {
                        _charts[section] = CreateChart(sheet, section, firstIterator.IteratorItems.Count);
                    }

                    try
                    {
                        UpdateChart(_charts[section], sectionIterator[section].IteratorItems);
                        
                        if (iterationChanged)
                        {
                            // Places the chart top at (items + 2) row heights, leaving one blank
                            // row under the header and data. With 5 items it starts 7 rows down,
                            // below rows 1–6 and a gap row.
                            _charts[section].Top = (firstIterator.IteratorItems.Count + 2) * _columnHeight;
                        }
                    }
                    catch (Exception)
                    {
                        // A single chart failure is logged and the loop goes on to the remaining
                        // sections.
                        RhinoConsoleLogger.LogToUser("Failed to update area analysis chart");
                    }
                }

                if (_previousSections != sectionIterator.Count)
                {
                    // Removes charts past the current count, for example indices 2 and 3 when 4
                    // sections shrink to 2; when the count grows this loop does nothing.
                    for (var section = sectionIterator.Count; section < _previousSections; section++)
                    {
                        _charts[section].Delete();
                        _charts.Remove(section);
                    }

                    _previousSections = sectionIterator.Count;
                }
            }
            catch (Exception)
            {
                RhinoConsoleLogger.LogToUser("Failed to export area analysis charts");
            }
        }

        private static List<object> GetSectorExportResult(string sectorName, List<ChartSectionIteratorItem> itemIterationOrder)
        {
            // Null items become empty cells, so each later area stays on its item's row.
            var output = new List<object> { sectorName };
            foreach (var item in itemIterationOrder)
            {
                output.Add(item == null 
                    ? "" 
                    : item.Area.ToNumberString()
                );
            }

            return output;
        }

        private static List<object> GetDescriptionColumn(List<ChartSectionIteratorItem> iterationOrder)
        {
            var output = new List<object> { "Sectors ➞" };
            output.AddRange(iterationOrder.Select(o => o.Name));
            return output;
        }
        
        /// <summary>
        /// Reuses the chart's first series and creates one only when none exists.
        /// </summary>
        private void UpdateChart(ChartObject chart, List<ChartSectionIteratorItem> iterationOrder)
        {
            // one chart series per chart
            var series = (SeriesCollection) chart.Chart.SeriesCollection();
            
            Series serie;
            if (series.Count > 0)
            {
                serie = series.Item(1);
            }
            else
            {
                serie = series.NewSeries();
            }
            
            // Null items are skipped, so chart point numbers count only the non-null items.
            var seriesItems = iterationOrder.Where(o => o != null);
            var data = seriesItems
                .Select(o => (name:o.Name, area:o.Area))
                .ToList();

            if (data.Count == 0)
            {
                // With no data the series is deleted; the next update creates a new one through
                // NewSeries.
                serie.Delete();
                return;
            }
            
            serie.XValues = data.Select(o => o.name).ToArray();
            serie.Values = data.Select(o => o.area).ToArray();
            
            // color points
            var index = 1;
            // Excel point indices are 1-based and follow the same filtered sequence as the values,
            // so each point gets its own item's color.
            foreach (var item in seriesItems)
            {
                // ReSharper disable once UseIndexFromEndExpression
                dynamic point = serie.Points(index);
                // ToOle converts the color to the integer form Excel expects.
                point.Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(item.Color);
                index++;
            }
        }
        
        
        private ChartObject CreateChart(Worksheet ws, int xIndex, int maxRows)
        {
            // create the chart object, which is a container for the chart
            var oCharts = (ChartObjects) ws.ChartObjects();
            // Left at column width × (index + 1.05) sets chart 0 about 5% into column B, so each
            // chart sits over its section's data column. The chart is 0.9 column widths wide and
            // five column widths tall, and starts at the same height used when repositioning.
            ChartObject myChart = oCharts.Add(_columnWidth * (xIndex + 1.05), (maxRows + 2) * _columnHeight, _columnWidth * .9, _columnWidth * 5);
            myChart.Chart.ChartType = XlChartType.xlDoughnut;
            myChart.Chart.HasTitle = false;
            myChart.Chart.HasLegend = true;
            myChart.Chart.Legend.Position = XlLegendPosition.xlLegendPositionBottom;
            // Puts the legend just over one column width from the chart top, below a plot area
            // that starts 5 points down and is about as wide as the chart.
            myChart.Chart.Legend.Top = _columnWidth + 2;
            myChart.Chart.Legend.Left = 5;
            
            // since I can't exactly compute the plot area size we cannot just define the width and height
            myChart.Chart.PlotArea.Position = XlChartElementPosition.xlChartElementPositionCustom;
            myChart.Chart.PlotArea.Top = 5;

            return myChart;
        }

        
        public static void ColorSheet(Worksheet ws, int rowsCount, int columnsCount, List<ChartSectionIteratorItem> itemIterationOrder)
        {
            // color main section data blocks
            var sectionIndex = 1;
            foreach (var item in itemIterationOrder)
            {
                // Item k gets index k for the row, and column indexes 0 through columnsCount − 1
                // span every written column: a border in the item color and a slightly lighter
                // fill.
                var range = ws.Range[ExcelUtils.GetExcelStringIndex(0, sectionIndex), ExcelUtils.GetExcelStringIndex(columnsCount - 1, sectionIndex)];
                range.SetBorderColor(ColorTranslator.ToOle(item.Color), false);
                range.Interior.Color = ColorTranslator.ToOle(item.Color.LightenColor(0.075));
                
                sectionIndex += 1;
            }
            
            ws.BaseColorSheet(rowsCount, columnsCount, false);
        }
    }
}
