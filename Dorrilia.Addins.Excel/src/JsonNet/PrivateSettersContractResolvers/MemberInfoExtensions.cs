using System.Reflection;

namespace JsonNet.PrivateSettersContractResolvers
{
    internal static class MemberInfoExtensions
    {
        /// <summary>
        /// Determines whether the specified member is a property with setter.
        /// </summary>
        /// <param name="member">The member.</param>
        /// <returns>
        ///   <c>true</c> if the specified member is property with setter; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsPropertyWithSetter(this MemberInfo member)
        {
            // Passing true to GetSetMethod also finds non-public setters; a non-property member
            // yields null and so returns false.
            return ((member as PropertyInfo)?.GetSetMethod(true) != null);
        }
    }
}
