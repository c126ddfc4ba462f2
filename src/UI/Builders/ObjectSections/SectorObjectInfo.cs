/*
 * Shows the summarized calculations of a single sector, or of the whole design when built with
 * isWholeDesign, as a vertical stack of titled tables for buildings, parkings, people and
 * environment. The constructor builds the full layout once and keeps a reference to every value
 * label. UpdateObjectInfo then rewrites only their texts from PerSectorResults, or writes zero
 * placeholders when no results are given. The same method adds or removes a red warning block at
 * the top of the stack for objects outside the sector. It tracks that block through a GUID stored
 * as the control ID, so repeated calls keep at most one warning.
 */
using Eto.Drawing;
using Eto.Forms;
using Chameleon.UI.Components;
using Chameleon.DataObjects;
using Rhino.UI;
using static Chameleon.Extensions.Utils;
using static Chameleon.Extensions.ChamiGraphics;
using System;
using System.Linq;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class SectorObjectInfo : Section
    {
        LocalizeStringPair m_caption;

        public override LocalizeStringPair Caption => m_caption;

        /// <summary>
        /// isWholeDesign chooses the caption, a few row captions and whether a Sectors count row
        /// exists. The choice is fixed at construction, because InitializeLayout runs only from the
        /// constructor.
        /// </summary>
        public SectorObjectInfo(bool isWholeDesign = false)
        {
            m_caption = isWholeDesign ? new LocalizeStringPair("DesignInfo", "Summarized Design Calculations") :
                new LocalizeStringPair("SectorInfo", "Sector Calculations");
            InitializeLayout(isWholeDesign);
        }

        void InitializeLayout(bool isWholeDesign)
        {
            // Every value label is created empty here and filled only by UpdateObjectInfo. In
            // single-sector mode _sectorsCount is created but never added to the layout.
            _totalArea = GetLabel("");
            _sectorsCount = GetLabel("");
            _floorSpaceIndex = GetLabel("");
            _density = GetLabel("");
            _buildings = GetLabel("");
            _totalFootprintArea = GetLabel("");
            _totalFloorArea = GetLabel("");
            _totalNettoFloorArea = GetLabel("");
            _residentialArea = GetLabel("");
            _serviceArea = GetLabel("");
            _officeArea = GetLabel("");
            _residentialNettoArea = GetLabel("");
            _serviceNettoArea = GetLabel("");
            _officeNettoArea = GetLabel("");
            _residents = GetLabel("");
            _serviceWorkers = GetLabel("");
            _officeWorkers = GetLabel("");
            _parkingsNeeded = GetLabel("");
            _bikeParkingsNeeded = GetLabel("");
            _greeneryArea = GetLabel("");
            _trees = GetLabel("");

            // Top table with the area-based ratios; each row is the caption, an empty null cell
            // and the value label. Its left padding of 7 indents it the same way as the tables
            // below.
            TableLayout sectorInfo = new TableLayout()
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(7, 0, 0, 5),
                Rows =
                {
                    new TableRow(new Control[] { GetLabel(isWholeDesign ? "Total area" : "Sector area"), null, _totalArea }),
                    new TableRow(new Control[] { GetLabel("Floor area ratio (FAR)"), null, _floorSpaceIndex }),
                    new TableRow(new Control[] { GetLabel("Floor footprint ratio (FFR)"), null, _density }),
                }
            };

            if (isWholeDesign)
            {
                // Index 1 places Sectors count right after the area row, giving Total area,
                // Sectors count, FAR, FFR in whole-design mode.
                sectorInfo.Rows.Insert(1, new TableRow(new Control[] { GetLabel("Sectors count"), null, _sectorsCount }));
            }
            // Outer stack whose first item is sectorInfo. UpdateObjectInfo relies on this being a
            // StackLayout and checks its first item to decide whether the warning block is
            // present.
            StackLayout layout = new StackLayout()
            {
                Orientation = Orientation.Vertical,
                Padding = new Padding(0, 0, 0, 10) ,
                HorizontalContentAlignment = HorizontalAlignment.Left,
                Spacing = 7,
                Items =
                {
                    sectorInfo,
                    new LabelSeparator() { Text = "Buildings" },
                    new TableLayout()
                    {
                        Spacing = new Size(15, 7),
                        Padding = new Padding(7, 0, 0, 5),
                        Rows =
                        {
                            new TableRow(new Control[] { GetLabel("Buildings count"), null, _buildings }),
                            new TableRow(new Control[] { GetLabel("Buildings footprint area"), null, _totalFootprintArea }),
                            new TableRow(new Control[] { GetLabel(isWholeDesign ? "Total gross floor area" : "Sector gross floor area"), null, _totalFloorArea }),
                            new TableRow(new Control[] {
                                new StackLayout()
                                {
                                    // Indented caption column for the gross floor area split. Its
                                    // items line up with the value stack beside it only by
                                    // position and an equal spacing of 5, so both stacks must keep
                                    // the Residential, Office, Service order.
                                    Orientation = Orientation.Vertical,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    Padding = new Padding(9, 0, 0, 0),
                                    Spacing = 5,
                                    Items =
                                    {
                                        GetLabel("- Residential"),
                                        GetLabel("- Office"),
                                        GetLabel("- Service"),
                                    }
                                },null,
                                new StackLayout()
                                {
                                    Orientation = Orientation.Vertical,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    Padding = new Padding(0, 0, 0, 0),
                                    Spacing = 5,
                                    Items =
                                    {
                                        _residentialArea,
                                        _officeArea,
                                        _serviceArea,
                                    }
                                }
                            }),
                            new TableRow(new Control[] { GetLabel(isWholeDesign ? "Total net floor area" : "Sector net floor area"), null, _totalNettoFloorArea }),
                            new TableRow(new Control[] {
                                new StackLayout()
                                {
                                    // The same positional pairing is used for the net floor area
                                    // split: the value stack below lists _residentialNettoArea,
                                    // _officeNettoArea and _serviceNettoArea in the caption order.
                                    Orientation = Orientation.Vertical,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    Padding = new Padding(9, 0, 0, 0),
                                    Spacing = 5,
                                    Items =
                                    {
                                        GetLabel("- Residential"),
                                        GetLabel("- Office"),
                                        GetLabel("- Service"),
                                    }
                                },null,
                                new StackLayout()
                                {
                                    Orientation = Orientation.Vertical,
                                    HorizontalContentAlignment = HorizontalAlignment.Left,
                                    Padding = new Padding(0, 0, 0, 0),
                                    Spacing = 5,
                                    Items =
                                    {
                                        _residentialNettoArea,
                                        _officeNettoArea,
                                        _serviceNettoArea,
                                    }
                                }
                            })
                        }
                    },
                    new LabelSeparator() { Text = "Parkings" },
                    new TableLayout()
                    {
                        Spacing = new Size(15, 7),
                        Padding = new Padding(7, 0, 0, 5),
                        Rows =
                        {
                            new TableRow(new Control[] { GetLabel("Car parking places"), null, _parkingsNeeded }),
                            new TableRow(new Control[] { GetLabel("Bike parking places"), null, _bikeParkingsNeeded })
                        }
                    },
                    new LabelSeparator() { Text = "People" },
                    new TableLayout()
                    {
                        Spacing = new Size(15, 7),
                        Padding = new Padding(7, 0, 0, 5),
                        Rows =
                        {
                            new TableRow(new Control[] { GetLabel("Residents"), null,  _residents }),
                            new TableRow(new Control[] { GetLabel("Office workers"), null,  _officeWorkers }),
                            new TableRow(new Control[] { GetLabel("Service workers"), null,  _serviceWorkers }),
                        }
                    },
                    new LabelSeparator() { Text = "Environment" },
                    new TableLayout()
                    {
                        Spacing = new Size(15, 7),
                        Padding = new Padding(7, 0, 0, 5),
                        Rows =
                        {
                            new TableRow(new Control[] { GetLabel("Greenery area"), null, _greeneryArea }),
                            new TableRow(new Control[] { GetLabel("Trees count"), null, _trees }),
                        }
                    } } };

            Content = layout;
        }

        /// <summary>
        /// Holds the ID of the current warning block. It starts as a fresh GUID that no control
        /// carries, so the check against the top item cannot match before a warning has been
        /// inserted.
        /// </summary>
        string _errorMessageId = Guid.NewGuid().ToString();
        /// <summary>
        /// sectorCount only feeds the Sectors count label, which is in the layout only in
        /// whole-design mode; the default 0 is shown as "0".
        /// </summary>
        public void UpdateObjectInfo(PerSectorResults sectorData, int sectorCount = 0, bool showOutOfSectorWarning = false)
        {         
            // Requires Content to still be the StackLayout built in InitializeLayout. That stack
            // always holds at least the sector table, so First() has an item to read.
            var body = ((StackLayout)Content);
            // The top item is either the sector table or a warning block whose wrapper carries
            // _errorMessageId, so comparing its ID tells which one is present.
            var firstItemId = body.Items.First().Control.ID;
            // Four cases: a wanted but absent warning is inserted, a wanted and present one is
            // left alone, an unwanted but present one is removed, and an unwanted, absent one
            // needs nothing.
            if (showOutOfSectorWarning && firstItemId != _errorMessageId)
            {          
                var msg = GetLabel("Some of the objects are outside of sector. " +
                                    "\nThat can lead to misleading calculations across the app for parameters that are related to sector or total area - like BCR, FAR etc.");
                msg.TextColor = Red;
                msg.Style = "error_label";
                // A new GUID is made for each insertion and given to both the message label and
                // its wrapper. Only the wrapper's ID is seen by the check above, because the
                // wrapper is the stack's item.
                _errorMessageId = Guid.NewGuid().ToString();
                msg.ID = _errorMessageId;
                body.Items.Insert(0, new StackLayout()
                {
                    ID = _errorMessageId,
                    Padding = new Padding(7, 0, 0, 7),
                    Orientation = Orientation.Vertical,
                    HorizontalContentAlignment = HorizontalAlignment.Left,
                    Items = { msg }
                });
            }
            else if (!showOutOfSectorWarning && firstItemId == _errorMessageId)
            {
                // Removing index 0 drops the wrapper inserted earlier and restores the sector
                // table as the first item.
                body.Items.RemoveAt(0);
            }

            // When sectorData is given, its SectorResult must be set as well, because the branch
            // below reads it directly.
            var sectorResult = sectorData?.SectorResult;

            if (sectorData != null)
            {
                _totalArea.Text = sectorResult.SectorArea.ToAreaString();
                _sectorsCount.Text = sectorCount.ToString();
                _floorSpaceIndex.Text = sectorResult.SectorFloorSpaceIndex.ToNumberString();
                _density.Text = sectorResult.SectorDensity.ToNumberString();

                _buildings.Text = sectorResult.SectorBuildingsCount.ToNumberString();
                // Footprint is shown with its coverage share. For example, a
                // SectorCoveragePercentage of 37.6 gives the area text followed by (38%).
                // Math.Round rounds halves to even, so 42.5 shows as 42%.
                _totalFootprintArea.Text = $"{sectorResult.SectorFootprintArea.ToAreaString()} ({Math.Round(sectorResult.SectorCoveragePercentage)}%)";
                _totalFloorArea.Text = sectorResult.SectorFloorArea.ToAreaString();
                _residentialArea.Text = sectorResult.SectorResidentialArea.ToAreaString();
                _serviceArea.Text = sectorResult.SectorServicesArea.ToAreaString();
                _officeArea.Text = sectorResult.SectorOfficesArea.ToAreaString(); ;

                _totalNettoFloorArea.Text = sectorResult.SectorFloorAreaNetto.ToAreaString();
                _residentialNettoArea.Text = sectorResult.SectorResidentialAreaNetto.ToAreaString();
                _serviceNettoArea.Text = sectorResult.SectorServicesAreaNetto.ToAreaString();
                _officeNettoArea.Text = sectorResult.SectorOfficesAreaNetto.ToAreaString();

                _residents.Text = sectorResult.SectorResidentialResidents.ToRoundedNumberString();
                _officeWorkers.Text = sectorResult.SectorOfficesWorkers.ToRoundedNumberString();
                _serviceWorkers.Text = sectorResult.SectorServicesWorkers.ToRoundedNumberString();

                // Each parking row shows SectorParkingsCount first and SectorParkingsNeeded in
                // parentheses, e.g. 40 (52 needed), both passed through ToRoundedNumberString.
                _parkingsNeeded.Text = $"{sectorResult.SectorParkingsCount.ToRoundedNumberString()} ({sectorResult.SectorParkingsNeeded.ToRoundedNumberString()} needed)";
                _bikeParkingsNeeded.Text = $"{sectorResult.SectorBikeParkingsCount.ToRoundedNumberString()} ({sectorResult.SectorBikeParkingsNeeded.ToRoundedNumberString()} needed)";

                // Greenery uses the same area-plus-rounded-percentage pattern as the footprint
                // row.
                _greeneryArea.Text = $"{sectorResult.SectorGreeneryArea.ToAreaString()} ({Math.Round(sectorResult.SectorGreeneryPercentage)}%)";
                _trees.Text = sectorResult.SectorTreesCount.ToNumberString();
            }
            else
            {
                // Without results, every label gets a fixed zero text shaped like the formatted
                // values. This includes _sectorsCount, whatever the sectorCount argument is.
                _totalArea.Text = "0m²";
                _sectorsCount.Text = "0";
                _floorSpaceIndex.Text = "0";
                _density.Text = "0";
                _buildings.Text = "0";
                _totalFootprintArea.Text = "0m² (0%)";
                _totalFloorArea.Text = "0m²";
                _residentialArea.Text = "0m²";
                _serviceArea.Text = "0m²";
                _officeArea.Text = "0m²";
                _totalNettoFloorArea.Text = "0m²";
                _residentialNettoArea.Text = "0m²";
                _serviceNettoArea.Text = "0m²";
                _officeNettoArea.Text = "0m²";
                _residents.Text = "0";
                _officeWorkers.Text = "0";
                _serviceWorkers.Text = "0";
                _parkingsNeeded.Text = $"0 (0 needed)";
                _bikeParkingsNeeded.Text = $"0 (0 needed)";
                _greeneryArea.Text = $"0 (0%)";
                _trees.Text = "0";
            }
        }

        /// <summary>
        /// References kept so updates can change texts without rebuilding the layout; all of them
        /// are assigned in InitializeLayout before the first update.
        /// </summary>
        Eto.Forms.Label _totalArea;
        Eto.Forms.Label _sectorsCount;
        Eto.Forms.Label _floorSpaceIndex;
        Eto.Forms.Label _density;
        Eto.Forms.Label _buildings;
        Eto.Forms.Label _totalFootprintArea;
        Eto.Forms.Label _totalFloorArea;
        Eto.Forms.Label _totalNettoFloorArea;
        Eto.Forms.Label _residentialArea;
        Eto.Forms.Label _serviceArea;
        Eto.Forms.Label _officeArea;
        Eto.Forms.Label _residentialNettoArea;
        Eto.Forms.Label _serviceNettoArea;
        Eto.Forms.Label _officeNettoArea;
        Eto.Forms.Label _residents;
        Eto.Forms.Label _serviceWorkers;
        Eto.Forms.Label _officeWorkers;
        Eto.Forms.Label _parkingsNeeded;
        Eto.Forms.Label _bikeParkingsNeeded;
        Eto.Forms.Label _greeneryArea;
        Eto.Forms.Label _trees;
    }
}
