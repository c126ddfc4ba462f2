/*
 * Draws the plug-in's per-object overlays in every viewport before Rhino draws the objects
 * themselves. For each visible object that has display data from the plug-in, it passes the
 * object's dynamic transform along while the object is being transformed interactively, so the
 * overlay follows it. It draws nothing when both floor and error display are switched off.
 */
using Chameleon.Extensions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;

namespace Chameleon
{
    public class ObjectVisualizationsConduit : DisplayConduit
    {


        public ObjectVisualizationsConduit() {
            // The conduit is on from construction, so it starts drawing without a separate Enabled
            // call.
            Enabled = true;
        }

        protected override void PreDrawObjects(DrawEventArgs e) {
            ChameleonPlugIn plugin = ChameleonPlugIn.Instance;

            base.PreDrawObjects(e);

            if (e.RhinoDoc is null) return;

            // Both settings are checked before the loop over every object, so nothing is scanned
            // when there is nothing to draw.
            if (!plugin.PlugInSettingsHandler.DisplayFloors && !plugin.PlugInSettingsHandler.DisplayErrors) return;
            

            var objects = e.RhinoDoc.GetAllObjects();


            foreach (var rhinoObject in objects) {

                if (!rhinoObject.Visible) continue;

                var customDisplayObject = plugin.GetCurrentConduitData(rhinoObject.Id);

                if (customDisplayObject is null) continue;


                // While an object is being dragged, its geometry has not moved yet, so the overlay
                // is drawn with the pending transform; otherwise null is passed.
                if (rhinoObject.GetDynamicTransform(out Transform transform))
                {
                    customDisplayObject.Display(e.Display, plugin, transform);
                }
                else
                {
                    customDisplayObject.Display(e.Display, plugin, null);
                }
            }
        }
    }
}
