// Stands in for System.Windows.Automation.Condition, PropertyCondition and AndCondition (UIAutomationClient).
using System.Linq;

namespace System.Windows.Automation
{
    /// <summary>
    /// A null property is accepted here, unlike UIAutomationClient, which throws.
    /// </summary>
    public abstract class Condition
    {
        internal abstract bool Matches(AutomationElement element);
    }

    public class PropertyCondition : Condition
    {
        private readonly AutomationProperty property;
        private readonly object value;

        public PropertyCondition(AutomationProperty property, object value)
        {
            this.property = property;
            this.value = value;
        }

        internal override bool Matches(AutomationElement element)
        {
            return Equals(element.GetCurrentPropertyValue(property), value);
        }
    }

    public class AndCondition : Condition
    {
        private readonly Condition[] conditions;

        public AndCondition(params Condition[] conditions)
        {
            this.conditions = conditions;
        }

        internal override bool Matches(AutomationElement element)
        {
            return conditions.All(c => c.Matches(element));
        }
    }
}
