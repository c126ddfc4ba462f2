/*
 * Builds a read-only panel listing a building category's computation constants, with one block of
 * rows for each building type. The constructor finds which types occur in the category's
 * composition. It adds the block for the default composition item's type first, then a spacer row
 * and a block for each other type present. Each Add method appends its rows directly to the shared
 * TableLayout, so the order of the calls is the order shown on screen. A row holds a colour
 * swatch, a caption and a formatted value, usually two such groups side by side.
 */
using Chameleon.ChameleonCategories._3d;
using Chameleon.DataObjects.BuildingCompositions;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Eto.Forms;
using Eto.Drawing;
using Rhino.UI;
using System.Linq;

namespace Chameleon.UI.ChameleonSettings.Sections;

	public class BuildingsConstantsSection: Section
	{
		/// <summary>
		/// Set once in the constructor and only read through Caption.
		/// </summary>
		private LocalizeStringPair m_caption;
		public override LocalizeStringPair Caption => m_caption;	

		/// <summary>
		/// Overrides the base Section so this panel reports that it should not start expanded.
		/// </summary>
		public override bool InitiallyExpanded => false;
	
		public BuildingsConstantsSection(BuildingCategory category)
		{
            m_caption = new LocalizeStringPair("ComputationConstants", "Computation Constants");

			// The spacing adds a 20 px gap between columns and none between rows, so the type
			// blocks are kept apart only by the spacer rows from AddEmpty.
			TableLayout layout = new TableLayout
			{
				Spacing = new Size(20, 0),
				Padding = 0,
			};

			// These are the distinct building types in the composition. The query is lazy, so each
			// Any call below runs it again over CompositionItems.
			var buildingTypes = category.BuildingComposition.CompositionItems.Select(o => o.Type).Distinct();

            bool hasResidential = buildingTypes.Any(o => o == ChameleonBuildingType.Residential);
            bool hasOffice = buildingTypes.Any(o => o == ChameleonBuildingType.Office);
            bool hasService = buildingTypes.Any(o => o == ChameleonBuildingType.Service);

            // The default item's type decides which block comes first. That block is added even if
            // the type is absent from CompositionItems. Each remaining type is added at most once,
            // after a spacer. Example: a default of Office with items of types Residential and
            // Office gives Office, spacer, Residential. Service is skipped because hasService is
            // false.
            if (category.BuildingComposition.DefaultCompositionItem.Type == ChameleonBuildingType.Residential)
			{
                AddResidential(layout, category);

				if(hasOffice)
				{
                    AddEmpty(layout);
                    AddOffice(layout, category);
                }
				if(hasService)
				{
                    AddEmpty(layout);
                    AddService(layout, category);
                }
            }
			else if(category.BuildingComposition.DefaultCompositionItem.Type == ChameleonBuildingType.Office)
			{
                AddOffice(layout, category);

                if (hasResidential)
                {
                    AddEmpty(layout);
                    AddResidential(layout, category);
                }
                if (hasService)
                {
                    AddEmpty(layout);
                    AddService(layout, category);
                }
            }
			else
			{
                // Any default type other than Residential or Office lands here and is shown with
                // the Service block.
                AddService(layout, category);

                if (hasResidential)
                {
                    AddEmpty(layout);
                    AddResidential(layout, category);
                }
                if (hasOffice)
                {
                    AddEmpty(layout);
                    AddOffice(layout, category);
                }
            }

			// The rows are all added before the table is assigned as the section's content.
			Content = layout;
		}

		/// <summary>
		/// Adds a single-cell row whose empty StackLayout, 10 px high, acts as the vertical gap
		/// between two type blocks, because the table itself has no row spacing.
		/// </summary>
		private void AddEmpty(TableLayout layout)
		{
			layout.Rows.Add(new TableRow
			{ 
				Cells =
				{
					new StackLayout
					{
						Height = 10,
					}
				}
			});
        }
		/// <summary>
		/// Appends four rows of residential constants. Each of the first three rows holds two
		/// swatch-caption-value groups with a null cell between them, which leaves an empty column
		/// separating the pairs. The last row fills only the left group.
		/// </summary>
		private void AddResidential(TableLayout layout, BuildingCategory category)
		{
			// Floor height is formatted with ToDistanceString, the average flat area with
			// ToAreaString and every other value with ToNumberString, so each value label uses the
			// formatter for its kind of quantity.
			layout.Rows.Add(new TableRow
			{
				Cells =
				{
					new PixelLayout
					{
						// A 5 by 17 px strip in the type's colour, taken from the category's
						// colour scheme, marks which type the row belongs to. Every swatch uses
						// the same size so the rows line up.
						Height = 17,
						Width = 5,
						BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
					},
					new Label 
					{ 
						Text = "Residential floor height", 
					},
					new Label 
					{ 
						Text = category.ResidentialFloorHeight.ToDistanceString(),
					},
					null,
					new PixelLayout
					{
						Height = 17,
						Width = 5,
						BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
					},
					new Label
					{
						Text = "Residentas per apartment"
                    },
                    new Label
                    {
                        Text = category.ResidentialTenantsPerFlat.ToNumberString()
                    }
				}
			});

			layout.Rows.Add(new TableRow
			{
				Cells =
				{
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
                    },
                    new Label
					{
						Text = "Net Area Ratio"
					},
					new Label
					{
						Text = category.ResidentialNettoAreaRatio.ToNumberString()
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
                    },
                    new Label
                    {
                        Text = "Car parking places per flat"
                    },
                    new Label
                    {
                        Text = category.ResidentialCarsPerFlat.ToNumberString()
                    }
                }
			});

			// ResidentialAreaPerFlat is the only value in the blocks that goes through
			// ToAreaString.
			layout.Rows.Add(new TableRow
			{
				Cells =
				{
					new PixelLayout
					{
						Height = 17,
						Width = 5,
						BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
                    },
                    new Label
                    {
                        Text = "Average flat area"
                    },
                    new Label
                    {
                        Text = category.ResidentialAreaPerFlat.ToAreaString(),
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
                    },
                    new Label
                    {
                        Text = "Bike parking places per flat"
                    },
                    new Label
                    {
                        Text = category.ResidentialBikesPerFlat.ToNumberString()
                    }
                }
			});

			// This row has only three cells, so the right-hand group of columns stays empty in the
			// last row of the residential block.
			layout.Rows.Add(new TableRow
			{
				Cells =
				{
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Residential),
                    },
                    new Label 
					{ 
						Text = "Student per residents ratio" 
					},
					new Label
					{
						Text = category.ResidentialStudentsRatio.ToNumberString()
					}
				}
			});
            
        }
        /// <summary>
        /// Appends three office rows in the same swatch, caption and value arrangement as
        /// AddResidential. Parking figures here are per 1000 m² rather than per flat, and the last
        /// row again fills only the left group.
        /// </summary>
        private void AddOffice(TableLayout layout, BuildingCategory category)
		{
            layout.Rows.Add(new TableRow
            {
                Cells =
				{
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor =category.ColorScheme.GetTypeColor(ChameleonBuildingType.Office),
                    },
                    new Label
                    {
                        Text = "Office floor height",
                    },
                    new Label
                    {
                        Text = category.OfficeFloorHeight.ToDistanceString()
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Office),
                    },
                    new Label
					{
						Text = "Car parking places per 1000m²"
					},
					new Label
					{
						Text = category.OfficesCarsPer1000m2.ToNumberString()
                    }
                }
            });

			layout.Rows.Add(new TableRow
			{
				Cells =
				{
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Office),
                    },
                    new Label
					{
						Text = "Net Area Ratio"
					},
					new Label
					{
						Text = category.OfficesNettoAreaRatio.ToNumberString()
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Office),
                    },
                    new Label
					{
						Text = "Bike parking places per 1000m²"
					},
					new Label
					{
						Text = category.OfficesBikesPer1000m2.ToNumberString()
                    }
                }
			});

			// Floor area per worker closes the office block as a single group on its own row.
			layout.Rows.Add(new TableRow
			{
				Cells =
				{
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Office),
                    },
                    new Label 
					{ 
						Text = "m² per worker" 
					},
					new Label
					{
						Text = category.OfficesM2PerPerson.ToNumberString()
					}
				}
			});

		}
        /// <summary>
        /// Uses the same three-row structure as AddOffice but reads the Service properties and the
        /// Service colour instead.
        /// </summary>
        private void AddService(TableLayout layout, BuildingCategory category)
        {
            layout.Rows.Add(new TableRow
            {
                Cells =
                {
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor =category.ColorScheme.GetTypeColor(ChameleonBuildingType.Service),
                    },
                    new Label
                    {
                        Text = "Service floor height",
                    },
                    new Label
                    {
                        Text = category.ServiceFloorHeight.ToDistanceString()
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Service),
                    },
                    new Label
                    {
                        Text = "Car parking places per 1000m²"
                    },
                    new Label
                    {
                        Text = category.ServicesCarsPer1000m2.ToNumberString()
                    }
                }
            });

            layout.Rows.Add(new TableRow
            {
                Cells =
                {
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Service),
                    },
                    new Label
                    {
                        Text = "Net Area Ratio"
                    },
                    new Label
                    {
                        Text = category.ServicesNettoAreaRatio.ToNumberString()
                    },
                    null,
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Service),
                    },
                    new Label
                    {
                        Text = "Bike parking places per 1000m²"
                    },
                    new Label
                    {
                        Text = category.ServicesBikesPer1000m2.ToNumberString()
                    }
                }
            });

            // Closes the Service block with a single group, like the last row of the other two
            // blocks.
            layout.Rows.Add(new TableRow
            {
                Cells =
                {
                    new PixelLayout
                    {
                        Height = 17,
                        Width = 5,
                        BackgroundColor = category.ColorScheme.GetTypeColor(ChameleonBuildingType.Service),
                    },
                    new Label
                    {
                        Text = "m² per worker"
                    },
                    new Label
                    {
                        Text = category.ServicesM2PerPerson.ToNumberString()
                    }
                }
            });

        }
    }
