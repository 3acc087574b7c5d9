/*
 * Visitor that turns domain attributes into their MetadataRepository XML counterparts. Each Visit
 * overload builds one XML attribute object and stores it in Result. A later call replaces the
 * earlier result, so a caller reads Result after each visit. Enum values are mapped case by case
 * by member name, not by number. Reference lists go through MetadataRepositoryNameHelper.
 */
namespace BrariVan.Synapse.Model.Xml.Visitors
{
	using System;
	using System.Globalization;
	using System.Linq;

	using BrariVan.Synapse.Model.Attributes;
	using BrariVan.Synapse.Model.References;
	using BrariVan.Synapse.Model.Visitors;
	using BrariVan.Synapse.Model.Xml.Helpers;

	internal class AttributeConverter : IAttributeVisitor
	{
		#region Public Constructors and Destructors

		public AttributeConverter()
		{
			Result = null;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Typed as object because the XML attribute classes have no shared base here. It stays
		/// null until a Visit runs.
		/// </summary>
		public object Result { get; private set; }

		#endregion

		#region Public Methods and Operators

		public void Visit(IActionObsoleteAttribute attribute)
		{
			Result = new MetadataRepository.ActionObsoleteAttribute { Message = attribute.Message };
		}

		/// <summary>
		/// The XML form stores the timeout as text in invariant culture, for example 1500 becomes
		/// "1500". AttributeObjectConverter parses that text back.
		/// </summary>
		public void Visit(IActionTimeoutAttribute attribute)
		{
			Result = new MetadataRepository.ActionTimeoutAttribute
                         {
                             TimeoutMs = attribute.TimeoutMs.ToString( CultureInfo.InvariantCulture )
                         };
		}

		public void Visit(IStreamingActionAttribute attribute)
		{
			Result = new MetadataRepository.StreamingActionAttribute();
		}

		/// <summary>
		/// Every application reference is converted and gathered into an array. An empty list gives
		/// an empty array.
		/// </summary>
		public void Visit(IPrivateNamespaceAttribute attribute)
		{
			Result = new MetadataRepository.PrivateNamespaceAttribute
					{
						ApplicationReference =
							attribute.Applications.Select(
								MetadataRepositoryNameHelper.Convert).ToArray()
					};
		}

		public void Visit(ILaunchBehaviourAttribute attribute)
		{
			Result = new MetadataRepository.LaunchBehaviourAttribute { LaunchBehaviour = Convert(attribute.LaunchBehaviour) };
		}
		#endregion

		#region Methods

		/// <summary>
		/// Maps one member to another by name, so changing the numeric values of either enum does
		/// no harm. A value not listed here throws ArgumentOutOfRangeException.
		/// </summary>
		private static MetadataRepository.LaunchBehaviour Convert(Attributes.LaunchBehaviour launchBehaviour)
		{
			switch (launchBehaviour)
			{
				case Attributes.LaunchBehaviour.LaunchIfTargetIsNotOnline:
					return MetadataRepository.LaunchBehaviour.LaunchIfTargetIsNotOnline;
				case Attributes.LaunchBehaviour.DoNotLaunchTarget:
					return MetadataRepository.LaunchBehaviour.DoNotLaunchTarget;
				case Attributes.LaunchBehaviour.AlwaysLaunchTarget:
					return MetadataRepository.LaunchBehaviour.AlwaysLaunchTarget;
				default:
					throw new ArgumentOutOfRangeException(nameof(launchBehaviour), launchBehaviour, null);
			}
		}

		#endregion
	}
}
