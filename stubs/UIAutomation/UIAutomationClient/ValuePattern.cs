// Stands in for System.Windows.Automation.ValuePattern (UIAutomationClient).
namespace System.Windows.Automation
{
    /// <summary>
    /// Unlike UIAutomationClient, this stub has no IsReadOnly or Cached.
    /// </summary>
    public class ValuePattern
    {
        public static readonly AutomationPattern Pattern = ValuePatternIdentifiers.Pattern;

        private readonly AutomationElement element;

        internal ValuePattern(AutomationElement element)
        {
            this.element = element;
        }

        public ValuePatternInformation Current
        {
            get { return new ValuePatternInformation(element); }
        }

        public struct ValuePatternInformation
        {
            private readonly AutomationElement element;

            internal ValuePatternInformation(AutomationElement element)
            {
                this.element = element;
            }

            public string Value
            {
                get { return element.Value; }
            }
        }
    }
}
