namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// The answer to a DELETE: status and headers only.
    /// </summary>
    public interface IDeleteResponse : IResponse
    {
    }
}
