/*
 * Models a building as an ordered stack of composition items. Each item resolves its category id
 * against a list of simple categories and gives a floor count and an optional floor height. An
 * item with no floor count is the default (filling) item, and the composition is valid only when
 * exactly one such item has a resolved category. Categories are not serialized, so after JSON
 * loading each item needs AssignCategory, and then InitDerivedFields must run again to refresh the
 * flags.
 */
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Chameleon.MainCalculator.ObjectCategories
{
    public class BuildingComposition
    {
        [JsonProperty]
        public List<BuildingCompositionItem> CompositionItems { get; private set; }

        public bool IsValid { get; private set; }

        public bool HasInvalidItem { get; private set; }

        public bool HasUndefinedVariables { get; private set; }

        public BuildingComposition(List<CompositionItemV1> v1, List<SimpleCategory> categories)
        {
            CompositionItems = v1.Select(item => new BuildingCompositionItem(item, categories)).ToList();
            InitDerivedFields();
        }

        /// <summary>
        /// Sums floor height times floor count for the items after the first default item. Items
        /// before it and any later default item add nothing, and with no default item the result is
        /// 0. Example: [2 floors at 3, default, 4 floors at 3.5] gives 4 × 3.5 = 14.
        /// </summary>
        public double GetHeightAboveFillingItem()
        {
            double height = 0;
            var isAboveFillingItem = false;
            foreach (var item in CompositionItems)
            {
                if (!isAboveFillingItem && !item.IsDefaultItem) continue;
                if (item.IsDefaultItem)
                {
                    isAboveFillingItem = true;
                    continue;
                }
                // FloorsCount cannot be null here because default items were skipped above;
                // ItemFloorHeight throws if the item has no height.
                height += item.ItemFloorHeight * item.FloorsCount.Value;
            }
            return height;
        }

        public bool IsSame(BuildingComposition other)
        {
            // Items are compared by position, so the same items in another order do not count as
            // the same.
            return CompositionItems.Count == other.CompositionItems.Count &&
                CompositionItems.Select((ci, i) => other.CompositionItems[i].IsSame(ci)).All(same => same);
        }

        [JsonConstructor]
        private BuildingComposition()
        {
        }

        public void InitDerivedFields()
        {
            // Exactly one default item with a resolved category is required; none, or more than
            // one, makes the composition invalid.
            IsValid = CompositionItems.Where(ci => ci.IsDefaultItem && ci.ObjectCategory != null).Count() == 1;
            HasInvalidItem = CompositionItems.Any(ci => !ci.IsValid);
            HasUndefinedVariables = CompositionItems.Any(ci => ci.ObjectCategory?.HasUndefinedVariables ?? false);
        }
    }

    public class BuildingCompositionItem
    {
        [JsonIgnore]
        public SimpleCategory ObjectCategory { get; private set; }

        [JsonProperty]
        public Guid? ObjectCategoryId { get; private set; }

        [JsonProperty]
        public int? FloorsCount { get; private set; }

        [JsonProperty]
        public double? FloorHeightOverride { get; private set; }

        [JsonIgnore]
        public double ItemFloorHeight
        {
            get
            {
                // An explicit height wins over the category height; with neither, reading the
                // property throws.
                if (FloorHeightOverride.HasValue) return FloorHeightOverride.Value;
                if (ObjectCategory != null && ObjectCategory.FloorHeight.HasValue) return ObjectCategory.FloorHeight.Value;
                throw new Exception("Building composition item doesn't have height specified");
            }
        }

        [JsonIgnore]
        public bool IsDefaultItem => FloorsCount == null;

        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                if (ObjectCategory == null) return false;
                return FloorHeightOverride.HasValue || ObjectCategory.FloorHeight.HasValue;
            }
        }

        public BuildingCompositionItem(CompositionItemV1 v1, List<SimpleCategory> categories)
        {
            this.FloorsCount = v1.FloorsCount;
            this.FloorHeightOverride = v1.FloorHeight;
            this.ObjectCategoryId = v1.CategoryId;
            this.ObjectCategory = categories.FirstOrDefault(o => o.Id == ObjectCategoryId);
        }

        [JsonConstructor]
        private BuildingCompositionItem()
        {
        }

        public void AssignCategory(List<SimpleCategory> categories)
        {
            this.ObjectCategory = categories.FirstOrDefault(o => o.Id == ObjectCategoryId);
        }

        public bool IsSame(BuildingCompositionItem other)
        {
            // Categories are compared by their resolved Id, so two items whose categories did not
            // resolve match on that part.
            return FloorsCount == other.FloorsCount
                && FloorHeightOverride == other.FloorHeightOverride
                && ObjectCategory?.Id == other.ObjectCategory?.Id;
        }
    }
}
