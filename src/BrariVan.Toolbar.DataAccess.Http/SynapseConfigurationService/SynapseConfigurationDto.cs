/*
 * Holds a set of configuration files and the server timestamp they came with; files must be
 * non-null, and the timestamp may be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrariVan.Toolbar.DataAccess.SynapseConfigurationService;
using BrariVan.Toolbar.Foundation;

namespace BrariVan.Toolbar.DataAccess.Http.SynapseConfigurationService
{
    internal class SynapseConfigurationDto : ISynapseConfigurationDto
    {
        public SynapseConfigurationDto(IEnumerable<ISynapseConfigurationFileDto> files, DateTimeOffset? timestamp)
        {
            Argument.RequireNotNull(files, "files");

            // The sequence is copied into an array, so later changes to the caller's collection
            // are not seen.
            Files = files.ToArray();
            Timestamp = timestamp;
        }

        public ISynapseConfigurationFileDto[] Files { get; private set; }
        public DateTimeOffset? Timestamp { get; private set; }
    }
}
