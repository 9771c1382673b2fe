// Stands in for System.Windows.Automation.ElementNotAvailableException (UIAutomationTypes).
namespace System.Windows.Automation
{
    /// <summary>
    /// Only the message constructor exists here.
    /// </summary>
    public class ElementNotAvailableException : SystemException
    {
        public ElementNotAvailableException(string message) : base(message)
        {
        }
    }
}
