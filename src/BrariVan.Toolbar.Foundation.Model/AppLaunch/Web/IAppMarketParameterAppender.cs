/*
 * Declares a transformation that takes a URL string and returns the string to use instead.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web
{
	public interface IAppMarketParameterAppender
	{
		string Handle(string originalUrl);
	}
}
