/*
 * Adds BindTo extension methods that turn each raw repository interface into its bound wrapper, so
 * a call such as repo.BindTo(connection).Read(...) needs no identifiers. Each repository type has
 * two overloads: one takes the workspace, model and module IDs directly, and the other reads them
 * from a DorriliaConnection.
 */
using Dorrilia.Plugins.Data.Repositories;
using System;

namespace Dorrilia.Plugins.Business.BoundRepositories
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public static class Extensions
    {

        public static BoundDimensionRepository BindTo(this IDimensionRepository dimensionMemberRepo, Guid workspaceID, Guid modelID, long moduleID)
        {
            return new BoundDimensionRepository(dimensionMemberRepo, workspaceID, modelID, moduleID);
        }

        public static BoundDimensionMemberRepository BindTo(this IDimensionMemberRepository dimensionMemberRepo, Guid workspaceID, Guid modelID, long moduleID)
        {
            return new BoundDimensionMemberRepository(dimensionMemberRepo, workspaceID, modelID, moduleID);
        }

        public static BoundCellDataRepository BindTo(this ICellDataRepository cellDataRepository, Guid workspaceID, Guid modelID, long moduleID)
        {
            return new BoundCellDataRepository(cellDataRepository, workspaceID, modelID, moduleID);
        }

        public static BoundLineItemRepository BindTo(this ILineItemRepository lineItemRepository, Guid workspaceID, Guid modelID, long moduleID)
        {
            return new BoundLineItemRepository(lineItemRepository, workspaceID, modelID, moduleID);
        }

        /// <summary>
        /// Reads WorkspaceID, ModelID and ModuleID once, when binding. The wrapper keeps those
        /// values even if the connection later changes, and a null connection throws a
        /// NullReferenceException here.
        /// </summary>
        public static BoundDimensionRepository BindTo(this IDimensionRepository dimensionMemberRepo,
            DorriliaConnection connection)
        {
            return new BoundDimensionRepository(dimensionMemberRepo, connection.WorkspaceID,
                connection.ModelID, connection.ModuleID);
        }

        public static BoundDimensionMemberRepository BindTo(this IDimensionMemberRepository dimensionMemberRepo,
            DorriliaConnection connection)
        {
            return new BoundDimensionMemberRepository(dimensionMemberRepo, connection.WorkspaceID,
                connection.ModelID, connection.ModuleID);
        }

        public static BoundCellDataRepository BindTo(this ICellDataRepository cellDataRepository,
            DorriliaConnection connection)
        {
            return new BoundCellDataRepository(cellDataRepository, connection.WorkspaceID,
                connection.ModelID, connection.ModuleID);
        }

        public static BoundLineItemRepository BindTo(this ILineItemRepository lineItemRepository,
            DorriliaConnection connection)
        {
            return new BoundLineItemRepository(lineItemRepository, connection.WorkspaceID,
                connection.ModelID, connection.ModuleID);
        }
    }
}
