/*
 * Extends the web-view panel with selection awareness: while loaded, the panel refreshes its
 * content whenever the object selection changes. It also helps subclasses collect calculation
 * results for the selected sectors and other objects. A view-lock request from the page is carried
 * across a reload: it is stored when the lockView action arrives and applied once the document
 * finishes loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.MainCalculator;
using Rhino;

namespace Chameleon.UI.Panels.Abstraction
{
    public abstract class WebViewObjectSelectablePanel : WebViewPanel
    {
        /// <summary>
        /// Null means no lock request is pending. A value is applied and then cleared on the next
        /// document load.
        /// </summary>
        private bool? _lockView = null;

        public WebViewObjectSelectablePanel(uint documentRuntimeSerialNumber, string htmlView) :
            base(documentRuntimeSerialNumber, htmlView)
        {
            UnLoad += WebViewObjectSelectablePanel_UnLoad;
            Load += WebViewObjectSelectablePanel_Load;
        }

        private void WebViewObjectSelectablePanel_UnLoad(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.OnObjectSelectionChanged -= UpdateContent;
        }

        private void WebViewObjectSelectablePanel_Load(object sender, EventArgs e)
        {
            ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.OnObjectSelectionChanged += UpdateContent;
        }
        
        protected void OnDocumentLoading(string actionType, List<string> actionParams)
        {
            if (actionType == "lockView")
            {
                _lockView = bool.Parse(actionParams[0]);
            }
        }
        
        protected void OnDocumentLoaded()
        {
            if (_lockView.HasValue)
            {
                ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.SetIsViewLocked((bool) _lockView, _rhinoDoc);
                _lockView = null;
            }
        }
        
        /// <summary>
        /// Selected sectors without a current calculation are dropped, so the list can be shorter
        /// than the selection.
        /// </summary>
        protected List<SectorCalculationResult> GetSelectedSectorsResults()
        {
            return ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.SelectedSectors.Select(
                sector => ChameleonPlugIn.Instance.GetCurrentSectorCalculation(sector.Id)
            ).Where(sectorResult => sectorResult != null).ToList();
        }
        
        protected List<ObjectCalculationResult> GetSelectedObjectsResults()
        {
            return ChameleonPlugIn.Instance.ViewPanelsSelectionHandler.SelectedOtherObjects.Select(
                rhinoObject => ChameleonPlugIn.Instance.GetCurrentObjectCalculation(rhinoObject.Id)
            ).Where(objectResult => objectResult != null).ToList();
        }
        
    }
}
