/*
 * Holds what is needed to create a client: the interface, the concrete type implementing it, the
 * default login and the object that hosts actions. Any of the last three left null is filled from
 * ImplementationAttribute or ApplicationAttribute on the interface, or from
 * EmptyActionHost.Instance. After construction nothing changes except through OverrideLogin, which
 * works on a copy.
 */
using System;
using BrariVan.Synapse.Client.Internal;
using JetBrains.Annotations;

namespace BrariVan.Synapse.Client
{
	public sealed class ClientOptions
	{
		[NotNull] private readonly Type _interfaceType;
		[NotNull] private readonly Type _implementationType;
		[NotNull] private ApplicationReference _login;
		[NotNull] private readonly object _actionHost;

		public ClientOptions([NotNull] Type interfaceType, [CanBeNull] Type implementationType, [CanBeNull] ApplicationReference defaultLogin, [CanBeNull] object actionHost)
		{
			if (interfaceType == null) throw new ArgumentNullException("interfaceType", "[NullGuard] interfaceType is null.");
			
			// Every failure inside, including a missing attribute or a type mismatch, is rethrown
			// as an InvalidOperationException naming the interface, with the cause as inner
			// exception. The null check above runs outside this block and is not wrapped.
			try
			{
				_interfaceType = interfaceType;
				_implementationType = implementationType ?? Helper.GetAttribute< ImplementationAttribute >(InterfaceType).Type;

				// For example, an interface whose ImplementationAttribute names a class that does
				// not implement it fails here, rather than later when ConnectionFactory casts the
				// created instance.
				if (!InterfaceType.IsAssignableFrom(ImplementationType))
				{
					throw new InvalidOperationException(string.Format ("Implementation type {0} specified in attribute is not assignable to {1}", ImplementationType, InterfaceType));
				}

				Login      = defaultLogin        ?? Helper.GetAttribute< ApplicationAttribute >(InterfaceType).Reference;
				_actionHost       = actionHost          ?? EmptyActionHost.Instance;
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(string.Format("Unexpected client type {0}. See inner exception for details", interfaceType), ex);
			}
		}

		[NotNull]
		public Type InterfaceType
		{
			// Each of these getters throws InvalidOperationException rather than return null.
			get { return _interfaceType ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.Type BrariVan.Synapse.Client.ClientOptions::InterfaceType()' is null."); }
		}

		[NotNull]
		public Type ImplementationType
		{
			get { return _implementationType ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.Type BrariVan.Synapse.Client.ClientOptions::ImplementationType()' is null."); }
		}

		[NotNull]
		public ApplicationReference Login
		{
			get { return _login ?? throw new InvalidOperationException("[NullGuard] Return value of property 'BrariVan.Synapse.Client.ApplicationReference BrariVan.Synapse.Client.ClientOptions::Login()' is null."); }
			private set { _login = value; }
		}

		[NotNull]
		public object ActionHost
		{
			get { return _actionHost ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.Object BrariVan.Synapse.Client.ClientOptions::ActionHost()' is null."); }
		}

		public override string ToString()
		{
			return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}",
				"Login", Login,
				"InterfaceType", InterfaceType,
				"ImplementationType", ImplementationType,
				"ActionHost", ActionHost)
				?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.ClientOptions::ToString()' is null.");
		}

		[NotNull]
		public ClientOptions Clone()
		{
			// All four values are non-null here, so the new constructor call does no attribute
			// lookups and rebuilds the same options.
			return new ClientOptions(InterfaceType, ImplementationType, Login, ActionHost)
				?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.ClientOptions BrariVan.Synapse.Client.ClientOptions::Clone()' is null.");
		}

		[NotNull]
		public ClientOptions OverrideLogin([NotNull] ApplicationReference newLogin)
		{
			if (newLogin == null) throw new ArgumentNullException("newLogin", "[NullGuard] newLogin is null.");

			// The copy gets the new login through the private setter, leaving this instance
			// unchanged.
			var clone = Clone();
			clone.Login = newLogin;
			return clone
				?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.ClientOptions BrariVan.Synapse.Client.ClientOptions::OverrideLogin(BrariVan.Synapse.Client.ApplicationReference)' is null.");
		}
	}
}
