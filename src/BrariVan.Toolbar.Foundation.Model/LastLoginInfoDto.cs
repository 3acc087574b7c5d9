/*
 * Immutable record of a user login, an environment string and a last-login UTC time, which is
 * nullable and may be absent.
 */
using System;

namespace BrariVan.Toolbar.Foundation.Model
{
	public class LastLoginInfoDto
	{
		public string UserLogin { get; }
		public DateTimeOffset? LastLoginTimeUtc { get; }
		public string Environment { get; }

		public LastLoginInfoDto(string userLogin, DateTimeOffset? lastLoginTimeUtc, string environment)
		{
			UserLogin = userLogin;
			LastLoginTimeUtc = lastLoginTimeUtc;
			Environment = environment;
		}
	}
}
