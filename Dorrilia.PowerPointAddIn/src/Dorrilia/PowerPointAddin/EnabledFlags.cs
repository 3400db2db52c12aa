using System;

namespace Dorrilia.PowerPointAddIn
{
    /// <summary>
    /// Bit flags for when a ribbon component is shown; Visible is zero, so it cannot be tested with
    /// HasFlag.
    /// </summary>
    public enum VisibleFlags : int
    {
        /// <summary>
        /// Component is visible
        /// </summary>
        Visible = 0,
        /// <summary>
        ///Component is always hidden
        /// </summary>
        Hidden = 1,
        /// <summary>
        /// No User flag
        /// </summary>
        NoUser = 2,
        /// <summary>
        /// Has User
        /// </summary>
        HasUser = 4,
        /// <summary>
        /// Has Slide
        /// </summary>
        HasSlide = 8,
        /// <summary>
        /// Has Component
        /// </summary>
        HasComponent = 16,
        /// <summary>
        /// Has Active Slide
        /// </summary>
        HasActiveSlide = 32,
        /// <summary>
        /// Has Active Component
        /// </summary>
        HasActiveComponent = 64,
        /// <summary>
        /// Editable Style Selected
        /// </summary>
        EditableStyleSelected = 128,
        /// <summary>
        /// Developer Mode is Enabled
        /// </summary>
        DeveloperMode = 256,
        Custom1 = 512
    }


    /// <summary>
    /// Bit flags for when a ribbon component is enabled; values are shifted one bit below
    /// VisibleFlags, so the two cannot be cast into each other.
    /// </summary>
    public enum EnabledFlags : int
    {
        /// <summary>
        /// No Flags
        /// </summary>
        None = 0,
        /// <summary>
        /// No User
        /// </summary>
        NoUser = 1,
        /// <summary>
        /// Has User
        /// </summary>
        HasUser = 2,
        /// <summary>
        /// Has Slide
        /// </summary>
        HasSlide = 4,
        /// <summary>
        /// Has Component
        /// </summary>
        HasComponent = 8,
        /// <summary>
        /// Has Active Slide
        /// </summary>
        HasActiveSlide = 16,
        /// <summary>
        /// Has Active Component
        /// </summary>
        HasActiveComponent = 32,
        /// <summary>
        /// Editable Style Selected
        /// </summary>
        EditableStyleSelected = 64,
        /// <summary>
        /// Developer Mode is Enabled
        /// </summary>
        DeveloperMode = 128,
        HasConnection = 256,
        HasActiveConnection = 512
    }
}
