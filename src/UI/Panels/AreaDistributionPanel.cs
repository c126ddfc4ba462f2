/*
 * Builds the JSON state for an area analysis panel shown in a web view, choosing which analysis
 * results to aggregate from the current selection. Loading subscribes to license and analysis
 * events so the panel refreshes, and unloading or finalization removes those handlers. GetState
 * uses one source in a fixed priority: selected sectors first, then selected objects, then the
 * whole-project totals. It reports the source it used as ResultType, alongside the aggregated
 * floor distribution and land use items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Chameleon.DataObjects;
using Chameleon.Export;
using Chameleon.MainCalculator;
using Chameleon.UI.Panels.Abstraction;
using Newtonsoft.Json;

namespace Chameleon.UI.Panels
{
    [Guid("5b2184b1-7dca-43bf-8c4b-6a5ce2f22649")]
    public class AreaDistributionPanel : WebViewObjectSelectablePanel
    {
        public AreaDistributionPanel(uint documentRuntimeSerialNumber) : base(documentRuntimeSerialNumber, "areaAnalysisPanel")
        {
            UnLoad += AreaDistributionPanel_UnLoad;
            Load += AreaDistributionPanel_Load;

            // Both web view callbacks only forward to the base class hooks, so this panel adds no
            // page-loading behavior of its own.
            InitializeLayout(PanelWebView_DocumentLoading, PanelWebView_DocumentLoaded);
        }

        private void AreaDistributionPanel_Load(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged += UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated += UpdateContent;

            // Refreshes once right away so the panel shows current results without waiting for the
            // first event.
            UpdateContent();
        }

        private void AreaDistributionPanel_UnLoad(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
        }

        ~AreaDistributionPanel()
        {
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
        }

        private void PanelWebView_DocumentLoading(string actionType, List<string> actionParams)
        {
            OnDocumentLoading(actionType, actionParams);
        }

        private void PanelWebView_DocumentLoaded()
        {
            OnDocumentLoaded();
        }

        protected override string GetState()
        {
            var res = new AggregatedCategoryResults();
            var resType = "TOTAL";

            var sectorResults = GetSelectedSectorsResults();
            var objectsResults = GetSelectedObjectsResults();

            // Sectors take precedence over objects: if any sector is selected, selected objects
            // are left out of the aggregate, although both counts are still reported. For example,
            // two selected sectors and three selected objects give ResultType SECTORS, built only
            // from the two sectors' results.
            if (sectorResults.Any())
            {
                resType = "SECTORS";

                foreach (var sector in sectorResults)
                {
                    // Each selected sector adds the analysis result looked up by its Rhino object
                    // id into the single shared aggregate.
                    res.AddToResults(ChameleonPlugIn.Instance.CurrentAnalysisResult.GetSectorResults(sector.RhinoObjectId));
                }
            }
            else if (objectsResults.Any())
            {
                resType = "OBJECTS";

                foreach (var objectResult in objectsResults)
                {
                    res.AddToResults(objectResult);
                }
            }
            else
            {
                // With nothing selected, the empty aggregate is replaced outright by the project
                // totals rather than added to.
                res = ChameleonPlugIn.Instance.CurrentAnalysisResult.GetTotalResults();
            }

            // IsNoAmmenityFloor is true when any sector result in the whole analysis is keyed by
            // the empty Guid, so it does not depend on the current selection.
            var data =
                new
                {
                    HasValidLicense = ChameleonPlugIn.Instance.HasValidLicense,
                    NumberOfSelectedSectors = sectorResults.Count,
                    NumberOfSelectedObjects = objectsResults.Count,
                    GroupResultsByFunction = ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction,
                    IsViewLocked = ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.IsViewLocked,
                    SectorsArea = res.SectorsArea,
                    ResultType = resType,
                    IsNoAmmenityFloor = ChameleonPlugIn.Instance.CurrentAnalysisResult
                        .GetSectorsResults()
                        .Any(sector =>
                            sector.Key == Guid.Empty),
                    FloorDistributionsItemsFromCategoryResults = Serializers
                        .ToJson(FloorDistributionIterator
                        .FloorDistributionItemsFromCategoryResults(res)),
                    FloorDistributionsItemsFromFunctionResults = Serializers
                        .ToJson(FloorDistributionIterator
                        .FloorDistributionItemsFromFunctionResults(res)),
                    LandUseItemsFromCategoryResults = Serializers
                        .ToJson(LandUseIterator
                        .LandUseItemsFromCategoryResults(res)),
                    LandUseItemsFromFunctionResults = Serializers
                        .ToJson(LandUseIterator
                        .LandUseItemsFromFunctionResults(res))
                };

            return JsonConvert.SerializeObject(data);
        }
    }
}
