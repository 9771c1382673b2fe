using System;
using System.Windows.Automation;

namespace Plugins.Common
{
    /// <summary>
    /// Walks a window's automation tree from its handle, one node rule at a time, each among the
    /// children of the previous node (or among all its descendants), and reads the last node's text.
    /// </summary>
    public class AutomationPath
    {
        private readonly AutomationNodeRule[] nodes;
        private readonly TreeScope scope;

        public AutomationPath(AutomationNodeRule[] nodes, bool searchDescendants)
        {
            this.nodes = nodes;
            scope = searchDescendants ? TreeScope.Descendants : TreeScope.Children;
        }

        /// <summary>
        /// The last node's value, else its name; null when the window or a node is not found or has no text.
        /// </summary>
        public string GetText(IntPtr windowHandle)
        {
            try
            {
                var element = AutomationElement.FromHandle(windowHandle);
                foreach (var node in nodes)
                {
                    element = element.FindFirst(scope, node.GetCondition());
                    if (element == null)
                        return null;
                }

                object pattern;
                var text = element.TryGetCurrentPattern(ValuePattern.Pattern, out pattern)
                    ? ((ValuePattern)pattern).Current.Value
                    : element.Current.Name;
                return text == "" ? null : text;
            }
            catch (ElementNotAvailableException)
            {
                return null;
            }
        }
    }
}
