namespace Dorrilia.PowerPointAddIn.Ribbon
{
    /// <summary>
    /// Size band of the screen DPI; Default comes after Large.
    /// </summary>
    public enum ScreenDPISpan
    {
        /// <summary>
        /// Small
        /// </summary>
        Small,
        /// <summary>
        /// Medium
        /// </summary>
        Medium,
        /// <summary>
        /// Large
        /// </summary>
        Large,
        /// <summary>
        /// Falls outside the three size bands.
        /// </summary>
        Default
    }
}
