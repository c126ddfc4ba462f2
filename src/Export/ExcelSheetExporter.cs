/*
 * Writes analyzer results into an Excel worksheet as a grid of labels and numbers, then shades and
 * borders it. Each column is built as a list: a label column, a total-results column, then one
 * column per sector. Each column must have the same row layout: three header rows, then, for each
 * section, a name row, an area row unless the section is a point type, and one row per
 * calculation. ColorSheet recomputes that row layout to find each section's name row. If anything
 * throws, cell A1 shows a failure message, and the columns are autofitted in both cases.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
 
namespace Chameleon.Export
{
    public static class ExcelSheetExporter
    {
        public static void ExportSheet(Worksheet sheet, AnalyzerResults analyzerResults, List<SectionIterator> allSortedSections)
        {
            // Clearing first means neither outcome leaves cells from an earlier export behind.
            sheet.Cells.Clear();
            try
            {
                var totalResults = analyzerResults.GetTotalResults();
                var sectorsResults = analyzerResults.GetSectorsResults();
                var resultMatrix = new List<List<object>>();
                
                resultMatrix.Add(GetDescriptionColumn(allSortedSections));
                resultMatrix.Add(GetSectorExportResult(totalResults, "Total results", allSortedSections));
                foreach (var results in sectorsResults)
                {
                    // Sectors are looked up by their result key, and a key with no matching sector
                    // is labelled "Out of sector".
                    var sector = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(results.Key);
                    resultMatrix.Add(GetSectorExportResult(results.Value, sector?.Name ?? "Out of sector", allSortedSections));
                }

                // The row count comes from the label column, so every result column must produce
                // exactly as many entries, or values shift against their labels.
                int rowsCount = resultMatrix[0].Count;
                int columnsCount = resultMatrix.Count;

                Range startCell = (Range)sheet.Cells[1, 1];
                Range endCell = (Range)sheet.Cells[rowsCount, columnsCount];
                Range writeRange = sheet.Range[startCell, endCell];
                // All values go to Excel in one bulk assignment.
                writeRange.Value2 = resultMatrix.To2dArray();
                ColorSheet(sheet, rowsCount, columnsCount, allSortedSections);
            }
            catch (Exception)
            {
                // If ColorSheet is what failed, the written data stays and only A1 is overwritten
                // with the message.
                ExportFailed(sheet);
            }
            sheet.Columns.AutoFit();
        }

        private static void ExportFailed(Worksheet sheet)
        {
            Range startCell = (Range)sheet.Cells[1, 1];
            Range endCell = (Range)sheet.Cells[1, 1];
            Range writeRange = sheet.Range[startCell, endCell];
            writeRange.Value2 = new object[,] { { "Failed to export results" } };
        }

        private static List<object> GetSectorExportResult(AggregatedCategoryResults sectorResult, string sectorName, List<SectionIterator> allSortedSections)
        {
            // These three entries line up with the "Sectors", "Sector area" and "Sector objects
            // count" labels.
            var sectorResultExport = new List<object>() { sectorName, sectorResult.SectorsArea.ToNumberString(), sectorResult.ObjectsCount };
            foreach (var section in allSortedSections)
            {
                // A blank entry occupies the section name row.
                sectorResultExport.Add("");
                var sectionResults = section.GetSectorCalculatedResults(sectorResult);
                if (sectionResults != null)
                {
                    if (section.Type != ObjectDimension.Point)
                        sectorResultExport.Add(sectionResults.Area.ToNumberString());
                    foreach (var calculation in sectionResults.Calculations)
                    {
                        sectorResultExport.Add(calculation.Value.ToNumberString());
                    }
                }
                else
                {
                    // Placeholders keep the row count unchanged when a section has no results for
                    // this sector. For example, a non-point section with two calculations still
                    // adds four entries: blank, "-", "-", "-".
                    if (section.Type != ObjectDimension.Point)
                        sectorResultExport.Add("-");
                    foreach (var calculation in section.SectionFunctionCalculations.Calculations)
                    {
                        sectorResultExport.Add("-");
                    }
                }
            }

            return sectorResultExport;
        }
        private static List<object> GetDescriptionColumn(List<SectionIterator> allSortedSections)
        {
            var descriptionColumn = new List<object>() { "Sectors", "Sector area", "Sector objects count" };
            foreach (var section in allSortedSections)
            {
                descriptionColumn.Add(section.Name);
                // Only Building and Area sections get an area label here, while result columns add
                // an area row for every non-point type.
                if (section.Type == ObjectDimension.Building)
                    descriptionColumn.Add("Floor area");
                if (section.Type == ObjectDimension.Area)
                    descriptionColumn.Add("Area");
                foreach (var calculation in section.SectionFunctionCalculations.Calculations)
                {
                    descriptionColumn.Add(calculation.Key.Name);
                }
            }

            return descriptionColumn;
        }

        public static void ColorSheet(Worksheet ws, int rowsCount, int columnsCount, List<SectionIterator> allSortedSections)
        {
            // Column 1 and row 1 are filled light grey, then column 2 (the total results) is
            // filled darker grey and made bold.
            Range range = ws.Range[ws.Cells[1, 1], ws.Cells[rowsCount, 1]];
            range.Interior.Color = ColorTranslator.ToOle(Color.FromArgb(242, 242, 242));
            range = ws.Range[ws.Cells[1, 1], ws.Cells[1, columnsCount]];
            range.Interior.Color = ColorTranslator.ToOle(Color.FromArgb(242, 242, 242));
            range = ws.Range[ws.Cells[1, 2], ws.Cells[rowsCount , 2]];
            range.Interior.Color = ColorTranslator.ToOle(Color.FromArgb(217, 217, 217));
            range.Font.Bold = true;
            range = ws.Range[ws.Cells[1, 1], ws.Cells[1, columnsCount]];
            SetBorderColor(range, ColorTranslator.ToOle(Color.Black.LightenColor(0.66)));
            // Section name rows start at row 4, after the three header rows. A point section with
            // two calculations spans rows 4–6, so the next section starts at row 7. A non-point
            // section with two calculations spans rows 4–7, so the next starts at row 8.
            int sectionRow = 4;
            foreach (SectionIterator section in allSortedSections)
            {
                range = ws.Range[ws.Cells[sectionRow, 1], ws.Cells[sectionRow, columnsCount]];
                // The border uses the section colour blended to 50%, and the fill blends it to
                // only 7.5%, which gives a much paler shade.
                int sectionColor = ColorTranslator.ToOle(section.Color.LightenColor(0.50));
                SetBorderColor(range, sectionColor);
                range.Interior.Color = ColorTranslator.ToOle(section.Color.LightenColor(0.075));
                sectionRow += section.SectionFunctionCalculations.Calculations.Count + 1;
                if (section.Type != ObjectDimension.Point)
                    sectionRow++;
            }
        }
        private static void SetBorderColor(Range range, int color)
        {
            // Every border is set medium and continuous first. The inside vertical lines and the
            // left and right edges are then removed, leaving only the top and bottom edges in the
            // given colour.
            range.Borders.LineStyle = XlLineStyle.xlContinuous;
            range.Borders.Weight = XlBorderWeight.xlMedium;
            range.Borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;
            range.Borders[XlBordersIndex.xlEdgeBottom].Color = color;
            range.Borders[XlBordersIndex.xlEdgeTop].Color = color;
            range.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlLineStyleNone;
            range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlLineStyleNone;
            range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlLineStyleNone;
        }
        private static Color LightenColor(this Color color, double a)
        {
            // Each channel blends linearly toward white, with a as the weight of the original
            // colour. Black with a = 0.66 gives 0.34 × 255 = 86.7, which is truncated to 86. Alpha
            // is dropped, so the result is opaque.
            double r = (1 - a) * Color.White.R + a * color.R;
            double g = (1 - a) * Color.White.G + a * color.G;
            double b = (1 - a) * Color.White.B + a * color.B;

            return Color.FromArgb((int)r, (int)g, (int)b);
        }
    }
}
