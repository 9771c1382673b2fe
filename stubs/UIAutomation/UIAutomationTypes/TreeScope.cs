// Stands in for System.Windows.Automation.TreeScope (UIAutomationTypes).
namespace System.Windows.Automation
{
    [Flags]
    public enum TreeScope
    {
        Children = 2,
        Descendants = 4
    }
}
