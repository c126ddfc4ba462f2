/*
 * Base for categories whose identity fields are serialized, with equality and hash code using only
 * Id, so two instances with the same Id match even if name or description differ. Subclasses say
 * whether they are composed, evaluate a Rhino object into display data and results, and relink
 * references once a project is deserialized.
 */
using Chameleon.DataObjects.ConduitDataObjects;
using Newtonsoft.Json;
using Rhino.DocObjects;
using System;

namespace Chameleon.MainCalculator.ObjectCategories
{
    public abstract class CategoryBase : IEquatable<CategoryBase>
    {
        [JsonProperty]
        public Guid Id { get; protected set; }

        [JsonProperty]
        public string Name { get; protected set; }

        [JsonProperty]
        public string Description { get; protected set; }

        [JsonProperty]
        public DateTime CreatedAt { get; protected set; }

        public bool HasUndefinedVariables { get; protected set; }

        public bool Equals(CategoryBase other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is CategoryBase) return Equals((CategoryBase)obj);
            // Objects of other types fall back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public abstract bool IsComposedCategory { get; }

        public abstract IDisplayable EvaluateObject(RhinoObject rhinoObject, ObjectCalculationResult objectResult);

        public abstract void AfterProjectDeserialized(Project project);
    }
}
