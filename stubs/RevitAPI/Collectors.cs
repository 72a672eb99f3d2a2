/*
 * Stand-in for Revit's element collector and filters. Each filter method narrows the collector
 * itself (and returns it), so filters applied earlier still hold for later calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        readonly Document document;
        readonly List<Func<Element, bool>> filters = new List<Func<Element, bool>>();

        public FilteredElementCollector(Document document) { this.document = document; }

        FilteredElementCollector Narrow(Func<Element, bool> filter)
        {
            filters.Add(filter);
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Narrow(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Narrow(e => e.Category == category);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Narrow(filter.Passes);

        public IList<Element> ToElements() => this.ToList();

        /// <summary>
        /// Enumerating a collector with no filter applied yields every element of the document
        /// here, while Revit throws until at least one filter has been applied.
        /// </summary>
        public IEnumerator<Element> GetEnumerator() => document.Elements.Where(e => filters.All(f => f(e))).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        readonly ICollection<BuiltInCategory> categories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) { this.categories = categories; }
        internal override bool Passes(Element element) => element.Category is BuiltInCategory c && categories.Contains(c);
    }

    public class ElementParameterFilter : ElementFilter
    {
        readonly FilterRule rule;
        public ElementParameterFilter(FilterRule rule) { this.rule = rule; }
        internal override bool Passes(Element element) => rule.Passes(element);
    }

    public abstract class FilterRule
    {
        internal abstract bool Passes(Element element);
    }

    public abstract class FilterValueRule : FilterRule { }

    public class FilterStringRule : FilterValueRule
    {
        readonly FilterableValueProvider valueProvider;
        readonly FilterStringRuleEvaluator evaluator;
        readonly string ruleString;
        readonly bool caseSensitive;

        public FilterStringRule(FilterableValueProvider valueProvider, FilterStringRuleEvaluator evaluator, string ruleString, bool caseSensitive)
        {
            this.valueProvider = valueProvider; this.evaluator = evaluator; this.ruleString = ruleString; this.caseSensitive = caseSensitive;
        }

        internal override bool Passes(Element element)
        {
            string value = valueProvider.StringValue(element);
            return value != null && evaluator.Evaluate(value, ruleString, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
        }
    }

    public abstract class FilterableValueProvider
    {
        internal abstract string StringValue(Element element);
    }

    /// <summary>Provides the value of the built-in parameter whose id it is given.</summary>
    public class ParameterValueProvider : FilterableValueProvider
    {
        readonly ElementId parameter;
        public ParameterValueProvider(ElementId parameter) { this.parameter = parameter; }
        /// <summary>
        /// Only the element's built-in parameters (and the type name) are read here, by casting the
        /// id to BuiltInParameter; Revit's provider also accepts the id of a shared or project
        /// parameter.
        /// </summary>
        internal override string StringValue(Element element) => element.get_Parameter((BuiltInParameter)parameter.IntegerValue)?.AsString();
    }

    public abstract class FilterStringRuleEvaluator
    {
        internal abstract bool Evaluate(string value, string rule, StringComparison comparison);
    }

    public class FilterStringEquals : FilterStringRuleEvaluator
    {
        internal override bool Evaluate(string value, string rule, StringComparison comparison) => string.Equals(value, rule, comparison);
    }
}
