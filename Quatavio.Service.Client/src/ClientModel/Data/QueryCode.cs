namespace Quatavio.Service.Client.ClientModel.Data
{
    /// <summary>
    /// The numbers are fixed codes: 0 is success, the 100s are query outcomes and the 200s are
    /// mutation outcomes, so existing values must not be renumbered.
    /// </summary>
    public enum QueryCode
    {
        Success = 0, // Query completed successfully.

        Failure = 100, // Reason for failure is unknown (e.g. some other error that isn't covered by anything else in this enumeration)

        Timeout = 101, // The query timed out

        QueryInvalid = 102, // The query was considered to be invalid by the API
        MetadataStale = 103, // The query failed due to model metadata being considered stale.
        ResourceNotRecognised = 104, // The query failed due to the one of the provided resources (e.g. workspace id, model id etc) not being recognised.
        ModelUnavailable = 105, // The query failed due to the specified model not being currently available.
        QueryCancelled = 106, // The query was cancelled ahead of execution. All further subqueries will be cancelled
        /// <summary>
        /// QueryInProgress is not a final result; the result should be fetched again with the same
        /// query id.
        /// </summary>
        QueryInProgress = 107, // The query has been sent for execution and is now in progress and a result is pending

        /// <summary>
        /// The 200s have no 200 or 201; their last digit lines up with the 100s codes, so 102 and
        /// 202 both mean invalid input, and 103 and 203 both mean stale data.
        /// </summary>
        MutationInvalid = 202, // The mutation was considered to be invalid by the target system
        DataStale = 203, // The mutation failed to execute as the data it relates to has changed since installed or last updated. 

        AccessDenied = 204, // The mutation failed as the client does not have permission to complete the intended action
    }
}
