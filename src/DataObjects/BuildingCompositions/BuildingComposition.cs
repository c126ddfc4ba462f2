/*
 * Describes how a building's floors split into types: an ordered list of items, each a type with a
 * floor count, plus a default item whose type fills every floor left over. Code assigning floor
 * types calls PrepareForIteration once and then GetNextFloorType per floor, which walks the items
 * through a stored list enumerator and falls back to the default type when they run out. The class
 * also builds Eto layouts, a read-only summary and an editable table whose controls change the
 * items and raise CompositionChanged or CompositionTypeChanged for listeners. Clone and Equals
 * copy and compare items by type and count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chameleon.DataObjects.Enums;
using Chameleon.Extensions;
using Eto.Drawing;
using Eto.Forms;
using Rhino.UI.Controls;
using LinearGradientBrush = Eto.Drawing.LinearGradientBrush;

namespace Chameleon.DataObjects.BuildingCompositions;

public class BuildingComposition : ICloneable, IEquatable<BuildingComposition>
{
    /// <summary>
    /// List enumerator kept as a mutable struct field so its position persists between
    /// GetNextFloorType calls; adding or removing items after PrepareForIteration makes its next
    /// MoveNext throw.
    /// </summary>
    private List<BuildingCompositionItem>.Enumerator _enumerator;
    /// <summary>
    /// Number of floors already taken from the enumerator's current item.
    /// </summary>
    private int _currentFloor;

    public event CompositionNotifyDelegate CompositionChanged;

    public event CompositionTypeNotifyDelegate CompositionTypeChanged;

    public BuildingComposition(BuildingCompositionItem defaultItem)
    {
        DefaultCompositionItem = defaultItem;
        CompositionItems = new List<BuildingCompositionItem>();
    }

    public List<BuildingCompositionItem> CompositionItems { get; set; }

    public BuildingCompositionItem DefaultCompositionItem { get; set; }

    public void PrepareForIteration()
    {
        _enumerator = CompositionItems.GetEnumerator();
        // The first MoveNext positions on the first item; on an empty list Current stays null, so
        // every floor gets the default type.
        _enumerator.MoveNext();
        _currentFloor = 0;
    }

    public ChameleonBuildingType GetNextFloorType()
    {
        var type = DefaultCompositionItem.Type;
        // Current is null once the enumerator has passed the last item, which sends all remaining
        // floors to the default type. With items [A×2, B×1] and default D, floors come out A, A,
        // B, D, D and so on.
        if (_enumerator.Current != null)
        {
            type = _enumerator.Current.Type;
            _currentFloor++;
            // The check follows the increment, so an item with a FloorCount of 0 or less still
            // yields exactly one floor before the enumerator moves on.
            if (_currentFloor >= _enumerator.Current.FloorCount)
            {
                _enumerator.MoveNext();
                _currentFloor = 0;
            }
        }

        return type;
    }

    private void AddCompositionItem(BuildingCompositionItem item)
    {
        CompositionItems.Add(item);
        // Adding or removing only raises CompositionChanged; layouts built earlier are not changed
        // here.
        OnCompositionChanged();
    }

    private void RemoveCompositionItem(int index)
    {
        CompositionItems.RemoveAt(index);
        OnCompositionChanged();
    }

    protected virtual void OnCompositionChanged()
    {
        CompositionChanged?.Invoke(this);
    }

    protected virtual void OnCompositionTypeChanged()
    {
        CompositionTypeChanged?.Invoke(this);
    }

    public object Clone()
    {
        // The copy gets cloned items and a cloned default item, so edits to it don't reach this
        // composition; event subscribers are not carried over.
        return new BuildingComposition((BuildingCompositionItem)DefaultCompositionItem.Clone())
        {
            CompositionItems = CompositionItems.Select(o => (BuildingCompositionItem)o.Clone()).ToList()
        };
    }

    public bool Equals(BuildingComposition other)
    {
        // Only the default item's type is compared, not its FloorCount; items must match by type
        // and floor count in the same order.
        if (DefaultCompositionItem.Type != other.DefaultCompositionItem.Type)
            return false;

        if (CompositionItems.Count != other.CompositionItems.Count)
            return false;

        for (var i = 0; i < CompositionItems.Count; i++)
        {
            if (CompositionItems[i].Type != other.CompositionItems[i].Type ||
                CompositionItems[i].FloorCount != other.CompositionItems[i].FloorCount)
                return false;
        }

        return true;
    }

    public List<ChameleonBuildingType> GetDifferentCompositionItemTypes(BuildingComposition other)
    {
        if (other == null)
            return new List<ChameleonBuildingType>();

        // Returns the types used by the other composition's items that this one uses neither as
        // default nor in any item; a type repeated there appears repeatedly here.
        return other.CompositionItems
            .Where(o => o.Type != DefaultCompositionItem.Type && CompositionItems.All(p => p.Type != o.Type))
            .Select(o => o.Type)
            .ToList();
    }

    public TableLayout GetReadonlyInfo(ColorScheme colorScheme)
    {
        var compositionLayout = new TableLayout
        {
            Padding = new Padding(5, 3, 5, 0),
            Spacing = new Size(10, 2),
            Rows =
            {
                new TableRow(new TableCell(
                        new PixelLayout
                        {
                            BackgroundColor = colorScheme.GetTypeColor(DefaultCompositionItem.Type),
                            Width = 12,
                            Height = 12
                        }), new TableCell(new Label { Text = DefaultCompositionItem.Type.ToString() }),
                    null, new TableCell(new Label
                    {
                        Text = CompositionItems.Count > 0 ? "(Rest)" : "(All floors)"
                    }))
            }
        };
        // Items are listed in reverse order under the default row, so the item GetNextFloorType
        // reaches last sits just below the default type that covers the remaining floors.
        for (var i = CompositionItems.Count - 1; i >= 0; i--)
        {
            var item = CompositionItems[i];
            compositionLayout.Rows.Add(new TableRow(new TableCell(new PixelLayout
                    { BackgroundColor = colorScheme.GetTypeColor(item.Type), Width = 12, Height = 12 })
                , new TableCell(new Label { Text = item.Type.ToString() }),
                null, new TableCell(new Label { Text = $"({item.FloorCount} floors)" })));
        }

        return compositionLayout;
    }

    public StackLayout GetCompositionLayout(ColorScheme colorScheme, bool withHeading = false)
    {
        var addButton = new Button { Text = "Add Section" };
        addButton.Click += (sender, e) =>
        {
            // A new section starts as one floor of the default type.
            AddCompositionItem(new BuildingCompositionItem { Type = DefaultCompositionItem.Type, FloorCount = 1 });
        };

        var compositionLayout = new StackLayout
        {
            Spacing = 10,
            Orientation = Orientation.Vertical,
            HorizontalContentAlignment = HorizontalAlignment.Stretch,
            Items =
            {
                new StackLayout
                {
                    Orientation = Orientation.Horizontal,
                    Spacing = 10,
                    AlignLabels = true,
                    VerticalContentAlignment = VerticalAlignment.Center,
                    Items =
                    {
                        withHeading
                            ? new Label { Text = "Building composition", Font = ChamiGraphics.BoldFont }
                            : null,
                        null,
                        addButton
                    }
                }
            }
        };

        var defaultTypeLayout = new StackLayout
        {
            Orientation = Orientation.Horizontal,
            Spacing = 5,
            Padding = new Padding(5, 0),
            Items =
            {
                new PixelLayout
                {
                    BackgroundColor = colorScheme.GetTypeColor(DefaultCompositionItem.Type),
                    Width = 13,
                    Height = 13
                },
                new Label
                {
                    Text = DefaultCompositionItem.Type.ToString(),
                    VerticalAlignment = VerticalAlignment.Center
                }
            }
        };

        var itemsLayout = new TableLayout
        {
            Spacing = new Size(10, 5),
            Rows =
            {
                new TableRow(new TableCell(new Label { Text = "Section type" }),
                    new TableCell(new Label { Text = "Floors count" })),
                new TableRow(new TableCell(new Divider { Color = ChamiGraphics.DarkGray }),
                    new TableCell(new Divider { Color = ChamiGraphics.DarkGray })),
                new TableRow(new TableCell(defaultTypeLayout),
                    new TableCell(new Label { Text = CompositionItems.Count == 0 ? "All floors" : "(Rest)" }))
            }
        };

        if (CompositionItems.Count > 0)
        {
            // Layout is suspended while rows are inserted so the table recalculates once on
            // ResumeLayout.
            itemsLayout.SuspendLayout();
            for (var i = 0; i < CompositionItems.Count; i++)
                AddCompositionItemLayout(itemsLayout, i, colorScheme);
            itemsLayout.ResumeLayout();
        }

        compositionLayout.Items.Add(itemsLayout);
        return compositionLayout;
    }

    /// <summary>
    /// Adds a new composition item UI element to the existing composition layout.
    /// </summary>
    /// <param name="compositionLayout">The table layout to add the UI element to.</param>
    /// <param name="index">The zero-based index of the existing composition item.</param>
    /// <param name="colorScheme">The color scheme providing the building types.</param>
    private void AddCompositionItemLayout(TableLayout compositionLayout, int index, ColorScheme colorScheme)
    {
        var compositionItem = CompositionItems[index];
        var floorEstimate = new NumericStepper
        {
            MinValue = 1,
            Increment = 1,
            Value = compositionItem.FloorCount
        };

        // Two-way binding writes stepper changes straight into the item's FloorCount, and MinValue
        // 1 keeps edited counts at one or more; no event is raised for this edit.
        floorEstimate.Bind(o => o.Value, compositionItem, ci => ci.FloorCount, DualBindingMode.TwoWay);

        // The dropdown keys must be the enum names, since the selected key is parsed back with
        // Enum.Parse, which throws on any other text.
        var typeDropdown = new DropDown
        {
            DataStore = colorScheme.BuidingTypeDataStore,
            SelectedKey = compositionItem.Type.ToString()
        };
        typeDropdown.SelectedKeyChanged += (changeSender, changeEvent) =>
        {
            // Modify the existing composition item type based on the selected type.
            compositionItem.Type = (ChameleonBuildingType)Enum.Parse(typeof(ChameleonBuildingType),
                ((DropDown)changeSender).SelectedKey);
            // A type change raises CompositionTypeChanged rather than CompositionChanged, as the
            // number of items stays the same.
            OnCompositionTypeChanged();
        };

        var deleteButton = new Button { Text = "Delete", MinimumSize = Size.Empty };
        // The delete handler removes by the index captured when this row was built.
        deleteButton.Click += (deleteSender, deleteEvent) => { RemoveCompositionItem(index); };

        // Each row goes in at position 3, below the two heading rows and the default row, so
        // later items end up higher, mirroring the read-only view.
        compositionLayout.Rows.Insert(3, new TableRow(new TableCell(typeDropdown), new TableCell(floorEstimate),
            null, new TableCell(deleteButton)));
    }
}
