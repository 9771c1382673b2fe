// Stands in for System.Windows.Automation.AutomationElement (UIAutomationClient), over the fake window trees.
using System.Collections.Generic;

namespace System.Windows.Automation
{
    public sealed class AutomationElement
    {
        public static readonly AutomationProperty ControlTypeProperty = AutomationElementIdentifiers.ControlTypeProperty;
        public static readonly AutomationProperty NameProperty = AutomationElementIdentifiers.NameProperty;

        internal readonly List<AutomationElement> Children = new List<AutomationElement>();
        internal readonly ControlType ControlType;
        internal readonly string Name;
        internal readonly string Value;

        internal AutomationElement(ControlType controlType, string name, string value)
        {
            ControlType = controlType;
            Name = name;
            Value = value;
        }

        public AutomationElementInformation Current
        {
            get { return new AutomationElementInformation(this); }
        }

        public static AutomationElement FromHandle(IntPtr hwnd)
        {
            var element = FakeWindows.Find(hwnd);
            if (element == null)
                throw new ElementNotAvailableException("No window with handle " + hwnd);
            return element;
        }

        /// <summary>
        /// Any scope but Descendants searches children only; UI Automation's Element and Subtree
        /// scopes also test the element itself.
        /// </summary>
        public AutomationElement FindFirst(TreeScope scope, Condition condition)
        {
            foreach (var child in Children)
            {
                if (condition.Matches(child))
                    return child;

                if (scope == TreeScope.Descendants)
                {
                    var found = child.FindFirst(scope, condition);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        public object GetCurrentPropertyValue(AutomationProperty property)
        {
            if (property == ControlTypeProperty) return ControlType;
            if (property == NameProperty) return Name ?? "";
            throw new ArgumentException("Unsupported property " + property.ProgrammaticName);
        }

        public bool TryGetCurrentPattern(AutomationPattern pattern, out object patternObject)
        {
            patternObject = pattern == ValuePattern.Pattern && Value != null ? new ValuePattern(this) : null;
            return patternObject != null;
        }

        public struct AutomationElementInformation
        {
            private readonly AutomationElement element;

            internal AutomationElementInformation(AutomationElement element)
            {
                this.element = element;
            }

            public string Name
            {
                get { return element.Name ?? ""; }
            }
        }
    }
}
