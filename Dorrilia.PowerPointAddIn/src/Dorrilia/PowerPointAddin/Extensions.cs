/*
 * Converts connection records between a form that holds the workspace, model, module and view IDs
 * as strings and one that holds them as Guid and long values, copying Id and every name unchanged.
 */
namespace Dorrilia.PowerPointAddIn
{
    using Dorrilia.Office.AddIn.Classes.Connections;
    using Dorrilia.Office.BusinessLibrary.Data.Models;

    using System;

    public static class Extensions
    {
        public static DorriliaConnection ToDorriliaConnection(this DocumentConnection connection)
        {
            // Guid.Parse and long.Parse throw on null or malformed strings, so a stored record
            // with an empty ModuleId fails here rather than yielding a partial connection.
            return new DorriliaConnection
            {
                Id = connection.Id,
                Name = connection.Connection,
                WorkspaceId = Guid.Parse(connection.WorkspaceId),
                WorkspaceName = connection.Workspace,
                ModelId = Guid.Parse(connection.ModelId),
                ModelName = connection.Model,
                ModuleId = long.Parse(connection.ModuleId),
                ModuleName = connection.Module,
                ViewId = long.Parse(connection.ViewId),
                ViewName = connection.View
            };
        }

        public static DocumentConnection ToDocConnection(this DorriliaConnection connection)
        {
            // Guid.ToString gives the hyphenated lowercase form, so a Guid first read from text in
            // braces comes back without them, with the same value.
            return new DocumentConnection
            {
                Id = connection.Id,
                Connection = connection.Name,
                WorkspaceId = connection.WorkspaceId.ToString(),
                Workspace = connection.WorkspaceName,
                ModelId = connection.ModelId.ToString(),
                Model = connection.ModelName,
                ModuleId = connection.ModuleId.ToString(),
                Module = connection.ModuleName,
                ViewId = connection.ViewId.ToString(),
                View = connection.ViewName
            };
        }
    }
}
