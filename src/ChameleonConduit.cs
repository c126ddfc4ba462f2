/*
 * Draws the plugin's per-object preview geometry on each viewport redraw. The conduit enables
 * itself when constructed. Before objects are drawn, it walks the document's visible, undeleted
 * objects and fetches each one's displayable data from the plugin by id. Objects without data are
 * skipped, and the rest have their data draw itself.
 */
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.DataObjects.GeometryCalculators;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using System.Linq;

namespace Chameleon
{
    public class ChameleonConduit : DisplayConduit
    {
        private ChameleonPlugIn _plugin;

        public ChameleonConduit(ChameleonPlugIn plugin)
        {
            _plugin = plugin;
            Enabled = true;
        }
        protected override void PreDrawObjects(DrawEventArgs e)
        {
            base.PreDrawObjects(e);
            if (e.RhinoDoc == null)
                return;
            // Skip all work unless floor or error display is turned on in the plugin settings.
            if (!_plugin.PlugInSettingsHandler.DisplayFloors && !_plugin.PlugInSettingsHandler.DisplayErrors)
                return;

            var rhinoObjects = e.RhinoDoc.Objects.Where(o => !o.IsDeleted && o.Visible);
            foreach (RhinoObject rhinoObject in rhinoObjects)
            {
                IDisplayable conduitGeometry = _plugin.GetCurrentConduitData(rhinoObject.Id);
                if (conduitGeometry == null)
                    continue;

                // During an interactive move the pending transform is passed so the preview
                // follows the object; otherwise null is passed.
                if(rhinoObject.GetDynamicTransform(out var dynamicTransform))
                {
                  conduitGeometry.Display(e.Display, _plugin, dynamicTransform);
                }
                else
                {
                  conduitGeometry.Display(e.Display, _plugin, null);
                }
            }
        }
    }
}
