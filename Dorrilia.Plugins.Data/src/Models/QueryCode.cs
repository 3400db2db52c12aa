namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Status codes for a query. Values other than zero mean the query did not succeed.
    /// </summary>
    public enum QueryCode
    {
        Success = 0,
        /// <summary>
        /// Members after this one are numbered implicitly: Timeout is 101 and QueryMalformed is
        /// 108.
        /// </summary>
        Failure = 100,
        Timeout,
        QueryInvalid,
        MetadataStale,
        ResourceNotRecognised,
        ModelUnavailable,
        QueryCancelled,
        QueryInProgress,
        QueryMalformed,
        /// <summary>
        /// Polling waits while a query is in progress.
        /// </summary>
        Waiting = QueryInProgress,
        /// <summary>
        /// Numbering restarts here, so DataStale is 203 and AccessDenied is 204. Inserting a member
        /// earlier in the list would shift these values.
        /// </summary>
        MutationInvalid = 202,
        DataStale,
        AccessDenied,
        /// <summary>
        /// Not all results are ready; status messages say why.
        /// </summary>
        PartiallyCompleted = 109,
        /// <summary>
        /// A write-back finished and its per-cell errors can be read.
        /// </summary>
        MutationResultAvailable = 205,
        QueryOk = Success,
        /// <summary>
        /// A metadata refresh that ran out of time still counts as done.
        /// </summary>
        ModuleTimedOut = Timeout
    }
}
