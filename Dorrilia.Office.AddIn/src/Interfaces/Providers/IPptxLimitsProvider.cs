namespace Dorrilia.Office.Addin.Interfaces.Providers
{
    /// <summary>
    /// Size limits of the PowerPoint add-in (LimitsValueProvider).
    /// </summary>
    public interface IPptxLimitsProvider
    {
        int DimensionMemberLimit { get; }
        int MaxRowLimit { get; }
        int MaxColumnLimit { get; }
    }
}
