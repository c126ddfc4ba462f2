/*
 * Tree category. Each valid point becomes a Tree calculation entry plus TreeConduitData drawn at
 * the point using this category's TreeRadius.
 */
using System;
using System.Collections.Generic;
using Chameleon.DataObjects.ConduitDataObjects;
using Chameleon.DataObjects.Enums;
using Rhino.DocObjects;
using Chameleon.ChameleonObjects;
using Chameleon.UI.Builders.Categories;
using Chameleon.UI.ChameleonSettings;
using Eto.Forms;

namespace Chameleon.ChameleonCategories._1d
{
    public class TreeCategory : Chameleon1dCategory
    {
        public override ChameleonObjectType Type => ChameleonObjectType.Tree;

        public TreeCategory()
        {
            // CO2 consumption starts from the shared constant, while TreeRadius stays 0 until it
            // is assigned.
            TreeCO2Consumption = ChameleonConstants.TreeCO2Comsumtion;
        }

        public double TreeRadius { get; set; }

        public double TreeCO2Consumption { get; set; }

        public override ICategoryUiBuilder UiBuilder => new TreeUiBuilder(this);

        public override void CalculateObject(RhinoObject rhinoObject, List<RhinoObject> sectors, ChameleonPlugIn plugIn)
        {
            // When the check fails, the invalid entry written by CheckObject stays and nothing
            // else is written.
            if (CheckObject(rhinoObject, this, sectors))
            {
                var areaCalculation = Calculate1dData(rhinoObject, sectors);
                
                plugIn.CurrentObjectCalculations[rhinoObject.Id] = new Tree(areaCalculation, this);
                plugIn.CurrentConduitData[rhinoObject.Id] = new TreeConduitData(areaCalculation.ObjectInfoConduitLocation, TreeRadius);
            }
            
        }

        public override ChameleonCategory ShallowCopy()
        {
            // The memberwise copy keeps Id, so the copy still equals this category.
            return (TreeCategory) MemberwiseClone();
        }
    }
}
