using System;

namespace Dorrilia.Addins.Excel.Connection.Wizard.Connect.Actions
{
    /// <summary>
    /// Action for setting the connection name.
    /// </summary>
    public class SetConnectionNameAction : IConnectAction
    {
        public string Name { get; }
        public SetConnectionNameAction(string name) => Name = name;

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        /// <returns>Whether the two objects are equal.</returns>
        public override bool Equals(object obj)
        {
            // Any object of another runtime type, including a subclass, never compares equal, even
            // with the same name.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            // Throws if this action's Name is null, even when the other Name is null too.
            return ((SetConnectionNameAction)obj).Name.Equals(Name);
        }

        /// <summary>
        /// Hashcode for the Action.
        /// </summary>
        /// <returns>The hashcode.</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

    }
}
