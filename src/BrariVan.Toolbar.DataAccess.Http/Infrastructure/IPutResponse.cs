namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// The answer to a PUT; read like the answer to a GET.
    /// </summary>
    public interface IPutResponse : IGetResponse
    {
    }
}
