/*
 * A discovery filter with four nullable criteria, passed to ISynapseClient.Discover. Each
 * constructor fills only its own criteria and leaves the rest null, so a query filters by exactly
 * one of: an application, an action, an input message, or an input and output message pair. The
 * static By methods build the same four shapes under names that state the choice, since the
 * single-argument constructors differ only by parameter type. The setters are private, so a query
 * cannot change after construction, and null arguments are rejected when it is built.
 * ClientBase.DiscoverOnlineInstances uses ByApplication to find instances of one application.
 */
using System;
using JetBrains.Annotations;
using NullGuard;

namespace BrariVan.Synapse.Client
{
	public sealed class DiscoveryQuery
	{
		[NullGuard(ValidationFlags.Arguments)]
		public DiscoveryQuery([NotNull] ApplicationReference applicationReference)
		{
			ApplicationReference = applicationReference;
		}

		[NullGuard(ValidationFlags.Arguments)]
		public DiscoveryQuery([NotNull] ActionReference actionReference)
		{
			ActionReference = actionReference;
		}

		/// <summary>
		/// Only the input side is set; OutputMessageReference stays null.
		/// </summary>
		[NullGuard(ValidationFlags.Arguments)]
		public DiscoveryQuery([NotNull] MessageReference inputMessageReference)
		{
			InputMessageReference = inputMessageReference;
		}

		/// <summary>
		/// Both message references are required here; neither may be null.
		/// </summary>
		[NullGuard(ValidationFlags.Arguments)]
		public DiscoveryQuery([NotNull] MessageReference inputMessageReference, [NotNull] MessageReference outputMessageReference)
		{
			InputMessageReference = inputMessageReference;
			OutputMessageReference = outputMessageReference;
		}

		/// <summary>
		/// Null unless the query was built from an application; the same holds for each criterion
		/// below.
		/// </summary>
		[CanBeNull]
		public ApplicationReference ApplicationReference { get; private set; }

		[CanBeNull]
		public ActionReference ActionReference { get; private set; }

		[CanBeNull]
		public MessageReference InputMessageReference { get; private set; }

		[CanBeNull]
		public MessageReference OutputMessageReference { get; private set; }

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public static DiscoveryQuery ByApplication([NotNull] ApplicationReference applicationReference)
		{
			return new DiscoveryQuery(applicationReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.DiscoveryQuery BrariVan.Synapse.Client.DiscoveryQuery::ByApplication(BrariVan.Synapse.Client.ApplicationReference)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public static DiscoveryQuery ByAction([NotNull] ActionReference actionReference)
		{
			return new DiscoveryQuery(actionReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.DiscoveryQuery BrariVan.Synapse.Client.DiscoveryQuery::ByAction(BrariVan.Synapse.Client.ActionReference)' is null.");
		}

		/// <summary>
		/// Same as the single-message constructor, leaving the output side null.
		/// </summary>
		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public static DiscoveryQuery ByInputMessage([NotNull] MessageReference inputMessageReference)
		{
			return new DiscoveryQuery(inputMessageReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.DiscoveryQuery BrariVan.Synapse.Client.DiscoveryQuery::ByInputMessage(BrariVan.Synapse.Client.MessageReference)' is null.");
		}

		[NotNull]
		[NullGuard(ValidationFlags.Arguments)]
		public static DiscoveryQuery ByInputAndOutputMessage([NotNull] MessageReference inputMessageReference, [NotNull] MessageReference outputMessageReference)
		{
			return new DiscoveryQuery(inputMessageReference, outputMessageReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'BrariVan.Synapse.Client.DiscoveryQuery BrariVan.Synapse.Client.DiscoveryQuery::ByInputAndOutputMessage(BrariVan.Synapse.Client.MessageReference,BrariVan.Synapse.Client.MessageReference)' is null.");
		}

		public override string ToString()
		{
			// Unset criteria are null and appear as empty text, because string.Format renders null
			// arguments as empty.
			return string.Format("ApplicationReference: {0}, ActionReference: {1}, InputMessageReference: {2}, OutputMessageReference: {3}", ApplicationReference, ActionReference, InputMessageReference, OutputMessageReference) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.DiscoveryQuery::ToString()' is null.");
		}
	}
}
