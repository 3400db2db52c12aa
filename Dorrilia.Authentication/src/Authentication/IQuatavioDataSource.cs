/*
 * One source that hands out a repository for each kind of data (cells, dimensions, dimension
 * members, line items, models, modules, users, workspaces and views), so callers get all of them
 * from one place.
 */
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Authentication
{
    public interface IQuatavioDataSource
    {
        ICellDataRepository FetchCellDataRepository();
        IDimensionMemberRepository FetchDimensionMemberRepository();
        IDimensionRepository FetchDimensionRepository();
        ILineItemRepository FetchLineItemRepository();
        IModelRepository FetchModelRepository();
        IModuleRepository FetchModuleRepository();
        IUserRepository FetchUserRepository();
        IWorkspaceRepository FetchWorkspaceRepository();
        IViewRepository FetchViewRepository();
    }
}
