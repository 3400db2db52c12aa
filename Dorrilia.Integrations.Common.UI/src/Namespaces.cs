// Namespaces that files import but whose types are not in the tree (nothing from them is used).
namespace Dorrilia.Integrations.Common.UI.Properties { }
namespace Dorrilia.Integrations.Common.UI.Views { }
namespace Dorrilia.Integrations.Common.UI.Messages.MessageSenders { }
