// Stands in for System.Windows.Automation.TreeScope (UIAutomationTypes).
namespace System.Windows.Automation
{
    [Flags]
    public enum TreeScope
    {
        Element = 1,
        Children = 2,
        Descendants = 4,
        Subtree = Element | Children | Descendants
    }
}
