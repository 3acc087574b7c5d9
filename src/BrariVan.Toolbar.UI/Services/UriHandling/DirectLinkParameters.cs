/*
 * Query-string parameter names read from direct-link URIs; which of them are required depends on
 * the action being run.
 */
namespace BrariVan.Toolbar.UI.Services.UriHandling
{
	public class DirectLinkParameters
	{
		public const string AppKey = "appKey";
		public const string AppParams = "appParams";
		public const string LayoutId = "layoutId";
		public const string ConsumerAppId = "consumerAppId";
		public const string ServiceId = "serviceId";
		public const string MethodId = "methodId";
		public const string Payload = "payload";
	}
}
