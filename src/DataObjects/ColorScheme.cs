/*
 * Maps building types to display colors for JSON persistence, and builds a list of drop-down items
 * for choosing a building type in the UI. GetTypeColor returns a fixed fallback color for any type
 * the map lacks.
 */
using ChameleonRhino.UI;
using Chameleon.DataObjects.Enums;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Newtonsoft.Json;
using Chameleon.Extensions;

namespace Chameleon.DataObjects
{
    public class ColorScheme
    {

        /// <summary>
        /// JsonProperty makes Newtonsoft serialize this private field, so the color map is saved
        /// with the scheme.
        /// </summary>
        [JsonProperty]
        private Dictionary<ChameleonBuildingType, Color> _colors;

        /// <summary>
        /// Left out of JSON because its items carry images; only the constructor fills it.
        /// </summary>
        [JsonIgnore]
        public List<ImageListItem> BuidingTypeDataStore;

        public ColorScheme()
        {
            _colors = new Dictionary<ChameleonBuildingType, Color> {
                { ChameleonBuildingType.Residential, ChamiGraphics.Residential},
                { ChameleonBuildingType.Office,      ChamiGraphics.Offices},
                { ChameleonBuildingType.Service,     ChamiGraphics.Services},
            };

            BuidingTypeDataStore = new List<ImageListItem> {
                new ImageListItem {
                    // Each item's Key is the enum name from ToString, so a chosen item can be
                    // mapped back to a ChameleonBuildingType by that name. The displayed Text
                    // "Offices" and "Services" differ from the enum names Office and Service.
                    Text = "Residential",
                    Key = ChameleonBuildingType.Residential.ToString(),
                    Image = UIHelpers.GetDropDownImage(ChamiGraphics.Residential)
                },
                new ImageListItem {
                    Text = "Offices",
                    Key = ChameleonBuildingType.Office.ToString(),
                    Image = UIHelpers.GetDropDownImage(ChamiGraphics.Offices)
                },
                new ImageListItem {
                    Text = "Services",
                    Key = ChameleonBuildingType.Service.ToString(),
                    Image = UIHelpers.GetDropDownImage(ChamiGraphics.Services)
                },
            };
        }

        public Color GetTypeColor(ChameleonBuildingType type)
        {
            if (_colors.ContainsKey(type))
                return _colors[type];
            // Any building type missing from the map falls back to this color, with every channel
            // at 255.
            return Color.FromArgb(255, 255, 255, 255);
        }
    }
}
