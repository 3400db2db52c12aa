/*
 * Ribbon message to open a URI held as a plain string. Unlike Uri, its friendly message can be
 * reassigned after construction.
 */
using System;
using Dorrilia.Plugins.Excel.GUI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Messages
{
    public class OpenUriMessage : IRibbonMessage
    {
        public OpenUriMessage(string uri, string friendlyMessage)
        {
            Uri = uri;
            FriendlyMessage = friendlyMessage;
        }

        public string FriendlyMessage { get; set; }
        public string Uri { get; }
    }
}
