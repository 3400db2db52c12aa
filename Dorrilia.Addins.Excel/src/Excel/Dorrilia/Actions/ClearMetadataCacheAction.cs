/*
 * Defines an action with no payload, plus a factory for it. Every instance of the action equals
 * any other by type, and the Dorrilia reducer answers it by resetting all cached metadata.
 */
using Dorrilia.Redux;

namespace Dorrilia.Addins.Excel.Dorrilia.Actions {
    public class ClearMetadataCacheAction : IAction {
        public override bool Equals(object obj) {
            return obj != null && GetType() == obj.GetType();
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
    }

    public static class MetadataCacheActions {
        public static ClearMetadataCacheAction ClearMetadataCache() {
            return new ClearMetadataCacheAction();
        }
    }
}
