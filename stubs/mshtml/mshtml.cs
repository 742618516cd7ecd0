// Stand-in for the browser's COM document interfaces (mshtml), which no package registry serves.
// Plain interfaces with only the members General_Info calls; nothing here implements them.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLStyleSheetsCollection styleSheets { get; }
        IHTMLStyleSheet createStyleSheet(string href, int index);
        bool execCommand(string command, bool showUI, object value);
    }

    public interface IHTMLStyleSheetsCollection
    {
        int length { get; }
    }

    public interface IHTMLStyleSheet
    {
        string cssText { get; set; }
    }
}
