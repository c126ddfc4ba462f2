/*
 * Represents a project built either from a ProjectV1 plus lookup lists or by Json deserialization.
 * Simple categories are created first because composed categories are built against those same
 * instances. Both kinds are indexed by Id in _categoriesDict for GetCategory. UpdateProjectState
 * compares this project with the web app client's copy that has the same Id and sets ProjectState
 * to NOT_FOUND, IN_SYNC or OUT_OF_SYNC.
 */
using Chameleon.DataObjects;
using Chameleon.MainCalculator.ObjectCategories;
using Chameleon.MainCalculator.ObjectFunctions;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Chameleon.MainCalculator
{
    public class Project
    {
        /// <summary>
        /// Not serialized and rebuilt in both construction paths. Add throws ArgumentException if
        /// two categories, simple or composed, share an Id.
        /// </summary>
        private Dictionary<Guid, CategoryBase> _categoriesDict;

        [JsonProperty]
        public Guid Id { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public List<SimpleCategory> SimpleCategories { get; private set; }

        [JsonProperty]
        public List<ComposedCategory> ComposedCategories { get; private set; }

        [JsonProperty]
        public Team Account { get; private set; }

        [JsonProperty]
        public DateTime CreatedAt { get; private set; }

        /// <summary>
        /// Set only by UpdateProjectState.
        /// </summary>
        public ProjectState ProjectState { get; private set; }

        public Project(ProjectV1 v1, List<ObjectFunction> objectFunctions, List<Team> accounts)
        {
            // Kept in a local so the composed categories below are constructed against the same
            // SimpleCategory objects that are stored in SimpleCategories.
            var simpleCategories = v1.SimpleCategories.Select(category => new SimpleCategory(category, objectFunctions)).ToList();
            Id = v1.Id;
            Name = v1.Name;
            Description = v1.Description;
            SimpleCategories = simpleCategories;
            ComposedCategories = v1.ComposedCategories.Select(category => new ComposedCategory(category, simpleCategories)).ToList();
            // Account is null when no team matches.
            Account = accounts.FirstOrDefault(o => o.Id == v1.AccountId);
            CreatedAt = v1.CreatedAt;


            _categoriesDict = new Dictionary<Guid, CategoryBase>();
            foreach (var category in SimpleCategories) _categoriesDict.Add(category.Id, category);
            foreach (var category in ComposedCategories) _categoriesDict.Add(category.Id, category);
        }

        public CategoryBase GetCategory(Guid categoryId)
        {
            // Unknown ids return null instead of throwing.
            if (_categoriesDict.ContainsKey(categoryId)) return _categoriesDict[categoryId];
            else return null;
        }

        public void UpdateProjectState()
        {
            // Matches by Id against the projects the web app client currently holds.
            var existing = ChameleonPlugIn.Instance.WebAppClient.Projects.FirstOrDefault(o => o.Id == this.Id);

            if (existing == null)
            {
                this.ProjectState = ProjectState.NOT_FOUND;
            }
            else
            {
                //Team can have different access levels for existing and new project, so we should not compare those
                bool areSame = this.Account?.Id == existing.Account?.Id && this.Name == existing.Name && this.Description == existing.Description && this.SimpleCategories.Count == existing.SimpleCategories.Count && this.ComposedCategories.Count == existing.ComposedCategories.Count
                    && this.SimpleCategories.All(sc => existing.SimpleCategories.Any(esc => esc.IsSame(sc)))
                    && this.ComposedCategories.All(cc => existing.ComposedCategories.Any(ecc => ecc.IsSame(cc)));

                // IN_SYNC requires all of the following: equal team ids (both null also counts as
                // equal), the same name and description, equal category counts, and an IsSame
                // match in the remote list for every local category.
                this.ProjectState = areSame ? ProjectState.IN_SYNC : ProjectState.OUT_OF_SYNC;
            }

        }

        [JsonConstructor]
        private Project()
        {
        }
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {

            // By this point Json.NET has filled the category lists. The index is rebuilt, and each
            // category receives AfterProjectDeserialized(this) right after its own entry is added.
            _categoriesDict = new Dictionary<Guid, CategoryBase>();
            foreach (var simpleCategory in SimpleCategories)
            {
                _categoriesDict.Add(simpleCategory.Id, simpleCategory);
                simpleCategory.AfterProjectDeserialized(this);
            }

            foreach (var composedCategory in ComposedCategories)
            {
                _categoriesDict.Add(composedCategory.Id, composedCategory);
                composedCategory.AfterProjectDeserialized(this);
            }
        }

    }
}
