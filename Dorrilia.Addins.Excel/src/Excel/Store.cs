/*
 * Builds the add-in's process-wide singletons on first use of this class: a Redux store over
 * AppState and a Ninject kernel. The store's initial state comes from running the app reducer with
 * a null state and a null action. Every dispatched action goes through the six middlewares passed
 * here, in their listed order, covering logging, persistence, sheets and import blocks, grids and
 * conflicts. Both properties have public setters, so other code can replace either instance.
 */
using System.Collections.Generic;
using System.Reflection;
using Dorrilia.Addins.Excel.Middlewares;
using Dorrilia.Addins.Excel.Reducers;
using Dorrilia.Addins.Excel.States;
using Dorrilia.Redux;
using Ninject;

namespace Dorrilia.Addins.Excel
{
    public static class Store
    {
        /// <summary>
        /// Filled by the static initializer, so the store is built on first access to any member of
        /// Store.
        /// </summary>
        public static IStore<AppState> Instance { get; set; } = InitStore();

        private static IStore<AppState> InitStore()
            {
            return new Redux.Store<AppState>(Reducers.Reducers.AppReducer,
                                             Reducers.Reducers.AppReducer(null, null),
                                             middlewares: new List<Middleware<AppState>>
                                             { 
                                                 Middlewares.Middlewares.LogActionsMiddleware,
                                                 Middlewares.Middlewares.PersistenceMiddleware,
                                                 Middlewares.Middlewares.SheetMiddleware,
                                                 Import.Middlewares.BlockMiddlewares.BlockMiddleware,
                                                 Import.Middlewares.GridMiddlewares.FillGridMiddleware,
                                                 Import.Middlewares.ConflictMiddlewares.ConflictMiddleware
                                             });
            }

            /// <summary>
            /// Loads modules from the assembly that called InitialiseKernel, which here is the
            /// static initializer of this class.
            /// </summary>
            public static IKernel NinjectKernel { get; set; } = InitialiseKernel();

            private static IKernel InitialiseKernel()
        {
            IKernel kernel = new StandardKernel();
            kernel.Load(Assembly.GetCallingAssembly());
            return kernel;
        }
    }
}
