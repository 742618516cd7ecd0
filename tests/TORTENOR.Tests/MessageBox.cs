using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// Test-side stand-in for WPF's MessageBox: records what the user would be told.
    /// </summary>
    public static class MessageBox
    {
        public static readonly List<string> Shown = new List<string>();

        public static void Show(string text)
        {
            Shown.Add(text);
        }
    }
}
