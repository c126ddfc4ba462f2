/*
 * Rolls per-object calculations up into sector, category and document totals. Objects are grouped
 * by SectorId and then by Category, and each object adds itself to four accumulators: its category
 * within the sector, its sector, the document total and a document-wide tally for its category.
 * Each non-empty sector also adds itself to the total once. The category list of each sector, the
 * sector list and the total category list are sorted before they are returned together.
 */
using System.Collections.Generic;
using System.Linq;
using Chameleon.ChameleonCategories;
using Chameleon.ChameleonObjects;
using Chameleon.DataObjects;

namespace Chameleon
{
    public static class Analyzer
    {
        public static AnalyzerResults AnalyzeDocument(List<ChameleonObject> objects, Dictionary<System.Guid, Sector> sectorsDict)
        {
            // Built with no sector; it collects the figures for the whole document.
            var totalResults = new PerSectorResults(null);

            var sectorResults = new List<PerSectorResults>();
            
            var categoryCalculations = new Dictionary<ChameleonCategory, AreaCalculations>();
            
            var perSector = objects.GroupBy(o => o.SectorId);

            foreach (var sectorGroup in perSector)
            {
                var perCategory = sectorGroup.GroupBy(o => o.Category);

                Sector sector;

                // Objects outside every sector carry Guid.Empty and are reported under
                // Sector.Empty, which is not added to the total; any other key must exist in
                // sectorsDict or the lookup throws.
                if (sectorGroup.Key == System.Guid.Empty)
                {
                    sector = Sector.Empty;
                }
                else
                {
                    sector = sectorsDict[sectorGroup.Key];
                    sector.Aggreagate(totalResults.SectorResult);
                }

                var perSectorResult = new PerSectorResults(sector);
                
                foreach (var categoryGroup in perCategory)
                {
                    var perCategoryResults = new PerCategoryResults(categoryGroup.Key);
                    
                    // Category tallies are kept across sectors, so a category found in two sectors
                    // sums into one entry of the total list.
                    if (!categoryCalculations.ContainsKey(categoryGroup.Key))
                    {
                        categoryCalculations[categoryGroup.Key] = new AreaCalculations();
                    }

                    foreach (var chameleonObject in categoryGroup)
                    {
                        chameleonObject.Aggreagate(perCategoryResults.CategoryResult);
                        chameleonObject.Aggreagate(perSectorResult.SectorResult);
                        chameleonObject.Aggreagate(totalResults.SectorResult);
                        chameleonObject.Aggreagate(categoryCalculations[categoryGroup.Key]);
                    }

                    perSectorResult.CategoryResults.Add(perCategoryResults);
                }

                perSectorResult.CategoryResults.Sort();
                
                sectorResults.Add(perSectorResult);
            }

            totalResults.CategoryResults = categoryCalculations.Select(o => new PerCategoryResults(o.Key)
            {
                CategoryResult = o.Value
            }).ToList();
            sectorResults.Sort();
            totalResults.CategoryResults.Sort();
            
            return new AnalyzerResults
            {
                SectorResults = sectorResults,
                TotalResults = totalResults
            };
        }
    }
}
