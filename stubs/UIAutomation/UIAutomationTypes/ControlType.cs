// Stands in for System.Windows.Automation.ControlType (UIAutomationTypes).
namespace System.Windows.Automation
{
    public class ControlType : AutomationIdentifier
    {
        public static readonly ControlType Custom = new ControlType(50025, "ControlType.Custom");
        public static readonly ControlType Edit = new ControlType(50004, "ControlType.Edit");
        public static readonly ControlType Group = new ControlType(50026, "ControlType.Group");
        public static readonly ControlType Pane = new ControlType(50033, "ControlType.Pane");
        public static readonly ControlType Window = new ControlType(50032, "ControlType.Window");

        private ControlType(int id, string programmaticName) : base(id, programmaticName)
        {
        }
    }
}
