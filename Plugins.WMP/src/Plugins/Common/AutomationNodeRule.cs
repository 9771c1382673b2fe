using System.Windows.Automation;

namespace Plugins.Common
{
    /// <summary>
    /// One step of an AutomationPath: an element of the given control type and, when a name is
    /// given, of that name.
    /// </summary>
    public class AutomationNodeRule
    {
        private readonly ControlType controlType;
        private readonly string name;

        public AutomationNodeRule(ControlType controlType, string name)
        {
            this.controlType = controlType;
            this.name = name;
        }

        public Condition GetCondition()
        {
            var condition = new PropertyCondition(AutomationElement.ControlTypeProperty, controlType);
            if (name == null)
                return condition;

            return new AndCondition(condition, new PropertyCondition(AutomationElement.NameProperty, name));
        }
    }
}
