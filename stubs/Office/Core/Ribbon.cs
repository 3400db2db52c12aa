// Stand-in for office.dll's ribbon entry point (Microsoft.Office.Core.IRibbonExtensibility): the host asks the add-in for its ribbon XML.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }
}
