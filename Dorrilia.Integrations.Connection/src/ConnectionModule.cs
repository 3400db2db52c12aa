/*
 * Registers Ninject bindings that map each connection serialization, factory, upgrade and version
 * interface to one concrete class. Resolving any of these interfaces through a kernel that loads
 * this module returns that class. The bindings form groups: legacy-format deserializers, V1_0
 * serializers, factories and upgraders, and then the current-version proxies, version detection
 * and a general workbook upgrader. No scope is set, so Ninject's default transient scope creates a
 * new instance on each resolution.
 */
namespace Dorrilia.Integrations.Connection
{
    using Interfaces;
    using Interfaces.Legacy;
    using Interfaces.V1_0;
    using Classes;
    using Classes.Legacy;
    using Classes.V1_0;
    using Ninject.Modules;

    public class ConnectionModule : NinjectModule
    {
        public override void Load()
        {
            // Only deserializers are bound for the legacy format, and no legacy serializer is
            // registered here.
            this.Bind<ILardValuesDeserializer_Legacy>().To<LardValuesDeserializer_Legacy>();
            this.Bind<IConnectedWorksheetDeserializer_Legacy>().To<ConnectedWorksheetDeserializer_Legacy>();
            this.Bind<IConnectedWorkbookDeserializer_Legacy>().To<ConnectedWorkbookDeserializer_Legacy>();

            this.Bind<ILardValuesSerializerDeserializer_V1_0>().To<LardValuesSerializerDeserializer_V1_0>();
            this.Bind<IConnectedWorksheetSerializer_V1_0>().To<ConnectedWorksheetSerializer_V1_0>();
            // One class serves both workbook interfaces, but with the transient scope each
            // interface still resolves to its own instance.
            this.Bind<IConnectedWorkbookDeserializer_V1_0, IConnectedWorkbookSerializer_V1_0>().To<ConnectedWorkbookSerializerDeserializer_V1_0>();

            this.Bind<IDorriliaConnectionDataFactory_V1_0>().To<DorriliaConnectionDataFactory_V1_0>();
            this.Bind<IMultiSheetGroupingFactory_V1_0>().To<MultiSheetGroupingFactory_V1_0>();
            this.Bind<IWorkbookSettingsFactory_V1_0>().To<WorkbookSettingsFactory_V1_0>();
            this.Bind<ISheetMetadataFactory_V1_0>().To<SheetMetadataFactory_V1_0>();
            this.Bind<ILardValuesFactory_V1_0>().To<LardValuesFactory_V1_0>();
            this.Bind<IConnectedWorksheetFactory_V1_0>().To<ConnectedWorksheetFactory_V1_0>();
            this.Bind<IConnectedWorkbookFactory_V1_0>().To<ConnectedWorkbookFactory_V1_0>();

            this.Bind<IConnectedWorksheetUpgrader_V1_0>().To<ConnectedWorksheetUpgrader_V1_0>();
            this.Bind<IConnectedWorkbookUpgrader_V1_0>().To<ConnectedWorkbookUpgrader_V1_0>();

            this.Bind<ICurrentConnectedWorkbookSerializerProxy>().To<CurrentConnectedWorkbookSerializerProxy>();
            this.Bind<ICurrentConnectedWorksheetSerializerProxy>().To<CurrentConnectedWorksheetSerializerProxy>();
            this.Bind<ICurrentConnectedWorkbookFactoryProxy>().To<CurrentConnectedWorkbookFactoryProxy>();
            this.Bind<ICurrentConnectedWorksheetFactoryProxy>().To<CurrentConnectedWorksheetFactoryProxy>();

            this.Bind<ICurrentConnectionVersionProvider>().To<CurrentConnectionVersionProvider>();
            this.Bind<IWorkbookVersionDetector>().To<WorkbookVersionDetector>();

            // This upgrader interface has no version suffix and is bound apart from the V1_0
            // upgraders above.
            this.Bind<IConnectedWorkbookUpgrader>().To<ConnectedWorkbookUpgrader>();
        }
    }
}
