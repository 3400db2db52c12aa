namespace Dorrilia.Office.AddIn.Annotations
{
    /// <summary>
    /// Specifies the condition type for an assertion.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Indicates that the marked parameter should be evaluated to <see langword="true"/>.</summary>
        IS_TRUE = 0,

        /// <summary>Indicates that the marked parameter should be evaluated to <see langword="false"/>.</summary>
        IS_FALSE = 1,
        
        /// <summary>Indicates that the marked parameter should be evaluated to <see langword="null"/> value.</summary>
        IS_NULL = 2,
        
        /// <summary>Indicates that the marked parameter should be evaluated to not null value.</summary>
        IS_NOT_NULL = 3,
    }
}
