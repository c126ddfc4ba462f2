/*
 * Shows the calculated figures of one building as a caption/value table whose rows depend on the
 * building's uses. The constructor only creates the caption and value labels. Every
 * UpdateObjectInfo call builds a new TableLayout around those same label instances. It adds
 * resident and apartment rows only for a residential section and a workers row only for office or
 * service sections, then fills all value texts and replaces Content. Content stays null until the
 * first update, so nothing is shown before it.
 */
using Eto.Drawing;
using Eto.Forms;
using Chameleon.ChameleonObjects;
using ChameleonRhino.UI;
using Rhino.UI;
using static Chameleon.Extensions.Utils;

namespace Chameleon.UI.Builders.ObjectSections
{
    public class BuildingObjectInfo : Section
    {
        LocalizeStringPair m_caption;
        
        public override LocalizeStringPair Caption => m_caption;
        
        public BuildingObjectInfo()
        {
            m_caption = new LocalizeStringPair("ResidentialInfo", "Building Calculations");
            InitializeLayout();
        }
        
        void InitializeLayout()
        {
            _footprintAreaLabel = UIHelpers.GetLabel("Footprint area");
            _totalFloorAreaLabel = UIHelpers.GetLabel("Gross floor area");
            _heightLabel = UIHelpers.GetLabel("Height");
            _totalFloorsCountLabel = UIHelpers.GetLabel("Floors count");
            _totalParkingsNeededLabel = UIHelpers.GetLabel("Car parking places needed");
            _totalBikeParkingsNeededLabel = UIHelpers.GetLabel("Bike parking places needed");
            _totalInvestmentLabel = UIHelpers.GetLabel("Total investment");
            _totalProfitLabel = UIHelpers.GetLabel("Total income");
            _residentsLabel = UIHelpers.GetLabel("Residents");
            _workersLabel = UIHelpers.GetLabel("Workers");
            _flatsLabel = UIHelpers.GetLabel("Apartments count");
            
            _footprintArea = UIHelpers.GetLabel("");
            _totalFloorArea = UIHelpers.GetLabel("");
            _height = UIHelpers.GetLabel("");
            _totalFloorsCount = UIHelpers.GetLabel("");
            _totalParkingsNeeded = UIHelpers.GetLabel("");
            _totalBikeParkingsNeeded = UIHelpers.GetLabel("");
            _totalInvestment = UIHelpers.GetLabel("");
            _totalProfit = UIHelpers.GetLabel("");
            _residents = UIHelpers.GetLabel("");
            _workers = UIHelpers.GetLabel("");
            _flats = UIHelpers.GetLabel("");
            
        }

        /// <summary>
        /// Content is set only at the end of this method, so this check is true just on the first
        /// call. That call creates fresh label instances in place of the ones made by the
        /// constructor, and later calls keep reusing them.
        /// </summary>
        public void UpdateObjectInfo(Building data)
        {
            if (Content == null)
                InitializeLayout();
            
            // The four geometric rows are always present; each row is the caption, an empty null
            // cell, then the value.
            TableLayout layout = new TableLayout()
            {
                Spacing = new Size(15, 7),
                Padding = new Padding(0, 0, 0, 10),
                Rows =
                {
                    new TableRow(new Control[] { _footprintAreaLabel, null, _footprintArea }),
                    new TableRow(new Control[] { _totalFloorAreaLabel, null, _totalFloorArea }),
                    new TableRow(new Control[] { _heightLabel, null, _height }),
                    new TableRow(new Control[] { _totalFloorsCountLabel, null, _totalFloorsCount }),
                }
            };

            // Example: a building with residential and service sections but no office gets rows in
            // this order: footprint, gross floor area, height, floors, residents, apartments,
            // workers, then the four parking and money rows.
            if (data.HasResidentialSection)
            {
                layout.Rows.Add(new TableRow(new Control[] { _residentsLabel, null, _residents }));
                layout.Rows.Add(new TableRow(new Control[] { _flatsLabel, null, _flats }));
            }

            if (data.HasOfficeSection || data.HasServiceSection)
            {
                layout.Rows.Add(new TableRow(new Control[] { _workersLabel, null, _workers }));
            }

            // These four rows are appended for every building after the optional use-specific
            // rows, so they always end the table.
            layout.Rows.Add(new TableRow(new Control[] { _totalParkingsNeededLabel, null, _totalParkingsNeeded }));
            layout.Rows.Add(new TableRow(new Control[] { _totalBikeParkingsNeededLabel, null, _totalBikeParkingsNeeded }));
            layout.Rows.Add(new TableRow(new Control[] { _totalInvestmentLabel, null, _totalInvestment }));
            layout.Rows.Add(new TableRow(new Control[] { _totalProfitLabel, null, _totalProfit }));


            // All value texts are written, including residents, apartments and workers whose rows
            // may have been left out. Those labels keep their text for a later update where the
            // row is shown again.
            _footprintArea.Text = data.Area.ToAreaString();
            _totalFloorArea.Text = data.FloorArea.ToAreaString();
            _height.Text = data.Height.ToDistanceString();
            _totalFloorsCount.Text = data.FloorsCount.ToNumberString();
            _totalParkingsNeeded.Text = data.CarParkingsNeed.ToRoundedNumberString();
            _totalBikeParkingsNeeded.Text = data.BikeParkingsNeed.ToRoundedNumberString();
            _totalInvestment.Text = data.Investment.ToNumberString();
            _totalProfit.Text = data.Profit.ToNumberString();
            _residents.Text = data.ResidentialResidents.ToRoundedNumberString();
            _flats.Text = data.ResidentialFlatsCount.ToRoundedNumberString();
            _workers.Text = data.Workers.ToRoundedNumberString();
                

            // Replacing Content discards the previous table on each call, and the same label
            // controls are placed into the new one.
            Content = layout;
        }

        /// <summary>
        /// Value labels whose Text is rewritten by each update; the caption labels below keep their
        /// fixed text.
        /// </summary>
        Eto.Forms.Label _totalFloorArea;
        Eto.Forms.Label _footprintArea;
        Eto.Forms.Label _height;
        Eto.Forms.Label _totalFloorsCount;
        Eto.Forms.Label _totalParkingsNeeded;
        Eto.Forms.Label _totalBikeParkingsNeeded;
        Eto.Forms.Label _totalInvestment;
        Eto.Forms.Label _totalProfit;
        Eto.Forms.Label _residents;
        Eto.Forms.Label _flats;
        Eto.Forms.Label _workers;
        
        Eto.Forms.Label _totalFloorAreaLabel;
        Eto.Forms.Label _footprintAreaLabel;
        Eto.Forms.Label _heightLabel;
        Eto.Forms.Label _totalFloorsCountLabel;
        Eto.Forms.Label _totalParkingsNeededLabel;
        Eto.Forms.Label _totalBikeParkingsNeededLabel;
        Eto.Forms.Label _totalInvestmentLabel;
        Eto.Forms.Label _totalProfitLabel;
        Eto.Forms.Label _residentsLabel;
        Eto.Forms.Label _flatsLabel;
        Eto.Forms.Label _workersLabel;
        
    }
}
