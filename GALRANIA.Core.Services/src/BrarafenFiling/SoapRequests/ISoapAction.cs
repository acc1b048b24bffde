/*
 * Describes one service operation: its name, optional flat parameters, SOAP action URL, and the
 * XML fragment that becomes the envelope body.
 */
using System.Collections.Generic;

namespace GALRANIA.Core.Services.BrarafenFiling.SoapRequests
{
    public interface ISoapAction
    {
        string ActionName { get; }
        Dictionary<string, string> Parameters { get; }
        string SoapActionUrl { get; }

        string GetActionXml();
    }
}
