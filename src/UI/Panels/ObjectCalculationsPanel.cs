/*
 * Shows calculation results for the current selection in a web panel and lets the page rename a
 * selected sector. GetState picks one of three payloads in order. The first is the aggregated
 * results of the selected sectors. Otherwise it is the selected objects with their shared
 * category, sector and error. Failing both, it is the document totals.
 * PanelWebView_DocumentLoading forwards to the base class and records which sector to rename, and
 * PanelWebView_DocumentLoaded forwards again and then shows the rename modal. UpdateContent is
 * tied to analysis and license events only between Load and UnLoad.
 */
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.MainCalculator;
using Chameleon.UI.Modals;
using Chameleon.UI.Panels.Abstraction;
using Eto.Forms;
using Newtonsoft.Json;
using Rhino.Commands;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Chameleon.UI.Panels
{
    [System.Runtime.InteropServices.Guid("5b2184b1-7dca-43bf-8c4b-6a5ce2c82751")]
    public class ObjectCalculationsPanel : WebViewObjectSelectablePanel
    {
        /// <summary>
        /// Sector chosen by the last renameSector action; null means no rename is pending. It is
        /// cleared after the modal closes, whatever the dialog result.
        /// </summary>
        Rhino.DocObjects.RhinoObject _editedSectorRhinoObject = null;

        public ObjectCalculationsPanel(uint documentRuntimeSerialNumber) : base(documentRuntimeSerialNumber, "objectCalculationsPanel")
        {
            UnLoad += ObjectCalculationsPanel_UnLoad;
            Load += ObjectCalculationsPanel_Load;
            InitializeLayout(
                PanelWebView_DocumentLoading,
                PanelWebView_DocumentLoaded
            );
        }

        private void ObjectCalculationsPanel_Load(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.AnalysisCalculated += UpdateContent;
            ChameleonPlugIn.Instance.LicenseChanged += UpdateContent;
            UpdateContent();
        }

        /// <summary>
        /// Must mirror the Load subscriptions, or the plug-in singleton keeps calling into an
        /// unloaded panel.
        /// </summary>
        private void ObjectCalculationsPanel_UnLoad(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.AnalysisCalculated -= UpdateContent;
            ChameleonPlugIn.Instance.LicenseChanged -= UpdateContent;
        }

        private void PanelWebView_DocumentLoading(string actionType, List<string> actionParams)
        {
            // The base class sees every action first; only renameSector is handled here.
            OnDocumentLoading(actionType, actionParams);
            if (actionType == "renameSector")
            {
                // Only sectors in the current selection can be renamed; an Id not among them
                // leaves the field null, so no modal opens. Guid.Parse runs inside the predicate,
                // so it is evaluated once per selected sector and throws FormatException on
                // malformed text whenever the selection is non-empty.
                _editedSectorRhinoObject = ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.SelectedSectors.FirstOrDefault(o => o.Id == Guid.Parse(actionParams[0]));
            }
        }

        private void PanelWebView_DocumentLoaded()
        {
            OnDocumentLoaded();

            if (_editedSectorRhinoObject != null)
            {
                RenameSectorModal dialog = new RenameSectorModal(_editedSectorRhinoObject.Id);
                RenameSectorModalResult dialog_rc = dialog.ShowModal(RhinoEtoApp.MainWindow);
                if (dialog_rc?.DialogResult == DialogResult.Ok)
                {
                    // The name is written both to the Rhino object and to the cached sector
                    // calculation. The cache must contain this Id, or the indexer throws
                    // KeyNotFoundException. The unchanged current analysis result is then passed
                    // back to SetCurrentAnalysis.
                    _editedSectorRhinoObject.SetChameleonName(dialog_rc.Name);
                    ChameleonPlugIn.Instance.CurrentSectorCalculations[_editedSectorRhinoObject.Id].Name = dialog_rc.Name;
                    ChameleonPlugIn.Instance.SetCurrentAnalysis(ChameleonPlugIn.Instance.CurrentAnalysisResult);
                }
                _editedSectorRhinoObject = null;
            }
        }

        protected override string GetState()
        {
            // Sector selection takes priority over object selection; only when neither yields
            // results does the panel send document totals.
            List<SectorCalculationResult> selectedSectorResults = GetSelectedSectorsResults();
            if (selectedSectorResults.Any())
            {
                var sectorsInfo = new List<object>();
                AggregatedCategoryResults aggregatedResults = new AggregatedCategoryResults();
                // commonError takes the first non-empty error seen. hasCommonError drops to false
                // as soon as a sector is valid or carries a different error. Example: two invalid
                // sectors with errors "X" and "X" send commonError "X", and adding a valid sector
                // sends null.
                bool hasCommonError = true;
                string commonError = "";
                selectedSectorResults.ForEach(delegate (SectorCalculationResult sectorCalculations)
                {
                    // Per-sector totals come from the current analysis result, looked up by the
                    // sector's object Id, and are summed into aggregatedResults.
                    AggregatedCategoryResults sectorResults = ChameleonPlugIn.Instance.CurrentAnalysisResult.GetSectorResults(sectorCalculations.RhinoObjectId);
                    if (string.IsNullOrEmpty(commonError)) commonError = sectorCalculations.Error;
                    if (sectorCalculations.IsValid || commonError != sectorCalculations.Error) hasCommonError = false;

                    aggregatedResults.AddToResults(sectorResults);
                    sectorsInfo.Add(
                        new
                        {
                            id = sectorCalculations?.RhinoObjectId,
                            name = sectorCalculations?.Name,
                        }
                    );
                });
                return JsonConvert.SerializeObject(new
                {
                    objectType = "SECTORS",
                    isLicensed = ChameleonPlugIn.Instance.HasValidLicense,
                    sectors = sectorsInfo,
                    objectCalcInfo = aggregatedResults.ToJson(false),
                    groupByFunction = ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction,
                    isLocked = ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.IsViewLocked,
                    commonError = hasCommonError ? commonError : null,
                });
            }

            List<ObjectCalculationResult> selectedObjectResults = GetSelectedObjectsResults();
            if (selectedObjectResults.Any())
            {
                AggregatedCategoryResults aggregatedResults = new AggregatedCategoryResults();
                // Each has* flag starts true and is cleared on the first mismatch against a
                // reference value taken from the objects seen so far.
                bool hasCommonCategoryId = true;
                Guid commonCategoryId = Guid.Empty;
                bool hasCommonSectorId = true;
                Guid? commonSectorId = null;
                bool hasCommonError = true;
                string commonError = "";
                selectedObjectResults.ForEach(delegate (ObjectCalculationResult otherObjectResult)
                {
                    if (commonSectorId == null)
                        commonSectorId = otherObjectResult.SectorId;
                    else
                    {
                        if (commonSectorId != otherObjectResult.SectorId) hasCommonSectorId = false;
                    }
                    // Guid.Empty doubles as the not-yet-set marker, so an object with an empty
                    // category Id is replaced as the reference by the next object.
                    if (commonCategoryId == Guid.Empty)
                        commonCategoryId = otherObjectResult.ObjectCategoryId;
                    else if (commonCategoryId != otherObjectResult.ObjectCategoryId) hasCommonCategoryId = false;
                    if (string.IsNullOrEmpty(commonError)) commonError = otherObjectResult.Error;
                    // Unlike the sector branch, a valid object does not break the common error;
                    // only an invalid object with a different error does.
                    if (!otherObjectResult.IsValid && commonError != otherObjectResult.Error) hasCommonError = false;

                    aggregatedResults.AddToResults(otherObjectResult);
                });

                string categoryName = "";
                if (hasCommonCategoryId)
                {
                    MainCalculator.ObjectCategories.CategoryBase category = ChameleonPlugIn.Instance.DocumentSettingsHandler.CurrentProject?.GetCategory(commonCategoryId);
                    categoryName = category == null ? "Category not found" : category.Name;
                }
                string sectorName = "";
                if (hasCommonSectorId)
                {
                    // Guid.Empty as the shared sector means the objects lie outside every sector.
                    // Otherwise the name is looked up, falling back to "Sector not found".
                    if (commonSectorId == Guid.Empty)
                        sectorName = "Out of sector";
                    else
                        sectorName = ChameleonPlugIn.Instance.GetCurrentSectorCalculation((Guid)commonSectorId)?.Name ?? "Sector not found";
                }
                return JsonConvert.SerializeObject(new
                {
                    objectType = "OBJECTS",
                    isLicensed = ChameleonPlugIn.Instance.HasValidLicense,
                    category = categoryName,
                    sector = sectorName,
                    commonError = hasCommonError ? commonError : null,
                    objectCalcInfo = aggregatedResults.ToJson(false),
                    groupByFunction = ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction,
                    isLocked = ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.IsViewLocked,
                });
            }

            // Used when the selection has no results: totals over the whole current analysis.
            return JsonConvert.SerializeObject(new
            {
                objectType = "TOTAL",
                isLicensed = ChameleonPlugIn.Instance.HasValidLicense,
                objectCalcInfo = ChameleonPlugIn.Instance.CurrentAnalysisResult.GetTotalResults().ToJson(false),
                groupByFunction = ChameleonPlugIn.Instance.PlugInSettingsHandler.GroupResultsByFunction,
                isLocked = ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.IsViewLocked,
            });
        }
    }
}
