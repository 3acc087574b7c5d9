/*
 * Immutable pair of an app key and a last-login timestamp, both set once through the constructor.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model
{
	public class AppLastLoginInfo
	{
		public string AppKey { get; }
		public DateTimeOffset LastLoginTime { get; }

		public AppLastLoginInfo(string appKey, DateTimeOffset lastLoginTime)
		{
			AppKey = appKey;
			LastLoginTime = lastLoginTime;
		}
	}
}
