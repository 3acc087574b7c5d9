namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush
{
    /// <summary>
    /// Both the signed-in and the public sides of the autopush client, served by one instance.
    /// </summary>
    public interface IComprehensiveAutopushAnalyticServiceClient : IAutopushAnalyticServiceClient, IPublicAutopushAnalyticServiceClient
    {
    }
}
