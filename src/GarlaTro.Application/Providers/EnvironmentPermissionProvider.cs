/*
 * Grants the Boolean permission only when the prerequisite is an EnvironmentPermission whose Key
 * equals the environment given at construction; any other prerequisite gives false.
 */
using System;
using BrariVan.Common;
using GarlaTro.Application.Contracts;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Application.Providers
{
	internal sealed class EnvironmentPermissionProvider : ISyncPrerequisiteProvider<Boolean>
	{
		private readonly String _environment;

		public EnvironmentPermissionProvider(String environment)
		{
			_environment = environment;
		}

		public Boolean GetValue(IPrerequisite prerequisite)
		{
			return prerequisite is EnvironmentPermission permission && permission.Key == _environment;
		}
	}
}
