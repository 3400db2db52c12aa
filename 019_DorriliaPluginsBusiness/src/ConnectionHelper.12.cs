using System.Collections.Generic;
using System.Linq;
using Dorrilia.Plugins.Data.Models;

namespace Dorrilia.Plugins.Business
{
    public static partial class ConnectionHelper
    {
        /// <summary>
        /// Adds the member to the flat list, then its children (members of <paramref name="remaining"/> whose ParentID is its ID,
        /// in list order) depth first; every member added is taken out of <paramref name="remaining"/>.
        /// </summary>
        private static void FlattenHierarchialChildren(IDimensionMetaData member, List<IDimensionMetaData> remaining, List<IDimensionMetaData> flatList)
        {
            flatList.Add(member);
            var children = remaining.Where(x => x.ParentID == member.ID).ToList();
            remaining.RemoveAll(x => x.ParentID == member.ID);
            children.ForEach(x => FlattenHierarchialChildren(x, remaining, flatList));
        }
    }
}
