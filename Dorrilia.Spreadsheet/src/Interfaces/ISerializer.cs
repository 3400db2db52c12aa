namespace Dorrilia.Spreadsheet.Interfaces
{
    /// <summary>
    /// This interface defines the mandatory signature for a serializer class.
    /// </summary>
    public interface ISerializer<T>
    {
        /// <summary>
        /// Serialize the value to a string.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        string Serialize(T value);

        /// <summary>
        /// Revert the serialized value to it's original type.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        T Deserialize(object value);
    }
}
