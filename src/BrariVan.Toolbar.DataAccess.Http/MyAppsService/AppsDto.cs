/*
 * Bundles the result of one application-list fetch: the application entries, workspaces,
 * modification date, entity tag, connected location name and attributes, all fixed at
 * construction.
 */
namespace BrariVan.Toolbar.DataAccess.Http.MyAppsService
{
    using System;
    using System.Linq;
    using BrariVan.Toolbar.DataAccess.MyAppsService;

    internal class AppsDto : IAppsDto
    {
        public AppsDto(
            IApplicationDetailsDto[] appDetails,
            IWorkspaceDto[] workspaces,
            DateTimeOffset? modificationDate,
            string entityTag,
            string location,
            IApplicationAttributeDto[] attributes)
        {
            EntityTag = entityTag;
            AppDetails = appDetails;
            LastSyncDate = modificationDate;
            ConnectedLocationName = location;
            // Only attributes is swapped for an empty array when null; appDetails and workspaces
            // are stored exactly as passed.
            Attributes = attributes ?? new IApplicationAttributeDto[0];
            Workspaces = workspaces;
        }

        public IApplicationDetailsDto[] AppDetails { get; }

        public IWorkspaceDto[] Workspaces { get; }

        public DateTimeOffset? LastSyncDate { get; }

        public string EntityTag { get; }

        public string ConnectedLocationName { get; }

        public IApplicationAttributeDto[] Attributes { get; }

        public override string ToString()
        {
            // Joins each entry's ToString, for example {LastSyncDate: ..., AppDetails: [{Id: 5,
            // App key: abc, Position: 2}]}; a null AppDetails makes Select throw
            // ArgumentNullException.
            return string.Format("{{LastSyncDate: {0}, AppDetails: [{1}]}}", this.LastSyncDate, string.Join(", ", this.AppDetails.Select(x => x.ToString())));
        }
    }
}
