/*
 * Checks a metadata service and reports its findings as a sequence of strings.
 */
using System.Collections.Generic;




namespace BrariVan.Toolbar.Opus.Service.Contracts
{
  public interface IMetadataValidator
  {
    IEnumerable<string> Validate(IMetadataService metadataService);
  }
}
