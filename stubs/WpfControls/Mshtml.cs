// Stand-in for the MSHTML interop's HTMLDocument (the Internet Explorer document of a WPF WebBrowser): the members the
// code reads. The project embeds its own mshtml.IHTMLElement.
using System.Collections;

namespace mshtml
{
    public interface HTMLDocument
    {
        IEnumerable getElementsByTagName(string v);

        string cookie { get; set; }
    }
}
