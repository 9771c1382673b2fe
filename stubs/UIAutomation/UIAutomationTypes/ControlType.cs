// Stands in for System.Windows.Automation.ControlType (UIAutomationTypes).
namespace System.Windows.Automation
{
    /// <summary>
    /// Only five of the library's control types exist here.
    /// </summary>
    public class ControlType : AutomationIdentifier
    {
        public static readonly ControlType Custom = new ControlType("ControlType.Custom");
        public static readonly ControlType Edit = new ControlType("ControlType.Edit");
        public static readonly ControlType Group = new ControlType("ControlType.Group");
        public static readonly ControlType Pane = new ControlType("ControlType.Pane");
        public static readonly ControlType Window = new ControlType("ControlType.Window");

        private ControlType(string programmaticName) : base(programmaticName)
        {
        }
    }
}
