/*
 * Draws calculation flags for every visible document object after Rhino draws objects. Objects on
 * the project's sectors layer go through PrintSectorCalculations. All others go through
 * PrintObjectCalculations using the plug-in's grouping setting. Objects with no current
 * calculation are skipped.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;


namespace Chameleon.Conduits
{
    public class ObjectInfoConduit : DisplayConduit
    {
        public ObjectInfoConduit()
        {
            // Starts on or off from the DisplayObjectInfo setting, read once at construction.
            Enabled = ChameleonPlugIn.Instance.PlugInSettingsHandler.DisplayObjectInfo;
        }

        protected override void PostDrawObjects(DrawEventArgs e)
        {
            var plugin = ChameleonPlugIn.Instance;
            // Read once per frame. An object counts as a sector only when its own layer has
            // exactly this id.
            var maybeSectorLayerId = plugin.DocumentSettingsHandler.ProjectSettings.SectorsLayerId;


            base.PostDrawObjects(e);
            if (e.RhinoDoc != null)
            {
                foreach (var obj in e.RhinoDoc.GetAllObjects())
                {
                    if (!obj.Visible)
                        continue;

                    var objLayer = obj.GetLayer();
                    if (objLayer.Id == maybeSectorLayerId)
                    {
                        var sectorCalculations = plugin.GetCurrentSectorCalculation(obj.Id);
                        if (sectorCalculations == null)
                            continue;

                        e.Display.PrintSectorCalculations(sectorCalculations);
                    }
                    else
                    {
                        // A null result means the plug-in holds no calculation for this object
                        // yet, so no flag is drawn.
                        var calculations = plugin.GetCurrentObjectCalculation(obj.Id);
                        if (calculations == null)
                            continue;

                        e.Display.PrintObjectCalculations(calculations, plugin.PlugInSettingsHandler.GroupResultsByFunction);
                    }
                }
            }
        }









    }
}
