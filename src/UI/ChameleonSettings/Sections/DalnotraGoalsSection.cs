/*
 * Shows four project goals as numeric steppers and writes each change back to the plugin's
 * settings handler. The constructor creates the controls with values from the handler, places them
 * in a two-column table and only then subscribes to ValueChanged. Each handler copies the new
 * value into its matching handler property and sets the page's Modified flag.
 */
using ChameleonRhino.UI;
using Eto.Forms;
using Rhino.UI;
using System;

namespace Chameleon.UI.ChameleonSettings.Sections;
public class DalnotraGoalsSection : Section
{
    /// <summary>
    /// The owning settings page gives access to the plugin's settings handler and to the Modified
    /// flag that every handler sets.
    /// </summary>
    private ChameleonSettingsPage _settingsPage;

    private LocalizeStringPair m_caption;
    public override LocalizeStringPair Caption => m_caption;

    private Label _totalAreaGoalLabel;
    private NumericStepper _totalAreaGoal;

    private Label _totalAreaNettoGoalLabel;
    private NumericStepper _totalAreaNettoGoal;

    private Label _totalIntensityGoalLabel;
    private NumericStepper _totalIntensityGoal;

    private Label _totalFloorSpaceIndexLabel;
    private NumericStepper _totalFloorSpaceIndexGoal;

    public DalnotraGoalsSection(ChameleonSettingsPage settingsPage)
    {
        _settingsPage = settingsPage;

        m_caption = new LocalizeStringPair("ProjectGoals", "Project Goals");

        // The order matters. The layout and the event hookups use the controls created here, so
        // running either earlier would meet null fields. Subscribing last also keeps the initial
        // Value assignments from running the handlers and marking the page as modified.
        InitializeComponents();
        InitializeLayout();
        RegisterControlEvents();
    }

    private void InitializeComponents()
    {
        _totalAreaGoalLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Total Gross Floor Area (GFA) Goal");
        // Area goals allow one decimal place and change by 10 per step, and MinValue 0 keeps
        // negative goals out.
        _totalAreaGoal = new NumericStepper()
        {
            MinValue = 0,
            DecimalPlaces = 1,
            Increment = 10,
            Value = _settingsPage.Plugin.ChameleonSettingsHandler.TotalAreaGoal
        };

        _totalAreaNettoGoalLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Total Net Floor Area (NFA) Goal");
        _totalAreaNettoGoal = new NumericStepper()
        {
            MinValue = 0,
            DecimalPlaces = 1,
            Increment = 10,
            Value = _settingsPage.Plugin.ChameleonSettingsHandler.TotalAreaNettoGoal
        };

        _totalFloorSpaceIndexLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Total Floor Area Ratio (FAR) Goal");
        // Ratio goals keep three decimal places and change by 0.1 per step, so one up click turns
        // 1.250 into 1.350.
        _totalFloorSpaceIndexGoal = new NumericStepper()
        {
            MinValue = 0,
            DecimalPlaces = 3,
            Increment = 0.1,
            Value = _settingsPage.Plugin.ChameleonSettingsHandler.TotalFloorSpaceIndexGoal
        };

        _totalIntensityGoalLabel = ChameleonRhino.UI.UIHelpers.GetLabel("Total Floor Footprint Ratio (FFR) Goal");
        // This FFR stepper is backed by the handler's TotalDensityGoal property.
        _totalIntensityGoal = new NumericStepper()
        {
            MinValue = 0,
            DecimalPlaces = 3,
            Increment = 0.1,
            Value = _settingsPage.Plugin.ChameleonSettingsHandler.TotalDensityGoal
        };
    }

    private void InitializeLayout()
    {
        // The table shows FAR before FFR, and this display order does not depend on the order in
        // which the events are hooked up.
        var layout = new TableLayout
        {
            Padding = 10,
            Spacing = new Eto.Drawing.Size(15, 10),
            Rows =
            {
                new TableRow( new TableCell(_totalAreaGoalLabel), new TableCell(_totalAreaGoal)),
                new TableRow( new TableCell(_totalAreaNettoGoalLabel), new TableCell(_totalAreaNettoGoal)),
                new TableRow( new TableCell(_totalFloorSpaceIndexLabel), new TableCell(_totalFloorSpaceIndexGoal)),
                new TableRow( new TableCell(_totalIntensityGoalLabel), new TableCell(_totalIntensityGoal)),
            }
        };

        Content = layout;
    }

    private void RegisterControlEvents()
    {
        _totalAreaGoal.ValueChanged += _totalAreaGoal_ValueChanged;
        _totalAreaNettoGoal.ValueChanged += _totalAreaNettoGoal_ValueChanged;
        _totalIntensityGoal.ValueChanged += _totalIntensityGoal_ValueChanged;
        _totalFloorSpaceIndexGoal.ValueChanged += _totalFloorSpaceIndexGoal_ValueChanged;
    }

    /// <summary>
    /// The cast holds because this handler is attached only to _totalIntensityGoal. It stores the
    /// value as TotalDensityGoal and flags the page as modified so the change is picked up as
    /// unsaved.
    /// </summary>
    private void _totalIntensityGoal_ValueChanged(object sender, EventArgs e)
    {
        _settingsPage.Plugin.ChameleonSettingsHandler.TotalDensityGoal = ((NumericStepper)sender).Value;
        _settingsPage.Modified = true;
    }

    private void _totalAreaNettoGoal_ValueChanged(object sender, EventArgs e)
    {
        _settingsPage.Plugin.ChameleonSettingsHandler.TotalAreaNettoGoal = ((NumericStepper)sender).Value;
        _settingsPage.Modified = true;
    }

    private void _totalAreaGoal_ValueChanged(object sender, EventArgs e)
    {
        _settingsPage.Plugin.ChameleonSettingsHandler.TotalAreaGoal = ((NumericStepper)sender).Value;
        _settingsPage.Modified = true;
    }

    private void _totalFloorSpaceIndexGoal_ValueChanged(object sender, EventArgs e)
    {
        _settingsPage.Plugin.ChameleonSettingsHandler.TotalFloorSpaceIndexGoal = ((NumericStepper)sender).Value;
        _settingsPage.Modified = true;
    }
}
