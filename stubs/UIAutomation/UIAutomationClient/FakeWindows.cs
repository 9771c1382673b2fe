// Stands in for the desktop's windows: reads the fake window trees, by window handle, from a text file.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Windows.Automation
{
    /// <summary>
    /// The file is named by the FAKE_WINDOWS environment variable, else fake-windows.txt in the current
    /// directory. A line without indentation starts a window: its handle, decimal or 0x-hex. Each
    /// indented line is an element, a child of the nearest line above with less indentation:
    /// "ControlType[ name][ = value]", e.g. "Edit = song.mp3". Empty lines and lines starting with '#'
    /// are skipped.
    /// </summary>
    internal static class FakeWindows
    {
        public static AutomationElement Find(IntPtr hwnd)
        {
            var path = Environment.GetEnvironmentVariable("FAKE_WINDOWS") ?? "fake-windows.txt";
            if (!File.Exists(path)) return null;

            AutomationElement window = null;
            var parents = new Stack<KeyValuePair<int, AutomationElement>>();
            foreach (var line in File.ReadAllLines(path))
            {
                var text = line.Trim();
                if (text.Length == 0 || text.StartsWith("#")) continue;

                var indent = line.Length - line.TrimStart().Length;
                if (indent == 0)
                {
                    if (window != null) return window;
                    if (ParseHandle(text) == hwnd.ToInt64())
                        window = new AutomationElement(ControlType.Window, null, null);
                    parents.Clear();
                    parents.Push(new KeyValuePair<int, AutomationElement>(0, window));
                    continue;
                }
                if (window == null) continue;

                while (parents.Peek().Key >= indent) parents.Pop();
                var element = ParseElement(text);
                parents.Peek().Value.Children.Add(element);
                parents.Push(new KeyValuePair<int, AutomationElement>(indent, element));
            }
            return window;
        }

        private static long ParseHandle(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? long.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : long.Parse(text, CultureInfo.InvariantCulture);
        }

        private static AutomationElement ParseElement(string text)
        {
            string value = null;
            var equals = text.IndexOf(" = ", StringComparison.Ordinal);
            if (equals >= 0)
            {
                value = text.Substring(equals + 3);
                text = text.Substring(0, equals);
            }

            var space = text.IndexOf(' ');
            var typeName = space < 0 ? text : text.Substring(0, space);
            var name = space < 0 ? null : text.Substring(space + 1).Trim();
            var field = typeof(ControlType).GetField(typeName);
            if (field == null)
                throw new FormatException("Unknown control type " + typeName);
            return new AutomationElement((ControlType)field.GetValue(null), name, value);
        }
    }
}
