namespace Dorrilia.PowerPointAddIn
{
    /// <summary>Base of the add-in's ribbon: the host asks it for the ribbon XML (IRibbonExtensibility.GetCustomUI).</summary>
    public abstract class DorriliaRibbon
    {
        public abstract string GetCustomUI(string ribbonID);
    }
}
