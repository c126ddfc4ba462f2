/*
 * Represents a bike parking area built from calculation data. The constructor stores the area and
 * derives a place count from the category ratio, Aggreagate adds both into sector totals, and the
 * inspector section and the viewport flag display them.
 */
using System.Drawing;
using Chameleon.ChameleonCategories._2d;
using Chameleon.DataObjects;
using Chameleon.Extensions;
using Chameleon.UI.Builders.ObjectSections;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI.Controls;

namespace Chameleon.ChameleonObjects;

public class BikeParking : ChameleonObject
{
    public BikeParking(ObjectCalculationResult data, BikeParkingCategory category)
        : base(data, category)
    {
        BikeParkingsArea = data.Area;
        // The ratio works as area per place and the fraction is kept, so 130 / 20 gives 6.5
        // places; rounding happens only when the count is printed.
        BikeParkingsCount = data.Area / category.BikeParkingRatio;
    }

    public double BikeParkingsArea { get; }
    public double BikeParkingsCount { get; }

    public override void Aggreagate(AreaCalculations result)
    {
        result.SectorBikeParkingsArea += BikeParkingsArea;
        result.SectorBikeParkingsCount += BikeParkingsCount;
    }

    public override void AddObjectSections(EtoCollapsibleSectionHolder holder, RhinoObject rhinoObject,
        ChameleonPlugIn plugIn)
    {
        // The info section is one static instance shared by every bike parking, so it is refilled
        // with this object's values before it is added to the holder.
        _bikeParkingObjectInfo.UpdateObjectInfo(this);
        holder.Add(_bikeParkingObjectInfo);
    }

    public override void UpdateInfoSection()
    {
        _bikeParkingObjectInfo.UpdateObjectInfo(this);
    }

    public override void PrintObjectInfo(DisplayPipeline display, Color color, int fontSize)
    {
        var flagWidth = 11;
        var flagHeight = 1.5;

        // The plane is sized to the 11 by 1.5 flag, and the background is drawn before the text so
        // the text lands on top of it.
        var plane = Utils.FindPlaneOrientedToCamera(display, ObjectInfoConduitLocation, flagWidth, flagHeight);

        // Draw the flag background
        ChamiGraphics.DrawFlagBackground(display, flagWidth, flagHeight, plane, color);

        var text =
            $"Bike parking lot area: {BikeParkingsArea.ToAreaString()}\nBike parking places: {BikeParkingsCount.ToRoundedNumberString()}";
        ChamiGraphics.DrawTextFlag(display, text, Color.Black, plane);
    }

    /// <summary>
    /// Inspector object section static instance for the Bike parking object.
    /// </summary>
    private static readonly BikeParkingObjectInfo _bikeParkingObjectInfo = new();
}
