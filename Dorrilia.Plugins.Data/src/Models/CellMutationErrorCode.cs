namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Cell Mutation Error Codes.
    /// </summary>
    public enum CellMutationErrorCode
    {
        /// <summary>
        /// Not specified
        /// </summary>
        NotSpecified = 0,
        /// <summary>
        /// Invisible cell
        /// </summary>
        InvisibleCell = 600,
        /// <summary>
        /// Read-only cell
        /// </summary>
        ReadOnlyCell = 601,
        /// <summary>
        /// Invalid cell
        /// </summary>
        InvalidCell = 602,
        /// <summary>
        /// Unsupported value type
        /// </summary>
        UnsupportedValueType = 603,
        /// <summary>
        /// Unrecognised value type
        /// </summary>
        UnrecognisedValueType = 604,
        /// <summary>
        /// Value mismatch
        /// </summary>
        ValueMismatch = 605,
        /// <summary>
        /// Entity type mismatch
        /// </summary>
        EntityTypeMismatch = 606,
        /// <summary>
        /// Value type mismatch
        /// </summary>
        ValueTypeMismatch = 607,
        /// <summary>
        /// Unrecognised current member name
        /// </summary>
        UnrecognisedCurrentMemberName = 608,
        /// <summary>
        /// Unrecognised member name
        /// </summary>
        UnrecognisedMemberName = 609,
        /// <summary>
        /// Unknown.
        /// </summary>
        UnknownErrorType = 999,
        /// <summary>
        /// Cell value not changed (reported as a warning)
        /// </summary>
        CellValueNotChanged = 610,
    }
}
