using System.Collections.Generic;

namespace Quatavio.Service.Client.BModel
{
    /// <summary>
    /// A module; LineItems is filled only when the module is read with its line items.
    /// </summary>
    public class Module
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public List<LineItem> LineItems { get; set; }

        public int LineItemCount { get; set; }

        public long CellCount { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
