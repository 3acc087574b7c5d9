namespace BrariVan.Toolbar.DataAccess.Http.Infrastructure
{
    /// <summary>
    /// The answer to a POST; read like the answer to a GET.
    /// </summary>
    public interface IPostResponse : IGetResponse
    {
    }
}
