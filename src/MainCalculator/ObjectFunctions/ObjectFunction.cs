/*
 * Holds a named set of formulas and the variables they use, built from versioned V1 data or from
 * JSON. Each formula text is compiled once into an org.matheval Expression, in the constructor or
 * after deserialization, and the compiled expressions are reused across Calculate calls. Calculate
 * binds every variable of each expression from the area, then from caller values, then from
 * defaults, and returns one result per formula, with NaN and a message when evaluation fails.
 * Functions sort by Type then CreatedAt, are equal by Id, and IsSame compares content.
 */
using Chameleon.DataObjects;
using Chameleon.DataObjects.Enums;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using org.matheval;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

namespace Chameleon.MainCalculator.ObjectFunctions
{
    public class ObjectFunction : IComparable<ObjectFunction>, IComparer<ObjectFunction>, IEquatable<ObjectFunction>
    {
        /// <summary>
        /// Built-in function with an empty Id, so under Id equality it matches any other function
        /// whose Id is Guid.Empty.
        /// </summary>
        public static ObjectFunction BuildingsFunction = new ObjectFunction()
        {
            Id = Guid.Empty,
            Type = ObjectDimension.Area,
            Name = "Buildings",
            Identifier = Constants.BUILDINGS_FUNCTION_IDENTIFIER,
            Color = Constants.BUILDINGS_COLOR
        };

        [JsonProperty]
        public Guid Id { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public string Identifier { get; private set; }

        [JsonProperty]
        public ObjectDimension Type { get; private set; }

        [JsonProperty]
        public Color Color { get; private set; }

        [JsonProperty]
        public DateTime CreatedAt { get; private set; }

        [JsonProperty]
        public List<ObjectFunctionVariable> Variables { get; private set; }

        [JsonProperty]
        public List<ObjectFunctionCalculation> Calculations { get; private set; }

        /// <summary>
        /// Pairs each compiled expression with its calculation, in Calculations order; the field is
        /// not serialized and is rebuilt in OnDeserialized.
        /// </summary>
        private List<(Expression, ObjectFunctionCalculation)> _compiledCalculations;

        public ObjectFunction(ObjectFunctionV1 v1)
        {
            Id = v1.Id;
            Name = v1.Name;
            Description = v1.Description;
            Identifier = v1.Identifier;
            CreatedAt = v1.CreatedAt;
            Type = ObjectDimensionParser.Parse(v1.Type);
            // FromHtml parses HTML color text such as "#FF0000" or a named color.
            Color = ColorTranslator.FromHtml(v1.Color);
            Variables = v1.Variables.Select(variable => new ObjectFunctionVariable(variable)).ToList();
            Calculations = v1.Calculations.Select(calculation => new ObjectFunctionCalculation(calculation)).ToList();
            _compiledCalculations = Calculations.Select(o => (new Expression(o.Expression), o)).ToList();
        }

        /// <summary>
        /// Building functions take the floor area identifier and area functions take the area
        /// identifier; other types have no area identifier.
        /// </summary>
        public string GetFuncitonAreaIdentifier()
        {
            if (Type == ObjectDimension.Building) return Constants.FLOOR_AREA_CALCULATION_IDENTIFIER;
            if (Type == ObjectDimension.Area) return Constants.AREA_CALCULATION_IDENTIFIER;
            return "";
        }

        /// <summary>
        /// The area argument binds to the function's area identifier, and results come back one per
        /// calculation in Calculations order.
        /// </summary>
        public List<FunctionCalculationResult> Calculate(Dictionary<string, double?> variableValues, double area)
        {
            // ToDictionary throws on a duplicate identifier, which happens before any formula runs
            // and so is not caught by the handler below.
            var defaultVariableValues = Variables.ToDictionary(o => o.Identifier, o => o.DefaultValue);
            return _compiledCalculations.Select(expression =>
            {
                try
                {
                    var missingVariables = new List<string>();

                    foreach (var identifier in expression.Item1.getVariables())
                    {
                        // The area binding wins even if the caller also passes a value under the
                        // same name.
                        if (identifier == GetFuncitonAreaIdentifier())
                        {
                            expression.Item1.Bind(GetFuncitonAreaIdentifier(), area);
                        }
                        else if (variableValues.ContainsKey(identifier) && variableValues[identifier].HasValue)
                        {
                            // Reached only for a non-null caller value; a null entry falls through
                            // to the default, so {h: null} with a default of 3 binds 3.
                            expression.Item1.Bind(identifier, variableValues[identifier]);
                        }
                        else if (defaultVariableValues.ContainsKey(identifier) && defaultVariableValues[identifier].HasValue)
                        {
                            expression.Item1.Bind(identifier, defaultVariableValues[identifier]);
                        }
                        else
                        {
                            // Missing names are collected and reported before evaluation, as a value
                            // bound on an earlier call stays on the reused expression; the catch
                            // turns that into a NaN result.
                            missingVariables.Add(identifier);
                        }
                    }
                    if (missingVariables.Any()) throw new Exception($"Missing value of {string.Join(", ", missingVariables)}");

                    return new FunctionCalculationResult
                    {
                        Expression = expression.Item2,
                        Result = expression.Item1.Eval<double>()
                    };
                }
                catch (Exception e)
                {
                    // Missing names and binding or evaluation errors give NaN for that formula
                    // only; the remaining formulas still run.
                    return new FunctionCalculationResult
                    {
                        Expression = expression.Item2,
                        Result = double.NaN,
                        ErrorMessage = e.Message
                    };
                }
            }).ToList();
        }

        [JsonConstructor]
        private ObjectFunction()
        {
        }

        /// <summary>
        /// Newtonsoft calls this after filling properties; without it the compiled list would be
        /// null and Calculate would fail.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _compiledCalculations = Calculations.Select(o => (new Expression(o.Expression), o)).ToList();
        }

        public bool IsSame(ObjectFunction other)
        {
            // Ignores Id and CreatedAt; variables and calculations are matched regardless of
            // order, and equal counts are required.
            return Name == other.Name &&
                Description == other.Description &&
                Identifier == other.Identifier &&
                Type == other.Type &&
                Color == other.Color &&
                Variables.Count == other.Variables.Count &&
                Calculations.Count == other.Calculations.Count &&
                Variables.All(v => other.Variables.Any(ov => ov.IsSame(v))) &&
                Calculations.All(c => other.Calculations.Any(oc => oc.IsSame(c)));
        }

        public int CompareTo(ObjectFunction other)
        {
            return Compare(this, other);
        }

        /// <summary>
        /// Orders by Type enum value, then by CreatedAt ascending, so among functions of the same
        /// type the older one comes first.
        /// </summary>
        public int Compare(ObjectFunction x, ObjectFunction y)
        {
            if (x.Type == y.Type) return x.CreatedAt.CompareTo(y.CreatedAt);
            return x.Type.CompareTo(y.Type);
        }

        public bool Equals(ObjectFunction other)
        {
            // Identity is Id alone, matching GetHashCode.
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObjectFunction) return Equals((ObjectFunction)obj);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// One named formula whose Expression text ObjectFunction compiles; equality uses Id only.
    /// </summary>
    public class ObjectFunctionCalculation : IEquatable<ObjectFunctionCalculation>
    {
        [JsonProperty]
        public Guid Id { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public string Identifier { get; private set; }

        [JsonProperty]
        public string Expression { get; private set; }

        public ObjectFunctionCalculation(FunctionCalculationV1 v1)
        {
            Id = v1.Id;
            Name = v1.Name;
            Description = v1.Description;
            Identifier = v1.Identifier;
            Expression = v1.Expression;
        }

        [JsonConstructor]
        private ObjectFunctionCalculation()
        {
        }

        public bool IsSame(ObjectFunctionCalculation other)
        {
            // Content comparison that ignores Id.
            return Name == other.Name &&
                Description == other.Description &&
                Identifier == other.Identifier &&
                Expression == other.Expression;
        }

        public bool Equals(ObjectFunctionCalculation other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObjectFunctionCalculation) return Equals((ObjectFunctionCalculation)obj);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// A named input of a function; a null DefaultValue means the value must come from the caller,
    /// or the result is NaN.
    /// </summary>
    public class ObjectFunctionVariable
    {
        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public string Identifier { get; private set; }

        [JsonProperty]
        public double? DefaultValue { get; private set; }

        public ObjectFunctionVariable(FunctionVariableV1 v1)
        {
            Name = v1.Name;
            Description = v1.Description;
            Identifier = v1.Identifier;
            DefaultValue = v1.DefaultValue;
        }

        [JsonConstructor]
        private ObjectFunctionVariable()
        {
        }

        public bool IsSame(ObjectFunctionVariable other)
        {
            // Name is not compared, only identifier, description and default.
            return
                Identifier == other.Identifier &&
                Description == other.Description &&
                DefaultValue == other.DefaultValue;
        }
    }
}
