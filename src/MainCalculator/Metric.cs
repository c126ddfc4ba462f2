/*
 * Holds one metric's definition and evaluates it against named variable values. Whether the metric
 * comes from a MetricV1 or from Json deserialization, Expression is compiled into an org.matheval
 * Expression after EncodeMetricExpression rewrites identifier dots and lowercases the text. The
 * DynamicGoal formula is compiled the same way when the goal type is CALCULATED. Calculate and the
 * CALCULATED branch of GetMetricGoal bind every variable of a compiled expression from the
 * dictionary and evaluate it, returning NaN when anything throws. Dictionary keys only match in
 * the same encoded, lowercase form, which GetEncodedMetricExpression produces.
 */
using Chameleon.DataObjects;
using Chameleon.WebAppClient.VersonedDataObjects;
using Newtonsoft.Json;
using org.matheval;
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.UI;
using System.Runtime.Serialization;

namespace Chameleon.MainCalculator
{
    public class Metric
    {
        /// <summary>
        /// Not serialized, so it is rebuilt in the constructor and in OnDeserialized; bindings from
        /// one Calculate call stay on this shared instance until the next call rebinds them.
        /// </summary>
        private Expression _compiledExpression;
        /// <summary>
        /// Stays null unless GoalType is CALCULATED and DynamicGoal is non-empty.
        /// </summary>
        private Expression _compiledGoalExpression;

        [JsonProperty]
        public Guid Id { get; private set; }

        [JsonProperty]
        public string AccountId { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public string Expression { get; private set; }

        [JsonProperty]
        public Color Color { get; private set; }

        [JsonProperty]
        public DateTime CreatedAt { get; private set; }

        [JsonProperty]
        public MetricGoalType GoalType { get; private set; }

        [JsonProperty]
        public MetricGoalCriteriaType? GoalCriteriaType { get; private set; }

        [JsonProperty]
        public double? DefaultGoal { get; private set; }

        [JsonProperty]
        public string DynamicGoal { get; private set; }

        public Metric(MetricV1 v1)
        {
            Id = v1.Id;
            AccountId = v1.AccountId;
            Name = v1.Name;
            Description = v1.Description;
            Expression = v1.Expression;
            DefaultGoal = v1.DefaultGoal;
            DynamicGoal = v1.DynamicGoal;
            CreatedAt = v1.CreatedAt;
            // Parsed from an HTML color string, either hex such as "#FF0000" or a known color
            // name.
            Color = ColorTranslator.FromHtml(v1.Color);

            GoalType = MetricGoalTypeParser.Parse(v1.GoalType);
            // GoalCriteriaType stays null when the source has none.
            if (v1.GoalCriteriaType.HasValue) GoalCriteriaType = MetricGoalCriteriaTypeParser.Parse(v1.GoalCriteriaType.Value);

            // Compiling the encoded text means the variable names reported by getVariables are
            // already in encoded, lowercase form.
            _compiledExpression = new Expression(Metric.EncodeMetricExpression(Expression));
            if (!string.IsNullOrEmpty(DynamicGoal) && GoalType == MetricGoalType.CALCULATED) _compiledGoalExpression = new Expression(Metric.EncodeMetricExpression(DynamicGoal));
        }

        public double Calculate(Dictionary<string, double> metricVariables)
        {
            try
            {
                var variables = _compiledExpression.getVariables();

                foreach (string variable in variables)
                {
                    // A variable missing from the dictionary counts as 0, so a metric that
                    // references an absent identifier still evaluates instead of failing.
                    double variableValue = metricVariables.ContainsKey(variable) ? metricVariables[variable] : 0;
                    _compiledExpression.Bind(variable, variableValue);
                }

                return _compiledExpression.Eval<double>();
            }
            catch (Exception)
            {
                // Any failure during binding or evaluation becomes NaN rather than an exception,
                // including a null dictionary, which makes ContainsKey throw.
                return double.NaN;
            }
        }

        public double? GetMetricGoal(Dictionary<string, double> metricVariables, Guid? sectorId = null)
        {
            if (GoalType == MetricGoalType.NONE)
            {
                return null;
            }
            else if (GoalType == MetricGoalType.CONSTANT)
            {
                // For CONSTANT goals, a per-sector override wins over the project-wide goal, but
                // only when a sector id is given and that sector's current calculation has an
                // entry for this metric's Id.
                if (sectorId.HasValue)
                {

                    var sectorInfo = ChameleonPlugIn.Instance.GetCurrentSectorCalculation(sectorId.Value);
                    if (sectorInfo != null && sectorInfo.MetricsGoalsOverride.ContainsKey(this.Id))
                    {
                        return sectorInfo.MetricsGoalsOverride[this.Id];
                    }
                }

                // Falls back to the project-level goal stored by metric Id, and returns null when
                // none is set.
                var metricsGoals = ChameleonPlugIn.Instance.DocumentSettingsHandler.ProjectSettings.MetricsGoalSetting;

                if (metricsGoals.ContainsKey(Id))
                {
                    return metricsGoals[Id];
                }
                else
                {
                    return null;
                }
            }
            else if (GoalType == MetricGoalType.CALCULATED)
            {
                try
                {
                    // When DynamicGoal was empty, _compiledGoalExpression is null, so this throws
                    // and the catch returns NaN.
                    var variables = _compiledGoalExpression.getVariables();

                    foreach (string variable in variables)
                    {
                        double variableValue = metricVariables.ContainsKey(variable) ? metricVariables[variable] : 0;
                        _compiledGoalExpression.Bind(variable, variableValue);
                    }

                    return _compiledGoalExpression.Eval<double>();
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
            else throw new Exception("Unsuported metric goal type");
        }
        #region static methods

        /// <summary>
        /// The dot is replaced only when an identifier comes right before it and a letter or
        /// underscore right after it, and the whole result is then lowercased. For "Housing.Area *
        /// 2.5", the first dot is replaced and the one in 2.5 is kept, giving "housing" +
        /// EXPRESSION_DOT_EQUIVALENT (lowercased) + "area * 2.5".
        /// </summary>
        public static string EncodeMetricExpression(string expression)
        {
            //dot symbol can not be used as variable in Expression class so want replace with something else (decimal points stay)
            return System.Text.RegularExpressions.Regex.Replace(expression, @"(?<=[A-Za-z_]\w*)\.(?=[A-Za-z_])", Constants.EXPRESSION_DOT_EQUIVALENT).ToLower();
        }

        /// <summary>
        /// Joins the two identifiers with a dot and encodes the result, giving the same name a
        /// compiled metric uses, so it can serve as a key in the dictionary passed to Calculate.
        /// </summary>
        public static string GetEncodedMetricExpression(string functionIdentifier, string calculationIdentifier)
        {
            string expression = $"{functionIdentifier}.{calculationIdentifier}";
            return EncodeMetricExpression(expression);
        }

        #endregion

        /// <summary>
        /// Used by Json.NET, which fills the JsonProperty members through their private setters.
        /// </summary>
        [JsonConstructor]
        private Metric()
        {
        }
        /// <summary>
        /// The compiled expressions are not serialized, so they are recreated here under the same
        /// rule as the constructor.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _compiledExpression = new Expression(Metric.EncodeMetricExpression(Expression));
            if (!string.IsNullOrEmpty(DynamicGoal) && GoalType == MetricGoalType.CALCULATED) _compiledGoalExpression = new Expression(Metric.EncodeMetricExpression(DynamicGoal));
        }

    }
}
