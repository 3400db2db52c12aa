/*
 * Hands out nine repositories, one per kind of model data from cell data to views, through
 * parameterless Fetch methods.
 */
using Dorrilia.Plugins.Data.Repositories;

namespace Dorrilia.Plugins.Excel.GUI.Data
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
