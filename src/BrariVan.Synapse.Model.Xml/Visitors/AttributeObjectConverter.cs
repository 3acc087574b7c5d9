/*
 * Visitor that does the reverse of AttributeConverter: it rebuilds domain attributes from
 * deserialized MetadataRepository attribute objects. Each Visit overload sets Result to one new
 * domain attribute and replaces whatever was there. Timeout text is parsed to an int, and
 * reference lists and enum values are converted through the same helpers, matched member for
 * member.
 */
namespace BrariVan.Synapse.Model.Xml.Visitors
{
	using System;
	using System.Linq;

	using BrariVan.Synapse.Model.Attributes;
	using BrariVan.Synapse.Model.Xml.Helpers;

	internal class AttributeObjectConverter : MetadataRepository.IAttributeObjectVisitor
	{
		#region Public Properties

		public IAttribute Result { get; private set; }

		#endregion

		#region Public Methods and Operators

		public void Visit(MetadataRepository.ActionObsoleteAttribute attribute)
		{
			Result = new Attributes.ActionObsoleteAttribute(attribute.Message);
		}

		/// <summary>
		/// int.Parse uses the current culture and throws on text that is not numeric or does not
		/// fit in an int, for example "abc" or "99999999999".
		/// </summary>
		public void Visit(MetadataRepository.ActionTimeoutAttribute attribute)
		{
			Result = new Attributes.ActionTimeoutAttribute(int.Parse(attribute.TimeoutMs));
		}

		public void Visit(MetadataRepository.StreamingActionAttribute attribute)
		{
			Result = new Attributes.StreamingActionAttribute();
		}

		/// <summary>
		/// The Select query itself is passed on, not an array, so the names are converted only when
		/// the sequence is enumerated.
		/// </summary>
		public void Visit(MetadataRepository.PrivateNamespaceAttribute attribute)
		{
			Result =
				new Attributes.PrivateNamespaceAttribute(
					attribute.ApplicationReference.Select(MetadataRepositoryNameHelper.Convert));
		}

		public void Visit(MetadataRepository.LaunchBehaviourAttribute attribute)
		{
			Result = new Attributes.LaunchBehaviourAttribute( Convert( attribute.LaunchBehaviour ) );
		}

		#endregion

		#region Methods

		/// <summary>
		/// Must list the same members as AttributeConverter.Convert. A value missing from either
		/// switch throws ArgumentOutOfRangeException.
		/// </summary>
		private static Attributes.LaunchBehaviour Convert( MetadataRepository.LaunchBehaviour launchBehaviour )
		{
			switch( launchBehaviour )
			{
				case MetadataRepository.LaunchBehaviour.LaunchIfTargetIsNotOnline:
					return Attributes.LaunchBehaviour.LaunchIfTargetIsNotOnline;
				case MetadataRepository.LaunchBehaviour.DoNotLaunchTarget:
					return Attributes.LaunchBehaviour.DoNotLaunchTarget;
				case MetadataRepository.LaunchBehaviour.AlwaysLaunchTarget:
					return Attributes.LaunchBehaviour.AlwaysLaunchTarget;
				default:
					throw new ArgumentOutOfRangeException( nameof( launchBehaviour ), launchBehaviour, null );
			}
		}

		#endregion
	}
}
