namespace Dorrilia.Redux.Utils
{
    public static class Dynamic
    {
        /// <summary>
        /// A helper to get a nested property from a dynamic object without relying on there being a public type definition
        /// or runtime checking presence of keys or properties that we are using
        /// </summary>
        public static dynamic DynamicProperty(dynamic obj, string prop)
        {
            // Returns null for a null object or a missing public instance property.
            if (!(obj != null && obj.GetType().GetProperty(prop) != null)) return null;
            // Reads the property through reflection on the runtime type.
            return obj.GetType().GetProperty(prop).GetValue(obj, null);
        }
    }
}
