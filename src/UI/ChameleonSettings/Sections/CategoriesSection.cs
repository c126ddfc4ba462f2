/*
 * Builds the settings panel for editing Chameleon categories: a sector block at the top, then
 * three lists for building, area and tree categories, each under a header with an add button.
 * Every change confirmed in a dialog is first written to the plugin's ChameleonLayersHandler. The
 * matching row is then rebuilt or removed, and the settings page is flagged as modified. Each row
 * is a StackLayout whose ID is the category Id, which is how edit, delete and
 * UnassignCategoryLayer find it again. A layer lookup is built once at start-up and handed to each
 * category's UiBuilder to render its read-only details.
 */
using Chameleon.ChameleonCategories;
using Chameleon.ChameleonCategories._2d;
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.UI.ChameleonSettings.Sections
{
    public class CategoriesSection : Section
    {
        /// <summary>
        /// Gives this section the Rhino document, the plugin with its layers handler, and the
        /// Modified flag that is set after every confirmed change.
        /// </summary>
        private ChameleonSettingsPage _settingsPage;

        private LocalizeStringPair m_caption;

        /// <summary>
        /// Row containers, one per category type; every row placed in them carries its category's
        /// Id as its control ID.
        /// </summary>
        private StackLayout _buildingCategories;
        private StackLayout _areaCategories;
        private StackLayout _treeCategories;

        /// <summary>
        /// Snapshot of the non-deleted layers keyed by layer Id. Within this class only
        /// InitializeLayout assigns it, so it is not refreshed here when layers change later.
        /// </summary>
        public Dictionary<Guid, Layer> LayersDict;
        public List<Layer> LayersList;

        public override LocalizeStringPair Caption => m_caption;

        public CategoriesSection(ChameleonSettingsPage settingsPage)
        {
            _settingsPage = settingsPage;
            m_caption     = new LocalizeStringPair("CategoriesSection", "Chameleon Categories Setting");

            // The lists must exist before InitializeLayout runs, because it fills them and places
            // them in the main layout.
            _buildingCategories = GetCategoryListLayout();
            _areaCategories     = GetCategoryListLayout();
            _treeCategories     = GetCategoryListLayout();
            
            InitializeLayout();
        }
        
        private void InitializeLayout()
        {
            // The layer lookup must be built before any row is created below, since each row
            // passes LayersDict to its UiBuilder.
            LayersList = _settingsPage.RhinoDoc.Layers.Where(o => !o.IsDeleted).ToList();
            LayersDict = LayersList.ToDictionary(o => o.Id, o => o);

            var addBuildingCategoryButton = new Button() { Text = "Add building category" };
            // The flags go on to NewCategoryDialog: building is (true, false), area is (false,
            // true) and tree is (false, false).
            addBuildingCategoryButton.Click += (sender, e) => addCategoryButton_Click(_buildingCategories, true, false);
            
            var addAreaCategoryButton = new Button() { Text = "Add area category" };
            addAreaCategoryButton.Click += (sender, e) => addCategoryButton_Click(_areaCategories, false, true);
            
            var addTreeCategoryButton = new Button() { Text = "Add tree category" };
            addTreeCategoryButton.Click += (sender, e) => addCategoryButton_Click(_treeCategories, false, false);
            
            var chameleonCategories = _settingsPage.Plugin.ChameleonLayersHandler.GetAllCategories();
            // Walks the handler's list from the end, so the last category ends up at the top of
            // its list. This matches addCategoryButton_Click, which inserts new rows at index 0.
            for (int i = chameleonCategories.Count - 1; i >= 0; i--)
            {
                var chameleonCategory = chameleonCategories[i];
                
                // Any type other than Building or Tree falls into the area list.
                if (chameleonCategory.Type == ChameleonObjectType.Building)
                    _buildingCategories.Items.Add(CreateSingleCategory(chameleonCategory, _buildingCategories));
                else if (chameleonCategory.Type == ChameleonObjectType.Tree)
                    _treeCategories.Items.Add(CreateSingleCategory(chameleonCategory, _treeCategories));
                else
                    _areaCategories.Items.Add(CreateSingleCategory(chameleonCategory, _areaCategories));
            }
            
            var categoryBuildingHeader = GetCategoryTypeHeaderLayout("Buildings categories", addBuildingCategoryButton);
            var categoryAreaHeader     = GetCategoryTypeHeaderLayout("Area categories", addAreaCategoryButton);
            var categoryTreeHeader     = GetCategoryTypeHeaderLayout("Tree categories", addTreeCategoryButton);
            
            // The sector block must stay the first item, because its edit handler replaces
            // Content.Items[0] directly.
            var mainLayout = new StackLayout()
            {
                Spacing = 3,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Padding = new Padding(0, 0, 7, 0),
                Items =
                {
                    CreateSectorsCategory(_settingsPage.Plugin.ChameleonLayersHandler.SectorCategory),

                    new Divider() { Color = ChamiGraphics.DarkGray },
                    categoryBuildingHeader,
                    _buildingCategories,
                    
                    new Divider() { Color = ChamiGraphics.DarkGray },
                    categoryAreaHeader,
                    _areaCategories,
                    
                    new Divider() { Color = ChamiGraphics.DarkGray },
                    categoryTreeHeader,
                    _treeCategories
                }
            };
            
            this.Content = mainLayout;
        }

        /// <summary>
        /// Builds the sector block: a bold title row with an Edit button, followed by the read-only
        /// sections that the category's UiBuilder adds to the same container.
        /// </summary>
        private StackLayout CreateSectorsCategory(SectorCategory category)
        {
            var editButton = new Button() { Text = "Edit" };

            StackLayout mainLayout = new StackLayout()
            {
                Orientation = Orientation.Horizontal,
                Items =
                {
                    new Label() { Text="Sectors layer", Font = new Font(FontFamilies.Sans, 9, FontStyle.Bold)},
                    null,
                    editButton
                }
            };

            // On OK the handler stores the edited category and the whole block is rebuilt from it.
            // The new block's click handler therefore works on the new category instead of the old
            // one.
            editButton.Click += (sender, e) =>
            {
                var dialog = new CategoryDialog(category, this);

                var dialogResult = dialog.ShowModal(RhinoEtoApp.MainWindow);

                // ShowModal returning null compares unequal to Ok, so it is handled like a cancel
                // and nothing changes.
                if (dialogResult?.DialogResult == DialogResult.Ok)
                {
                    _settingsPage.Plugin.ChameleonLayersHandler.SectorCategory = (SectorCategory)dialogResult.ChameleonCategory;
                    (this.Content as StackLayout).Items[0] = CreateSectorsCategory((SectorCategory)dialogResult.ChameleonCategory);
                    _settingsPage.Modified = true;
                }
            };

            var component = new StackLayout()
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                ID = category.Id,
                Items = { mainLayout}
            };
            
            category.UiBuilder.InsertCategoryReadonlySections(component, LayersDict);
            
            return component;
        }

        /// <summary>
        /// Builds one row: a divider, the name with Edit and Delete buttons, then the UiBuilder's
        /// read-only sections. The row is given the list it lives in, so its handlers can replace
        /// or remove it there.
        /// </summary>
        private StackLayout CreateSingleCategory(ChameleonCategory category, StackLayout layout)
        {
            var editButton   = new Button() { Text = "Edit", MinimumSize = Size.Empty };
            var deleteButton = new Button() { Text = "Delete", MinimumSize = Size.Empty };

            // A null or empty name is shown as a red "Not set!" instead.
            var categoryNameIsSet = !string.IsNullOrEmpty(category.Name);

            var labelName = new StackLayout()
            {
                Orientation = Orientation.Horizontal, 
                Spacing = 5,
                AlignLabels = true,
                Items =
                {
                    new Label()
                    {
                        Text = categoryNameIsSet? category.Name : "Not set!",
                        Font = new Font(FontFamilies.Sans, 9, FontStyle.None, FontDecoration.Underline),
                        VerticalAlignment = VerticalAlignment.Center,
                        TextColor = categoryNameIsSet ? ChamiGraphics.Black : ChamiGraphics.Red
                    },
                    null,
                    editButton,
                    deleteButton
                }
            };

            editButton.Click += (sender, e) =>
            {
                var dialog = new CategoryDialog(category, this);

                var dialogResult = dialog.ShowModal(RhinoEtoApp.MainWindow);

                if (dialogResult?.DialogResult == DialogResult.Ok)
                {
                    _settingsPage.Plugin.ChameleonLayersHandler.SetCategory(dialogResult.ChameleonCategory);

                    // Rows are matched by the original category's Id. The loop does not stop at
                    // the first hit, so every row with that Id is replaced by one built from the
                    // dialog's result.
                    for (int i = 0; i < layout.Items.Count; i++)
                    {
                        if (layout.Items[i].Control.ID == category.Id)
                        {
                            layout.Items[i] = CreateSingleCategory(dialogResult.ChameleonCategory, layout);
                        }
                    }
                    _settingsPage.Modified = true;
                }
            };

            deleteButton.Click += (sender, e) =>
            {
                var dialogResult = MessageBox.Show(string.Format("Are you sure you want to delete category {0}?", category.Name)
                                                , "Delete category?", MessageBoxButtons.OKCancel, MessageBoxType.Warning);

                // Nothing is changed unless the user picks OK in the warning box.
                if (dialogResult == DialogResult.Ok)
                {
                    // The category is removed from the handler first, then the first row carrying
                    // its Id is taken out of the list.
                    _settingsPage.Plugin.ChameleonLayersHandler.DeleteCategory(category);
                    var item = layout.Items.FirstOrDefault(o => o.Control.ID == category.Id);
                    layout.Items.Remove(item);

                    _settingsPage.Modified = true;
                }
            };

            var component = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Stretch,                
                Spacing = 5,
                Padding = new Padding(3, 0),
                ID = category.Id,
                Items = 
                {
                    new Divider() { Color = ChamiGraphics.MediumGray },
                    labelName
                }
                
            };

            category.UiBuilder.InsertCategoryReadonlySections(component, LayersDict);
            
            return component;
        }
        
        /// <summary>
        /// Adds a category in two steps: NewCategoryDialog creates it from the type flags, then
        /// CategoryDialog edits it. Cancelling either step adds nothing. Only after OK in both is
        /// the category given to the handler and its row inserted at the top of the given list.
        /// </summary>
        private void addCategoryButton_Click(StackLayout layout, bool isBuilding, bool isRegion)
        {
            var newCategoryDialog = new NewCategoryDialog(isBuilding, isRegion);

            var newCategoryResult = newCategoryDialog.ShowModal(RhinoEtoApp.MainWindow);

            if (newCategoryResult?.DialogResult == DialogResult.Ok)
            {
                var dialog = new CategoryDialog(newCategoryResult.ChameleonCategory, this);

                var dialogResult = dialog.ShowModal(RhinoEtoApp.MainWindow);

                if (dialogResult?.DialogResult == DialogResult.Ok)
                {
                    _settingsPage.Plugin.ChameleonLayersHandler.AddCategory(dialogResult.ChameleonCategory);
                    layout.Items.Insert(0, CreateSingleCategory(dialogResult.ChameleonCategory, layout));

                    _settingsPage.Modified = true;
                }
            }
        }
        
        /// <summary>
        /// Header row with a bold label on the left and the add button pushed to the right by the
        /// null spacer.
        /// </summary>
        private StackLayout GetCategoryTypeHeaderLayout(string label, Button button)
        {
            return new StackLayout()
            {
                Spacing = 10,
                Orientation = Orientation.Horizontal,
                Padding = new Padding(0, 3, 0, 3),
                AlignLabels = true,
                HorizontalContentAlignment = HorizontalAlignment.Center, 
                Items = {
                    new Label()
                    {
                        Text = label, Font = new Font(FontFamilies.Sans, 9, FontStyle.Bold),
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    null, // Fill space
                    button
                }
            };
        }
        
        /// <summary>
        /// Empty vertical container for category rows, with no spacing between rows and 3 units of
        /// bottom padding.
        /// </summary>
        private StackLayout GetCategoryListLayout()
        {
            return new StackLayout()
            {
                Spacing = 0,
                Orientation = Orientation.Vertical,
                HorizontalContentAlignment = HorizontalAlignment.Stretch, 
                Padding = new Padding(0, 0, 0, 3)
            };
        }
        
        /// <summary>
        /// Rebuilds the row of the given category from its current state. It searches buildings,
        /// then areas, then trees, and stops at the first list that holds the row. The sector block
        /// is not searched, and an Id found in no list leaves the UI unchanged. This section is
        /// passed to each CategoryDialog it creates.
        /// </summary>
        public void UnassignCategoryLayer(ChameleonCategory category)
        {
            if (TryUnassignCategoryLayer(_buildingCategories, category))
                return;

            if (TryUnassignCategoryLayer(_areaCategories, category))
                return;
            
            TryUnassignCategoryLayer(_treeCategories, category);
        }
        
        /// <summary>
        /// Replaces only the first row whose ID matches and returns true; returns false when the
        /// list has no such row.
        /// </summary>
        private bool TryUnassignCategoryLayer(StackLayout layout, ChameleonCategory category)
        {
            for (int i = 0; i < layout.Items.Count; i++)
            {
                if (layout.Items[i].Control.ID == category.Id)
                {
                    layout.Items[i] = CreateSingleCategory(category, layout);
                    return true;
                }
            }

            return false;
        }
    }
}
