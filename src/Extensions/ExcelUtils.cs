/*
 * Helpers for writing area-analysis results to Excel through Office interop and for preparing the
 * per-section data those sheets show. Numbers are formatted in invariant culture, column lists are
 * turned into [row, column] arrays for bulk range writes, and cell addresses are built from
 * zero-based indices. Sheets are looked up by name or created once with a setup callback, then
 * shaded and bordered in a fixed order. Section lists always start with the total results,
 * followed by named sectors sorted by name.
 */
using Microsoft.Office.Interop.Excel;
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Chameleon.DataObjects;
using Rhino;
using Chameleon.Export;

namespace Chameleon.Extensions
{
    static class ExcelUtils
    {
        public static readonly int AREA_ANALYSIS_COLUMN_WIDTH = 27;
        /// <summary>
        /// Group separator plus two decimals, e.g. 1234.5 becomes "1,234.50".
        /// </summary>
        private static readonly string _numFormat = "{0:#,0.00}";
        /// <summary>
        /// Group separator with no decimals, e.g. 1234.4 becomes "1,234".
        /// </summary>
        private static readonly string _numFormatInt = "{0:#,0}";

        public static string ToNumberString(this double d)
        {
            // Invariant culture keeps comma grouping and a dot decimal whatever the machine locale
            // is.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, _numFormat, d);
        }

        public static string ToNumberString(this double? d, string fallback = "")
        {
            // A null value returns the fallback, which is an empty string unless one is given.
            if (!d.HasValue) return fallback;
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, _numFormat, d.Value);
        }


        /// <summary>
        /// Each inner list is one column; the result is indexed [row, column]. The first column sets
        /// the row count, so an empty list throws, and a shorter later column throws on indexing.
        /// </summary>
        public static object[,] To2dArray(this List<List<object>> columns)
        {
            var rowsCount = columns.First().Count;
            var columnsCount = columns.Count;

            var arr = new object[rowsCount, columnsCount];
            for (int column = 0; column < columnsCount; column++)
            {
                int row = 0;
                while (row < rowsCount)
                {
                    // Transposes the list of columns into row-major cells, e.g. columns
                    // [[a,b],[c,d]] give row 0 = a,c and row 1 = b,d.
                    arr[row, column] = columns[column][row];
                    row++;
                }
            }
            return arr;
        }

        public static Worksheet GetOrCreateSheet(this Workbook workBook, string name, Action<Worksheet> onCreate = null)
        {
            try
            {
                // Any exception from the name lookup is taken to mean the sheet is missing and
                // leads to creating it.
                dynamic sheet = workBook.Sheets[name];
                return sheet;
            }
            catch (Exception)
            {
                dynamic newSheet = workBook.Worksheets.Add(
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing
                );

                newSheet.Name = name;

                // The callback runs only for a newly created sheet, so one-time setup such as
                // headers belongs there; an existing sheet is returned untouched.
                if (onCreate != null)
                {
                    onCreate.Invoke(newSheet);
                }
                return newSheet;
            }
        }

        public static void SetBorderColor(this Range range, int color, bool topBorder = true)
        {
            // Styles are applied to the whole Borders collection first and then overridden per
            // edge; doing the overrides first would let these lines wipe them out.
            range.Borders.LineStyle = XlLineStyle.xlContinuous;
            range.Borders.Weight = XlBorderWeight.xlMedium;
            range.Borders.ColorIndex = XlColorIndex.xlColorIndexAutomatic;

            range.Borders[XlBordersIndex.xlEdgeBottom].Color = color;
            if (topBorder) range.Borders[XlBordersIndex.xlEdgeTop].Color = color;

            // Clearing the vertical lines leaves only horizontal rules, so the range reads as
            // banded rows.
            range.Borders[XlBordersIndex.xlInsideVertical].LineStyle = XlLineStyle.xlLineStyleNone;
            range.Borders[XlBordersIndex.xlEdgeLeft].LineStyle = XlLineStyle.xlLineStyleNone;
            range.Borders[XlBordersIndex.xlEdgeRight].LineStyle = XlLineStyle.xlLineStyleNone;
        }

        public static Color LightenColor(this Color color, double a)
        {
            // Linear blend toward white: a = 1 keeps the color and a = 0 gives white, e.g. black
            // at 0.66 gives 0.34 * 255 = 86.7, truncated to 86. An a outside 0..1 can push a
            // channel past 0..255, which Color.FromArgb rejects.
            double r = (1 - a) * Color.White.R + a * color.R;
            double g = (1 - a) * Color.White.G + a * color.G;
            double b = (1 - a) * Color.White.B + a * color.B;
            return Color.FromArgb((int)r, (int)g, (int)b);
        }

        /// <summary>
        /// Turns a zero-based column index into letters in bijective base 26: 0 gives "A", 25 gives
        /// "Z", 26 gives "AA", and 27 gives 'B' then (27 / 26 - 1 = 0) 'A', so "AB".
        /// </summary>
        public static string GetExcelStringXIndex(this int number)
        {
            if (number < 0) throw new ArgumentOutOfRangeException("number", "Number must be 1 or greater.");
            StringBuilder stringBuilder = new StringBuilder();
            while (number >= 0)
            {
                char c = (char)(65 + number % 26);
                stringBuilder.Insert(0, c);
                // Subtracting 1 after dividing makes each higher letter start at A rather than at
                // a zero digit.
                number = number / 26 - 1;
            }
            return stringBuilder.ToString();
        }

        public static string GetExcelStringIndex(int xIndex, int yIndex)
        {
            // Both indices are zero-based, e.g. (1, 0) gives "B1".
            return $"{GetExcelStringXIndex(xIndex)}{yIndex + 1}";
        }

        /// <summary>
        /// Paints column A and header row 1 light gray and column B darker gray, bold by default.
        /// For 5 rows and 4 columns that is A1:A5, A1:D1 with borders, then B1:B5. Both counts must
        /// be at least 1, or the address ends in row 0.
        /// </summary>
        public static void BaseColorSheet(this Microsoft.Office.Interop.Excel.Worksheet ws, int rowsCount, int columnsCount, bool totalColumnBold = true)
        {
            var defaultRange = ws.Range[GetExcelStringIndex(0, 0), GetExcelStringIndex(0, rowsCount - 1)];
            defaultRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(242, 242, 242));

            defaultRange = ws.Range[GetExcelStringIndex(0, 0), GetExcelStringIndex(columnsCount - 1, 0)];
            defaultRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(242, 242, 242));
            defaultRange.SetBorderColor(ColorTranslator.ToOle(Color.Black.LightenColor(0.66d)));

            
            // Column B is painted last, so its darker shade wins over the header shading at B1.
            defaultRange = ws.Range[GetExcelStringIndex(1, 0), GetExcelStringIndex(1, rowsCount - 1)];
            defaultRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(Color.FromArgb(217, 217, 217));
            defaultRange.Font.Bold = totalColumnBold;
        }


        /// <summary>
        /// Builds chart sections: the total first, then each sector except the Guid.Empty group,
        /// named from the plugin's current sector calculation and sorted by name. The out-of-sector
        /// group is left out entirely.
        /// </summary>
        public static List<FloorDistributionIterator> PrepareChartSectionIterator(this AnalyzerResults analyzerResults, Func<AggregatedCategoryResults, List<ChartSectionIteratorItem>> getDataFunction)
        {
            var totalResults = analyzerResults.GetTotalResults();
            var totalResultsAreaSection = new FloorDistributionIterator()
            {
                SectionName = "Total results",
                IteratorItems = getDataFunction(totalResults),
            }; 
            var sectorSections = analyzerResults.GetSectorsResults()
                .Where(o => o.Key != Guid.Empty) //Skip out of sector
                .Select(o =>
                new FloorDistributionIterator()
                {
                    SectionName = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(o.Key).Name,
                    IteratorItems = getDataFunction(o.Value).NormalizeSectionResults(totalResultsAreaSection.IteratorItems),
                })
                .OrderBy(o => o.SectionName)
                .ToList();

            var sections = new List<FloorDistributionIterator>();
            sections.Add(totalResultsAreaSection);
            sections.AddRange(sectorSections);
            return sections;
        }

        /// <summary>
        /// Builds numeric sections in the order total, named sectors sorted by name, then the
        /// Guid.Empty group last as "Out of sector" when present. Items keep the order
        /// getDataFunction returns and are not realigned.
        /// </summary>
        public static List<NumericSectionIterator> PrepareNumericSectionIterator(this AnalyzerResults analyzerResults, Func<AggregatedCategoryResults, List<NumericSectionIteratorItem>> getDataFunction)
        {
            var totalResults = analyzerResults.GetTotalResults();
            var sections = new List<NumericSectionIterator>()
            {
                new NumericSectionIterator("Total results", totalResults, getDataFunction(totalResults))
            };

            var sectorsResults = analyzerResults.GetSectorsResults();

            var allSections = sectorsResults
               .Where(o => o.Key != Guid.Empty) //Skip out of sector
               .Select(o =>
               {
                   var sector = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(o.Key);
                   return new NumericSectionIterator(sector.Name, o.Value, getDataFunction(o.Value));
               })
               .OrderBy(o => o.SectionName)
               .ToList();

            sections.AddRange(allSections);

            var skippedSection = sectorsResults.Where(o => o.Key == Guid.Empty);
            if (skippedSection.Any())
            {
                var sector = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(skippedSection.First().Key);
                sections.Add(new NumericSectionIterator("Out of sector", skippedSection.First().Value, getDataFunction(skippedSection.First().Value)));
            }
            
            return sections;
        }

        /// <summary>
        /// Returns a list with the same length and order as iterationOrder, holding null where this
        /// section has no item with that Id. Items whose Id is not in iterationOrder are dropped.
        /// Example: order [A,B,C] and section [C,A] give [A,null,C]. Duplicate Ids in
        /// sectionResults make ToDictionary throw.
        /// </summary>
        public static List<ChartSectionIteratorItem> NormalizeSectionResults(this List<ChartSectionIteratorItem> sectionResults, List<ChartSectionIteratorItem> iterationOrder)
        {
            var sectionResultsDict = sectionResults.ToDictionary(o => o.Id, o => o);

            return iterationOrder.Select(o =>
            {
                if (sectionResultsDict.ContainsKey(o.Id))
                    return sectionResultsDict[o.Id];

                return null;
            }).ToList();
        }
    }
}
