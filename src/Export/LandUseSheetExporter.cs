/*
 * Writes land use results into an Excel worksheet as a table and draws one bar chart per section
 * below it. PrepareSheet must run first, because it sets uniform column widths and records the
 * grid unit that places and sizes the charts. ExportSheet rewrites the cells on every call, while
 * charts persist between calls in a dictionary keyed by section index. Charts are created on
 * demand, refilled, moved when the item count changes and deleted when their sections disappear.
 * Cell and chart failures are caught separately, so one does not stop the other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Chameleon.Extensions;
using Microsoft.Office.Interop.Excel;

namespace Chameleon.Export
{
    public class LandUseSheetExporter
    {
        /// <summary>
        /// Entries survive between ExportSheet calls, so an existing chart is refilled rather than
        /// recreated.
        /// </summary>
        Dictionary<int, ChartObject> _charts = new(); // Charts by index of sheet section
        /// <summary>
        /// Starts at 0 and holds the item count from the last export, which decides whether charts
        /// need moving.
        /// </summary>
        int _previousMaxRows = 0;
        /// <summary>
        /// Holds the section count from the last export and is used to find charts whose sections
        /// no longer exist.
        /// </summary>
        int _previousSections = 0;
        double _columnWidth = 0;
        double _columnHeight = 0;

        public void PrepareSheet(Worksheet sheet)
        {
            // Set width of columns
            dynamic columnsInSheet = sheet.Columns;
            columnsInSheet.ColumnWidth = ExcelUtils.AREA_ANALYSIS_COLUMN_WIDTH;

            // Set height and width of "grid" for use in charts
            //   initialize unit cell grid based on B2
            dynamic unitSize = sheet.Range["B2"];
            // All columns share one width, so B2's left edge equals one column width and its top
            // equals one row height; these values are the unit for chart placement. Until this
            // runs, both stay 0, so charts would be created with zero size at the sheet origin.
            _columnWidth = unitSize.Left;
            _columnHeight = unitSize.Top;
        }

        public void ExportSheet(Worksheet sheet, List<FloorDistributionIterator> sectionIterator)
        {
            // Clear data and charts from worksheet
            sheet.Cells.Clear();

            try
            {
                // The first section's items fix the row labels and order for every section. An
                // empty section list makes First throw, and the catch then reports the export as
                // failed.
                var iterationOrder = sectionIterator.First().IteratorItems;

                var sheetData = new List<List<object>>
                                    {
                                        GetDescriptionColumn(iterationOrder)
                                    };

                // Fill sheet from nested array
                sectionIterator.ForEach(o =>
                {
                    sheetData.Add(GetSectorExportResult(o.SectionName, o.IteratorItems));
                });

                // sheetData is a list of columns: the description column plus one column per
                // section, each holding a header cell and then one cell per item. With 3 items and
                // 2 sections, rowsCount is 4 and columnsCount is 3, so the range written is A1:C4.
                int rowsCount = sheetData[0].Count;
                int columnsCount = sheetData.Count;

                dynamic cell1 = sheet.Cells[1, 1];
                dynamic cell2 = sheet.Cells[rowsCount, columnsCount];
                Range range = sheet.Range[cell1, cell2];
                range.Value2 = sheetData.To2dArray();

                ColorSheet(sheet, rowsCount, columnsCount, iterationOrder);
            }
            catch (Exception e)
            {
                NumericResultsSheetExporter.ExportFailed(sheet);
            }

            try
            {
                var first = sectionIterator.First();

                // Does number of rows change? Important for charts
                bool rowsChanged = first.IteratorItems.Count != _previousMaxRows;

                _previousMaxRows = first.IteratorItems.Count;

                // Generate charts based on previous number of sectors
                for (int sectionIndex = 0; sectionIndex < sectionIterator.Count; sectionIndex++)
                {
                    // Create chart for grid
                    if (!_charts.ContainsKey(sectionIndex))
                    {
                        // A new chart is created at the current row count, so only older charts
                        // depend on the move below.
                        _charts[sectionIndex] = this.CreateChart(sheet, sectionIndex, first.IteratorItems.Count);
                    }

                    // Attempt to populate chart
                    // This will fail if a layer has been removed since the chart was created
                    try
                    {
                        this.UpdateChart(_charts[sectionIndex], sectionIterator[sectionIndex].IteratorItems);
                        if (rowsChanged)
                        {
                            // Move to correct position
                            _charts[sectionIndex].Top = (first.IteratorItems.Count+2) * _columnHeight;
                        }
                    }
                    catch (Exception e)
                    {
                        RhinoConsoleLogger.LogToUser("Failed to update land use chart");
                    }
                }

                // Delete charts that don't exist anymore
                if (_previousSections != sectionIterator.Count)
                {
                    for (int sectionToDelete = sectionIterator.Count; sectionToDelete < _previousSections; sectionToDelete++)
                    {
                        // Range is out of bounds of new sections
                        _charts[sectionToDelete].Delete();
                        _charts.Remove(sectionToDelete);
                    }

                    _previousSections = sectionIterator.Count;
                }
            }
            catch (Exception e)
            {
                RhinoConsoleLogger.LogToUser("Failed to export land use charts");
            }
        }

        static List<object> GetSectorExportResult(string sectorName, List<ChartSectionIteratorItem> itemIterationOrder)
        {
            var data = new List<object>() { sectorName };
            foreach (var item in itemIterationOrder)
            {
                // A null item keeps its row but leaves an empty cell, so every section column
                // stays as long as the description column.
                data.Add(item == null ? "" : item.Area.ToNumberString());
            }
            return data;
        }

        static List<object> GetDescriptionColumn(List<ChartSectionIteratorItem> iterationOrder)
        {
            // This header cell lines up with the section names at the top of the other columns.
            var column = new List<object>() { "Sectors ➞" };
            column.AddRange(iterationOrder.Select(o => o.Name));
            return column;
        }

        void UpdateChart(ChartObject chart, List<ChartSectionIteratorItem> iterationOrder)
        {
            dynamic dynSeries = chart.Chart.SeriesCollection();
            Series series;
            // Only the first series is used. When a series was deleted for lack of data, the next
            // update creates a fresh one.
            if (dynSeries.Count > 0)
            {
                // Update existing series
                series = (Series)dynSeries.Item(1);
            }
            else
            {
                // Otherwise create a new series and populate data
                series = dynSeries.NewSeries();
            }

            // Nulls are dropped here, so chart points, unlike sheet rows, cover only present
            // items. The lazy sequence is enumerated again below in the same order, which keeps
            // each point matched to its item.
            var filteredIterationOrder = iterationOrder.Where(o => o != null); // ignore nulls
            var remap = filteredIterationOrder.Select(o => (o.Name, o.Area)).ToList();

            if (remap.Count == 0)
            {
                series.Delete();
                return;
            }

            // Set series data based on item areas
            series.XValues = remap.Select(o => o.Name).ToArray();
            series.Values = remap.Select(o => o.Area).ToArray();

            // Assign series color
            int index = 1;
            foreach (var item in filteredIterationOrder)
            {
                dynamic point = series.Points(index);
                point.Format.Fill.ForeColor.RGB = ColorTranslator.ToOle(item.Color);

                index++;
            }
        }

        ChartObject CreateChart(Worksheet ws, int xIndex, int maxRows)
        {
            dynamic dynChartObjects = ws.ChartObjects();
            ChartObjects chartObjects = dynChartObjects;

            // The left offset is one column plus a small margin per section index, so each chart
            // sits over its own section's column, one column in from the description column. The
            // chart is 0.9 of a column wide and 1.25 column widths tall.
            ChartObject ch = chartObjects.Add(_columnWidth * (xIndex + 1.05), (maxRows + 2) * _columnHeight, _columnWidth * 0.9, _columnWidth * 1.25);
            ch.Chart.ChartType = XlChartType.xlBarClustered;
            ch.Chart.HasTitle = false;
            ch.Chart.HasLegend = true;
            ch.Chart.Legend.Position = XlLegendPosition.xlLegendPositionBottom;

            dynamic dynCategoryAxis = ch.Chart.Axes(XlAxisType.xlCategory, XlAxisGroup.xlPrimary);
            Axis categoryAxis = dynCategoryAxis;
            categoryAxis.HasTitle = false;
            categoryAxis.TickLabelPosition = XlTickLabelPosition.xlTickLabelPositionNone;
            // Hidden category labels with reversed plot order put the first item at the top of the
            // bars, matching the sheet's row order.
            categoryAxis.ReversePlotOrder = true;

            return ch;
        }

        public static void ColorSheet(Worksheet ws, int rowsCount, int columnsCount, List<ChartSectionIteratorItem> itemIterationOrder)
        {
            // Color output
            int rowIndex = 1;
            // rowIndex starts at 1 and advances once per item, so each row range takes its item's
            // colour: a border in that colour and a fill lightened by 0.075.
            foreach (var item in itemIterationOrder)
            {
                Range r = ws.Range[
                    ExcelUtils.GetExcelStringIndex(0, rowIndex),
                    ExcelUtils.GetExcelStringIndex(columnsCount - 1, rowIndex)
                ];

                ExcelUtils.SetBorderColor(r, ColorTranslator.ToOle(item.Color), false);
                r.Interior.Color = ColorTranslator.ToOle(item.Color.LightenColor(0.075));
                rowIndex++;
            }

            // Base styling is applied after the per-item colours.
            ExcelUtils.BaseColorSheet(ws, rowsCount, columnsCount, false);
        }
    }
}
