/*
 * Lays out the settings page's content as a collapsible section holder with the goals section
 * followed by the categories section, each given the owning page. The Guid attribute on the class
 * supplies PanelId.
 */
using Chameleon.UI.ChameleonSettings.Sections;
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Runtime.InteropServices;

namespace Chameleon.UI
{
    [Guid("0E7780CA-F104-4AE7-B918-19E68BF7C7D9")]
    public class ChameleonSettingsPanel : Panel
    {
        /// <summary>
        /// Reads the Guid attribute declared on the class, so the id is the same on every run.
        /// </summary>
        public static Guid PanelId => typeof(ChameleonSettingsPanel).GUID;

        private ChameleonSettingsPage _settingsPage;

        public ChameleonSettingsPanel(ChameleonSettingsPage settingsPage)
        {
            _settingsPage = settingsPage;

            // The components must exist before InitializeLayout adds them to the holder.
            InitializeComponents();
            InitializeLayout();
        }

        private EtoCollapsibleSectionHolder m_holder;
        private DalnotraGoalsSection dalnotraGoalsSection;
        private CategoriesSection categoriesSection;


        public void InitializeComponents()
        {
            m_holder = new EtoCollapsibleSectionHolder();
            dalnotraGoalsSection = new DalnotraGoalsSection(_settingsPage);
            categoriesSection = new CategoriesSection(_settingsPage);
        }

        public void InitializeLayout()
        {
            // Sections appear in the holder in the order they are added.
            m_holder.Add(dalnotraGoalsSection);
            m_holder.Add(categoriesSection);

            Content = m_holder;
        }
    }
}
