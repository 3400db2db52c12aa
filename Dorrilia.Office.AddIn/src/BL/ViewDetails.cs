/*
 * Holds the ids and display names of a customer, model, module, view and view sheet, plus a
 * remapping tag and a view GUID.
 */
using System;

namespace Dorrilia.Office.AddIn.BL
{
    public class ViewDetails : IEquatable<ViewDetails>
    {
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public string ModelId { get; set; }
        public string ModelName { get; set; }
        public string ModuleId { get; set; }
        public string ModuleName { get; set; }
        public string ViewId { get; set; }
        public string ViewName { get; set; }
        public string ViewSheetId { get; set; }
        public string ViewSheetName { get; set; }
        public string ViewSheet { get; set; }
        public bool IsTaggedForRemapping { get; set; }
        public string ViewGuid { get; set; }

        /// <summary>
        /// Equality rests only on CustomerId, ModelId, ModuleId and ViewId, each compared ordinally
        /// by the static string.Equals, where two nulls count as equal; names, sheet fields, the
        /// remapping tag and ViewGuid are ignored.
        /// </summary>
        public bool Equals(ViewDetails other)
        {
            if (other == null)
                return false;

            return (string.Equals(CustomerId, other.CustomerId) && string.Equals(ModelId, other.ModelId) && string.Equals(ModuleId, other.ModuleId) && string.Equals(ViewId, other.ViewId));
        }
    }
}
