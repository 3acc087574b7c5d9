using System;
using System.Collections.Generic;
using System.Linq;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Opus.Service.Contracts;
using BrariVan.Synapse.Model.References;
using System.Xml.Linq;

namespace BrariVan.Toolbar.Synapse.Host.Configuration
{
	internal sealed class ApplicationMap : IApplicationMap
	{
		private const string ApplicationElementName = "Application";
		private static readonly ILog Log = LogManager.GetLogger<ApplicationMap>();
		private static readonly XName NameAttribute = "Name";
		private static readonly XName SynapseAttribute = "SynapseName";
		private static readonly XName IsMultiMachineAttribute = "IsMultiMachine";
		private static readonly XName PlexusNameAttribute = "PlexusName";

		private readonly Dictionary<string, string> _interopIdToAppKeyMap = new Dictionary<string, string>();
		private readonly Dictionary<string, bool> _isMultiMachineMap = new Dictionary<string, bool>();
		private readonly Dictionary<string, bool> _isPlexusBridgeEnabled = new Dictionary<string, bool>();

		public ApplicationMap()
		{
		}

		public ApplicationMap(string xmlString)
		{
			Argument.RequireNotNullOrEmpty(xmlString, "xmlString");
            LoadNamesMapFromXmlString(xmlString);
		}

		public IApplicationReference MapName(string name)
		{
			return ConvertSynapseName(name);
		}

		public string MapName(IApplicationReference reference)
		{
			string appKey;
			if (_interopIdToAppKeyMap.TryGetValue(reference.ToString(), out appKey))
			{
				return appKey;
			}

			string name = string.Format("{0}.{1}.{2}", reference.Namespace, reference.Name.Name, reference.Name.Version);
			Log.WarnFormat("Cannot find name mapping for {0}, will be using SynapseName", name);
			return name;
		}

		public bool IsMultiMachine(IApplicationReference appReference)
		{
            bool result;
			return _isMultiMachineMap.TryGetValue(appReference.ToString(), out result) && result;
		}
		
		public bool IsPlexusBridgeEnabled(IApplicationReference appReference)
		{
			bool result;
			return _isPlexusBridgeEnabled.TryGetValue(appReference.ToString(), out result) && result;
		}
		
		public ICollection<ApplicationMapItem> GetAllItems()
		{
			return _interopIdToAppKeyMap.Select(x => new ApplicationMapItem(x.Key, x.Value)).ToArray();
		}

		public string GetAppKey(string synapseName)
		{
			string appKey;
			_interopIdToAppKeyMap.TryGetValue(synapseName, out appKey);
			return appKey;
		}

		private static bool TryConvertSynapseName(string referenceAsString, out IApplicationReference applicationReference)
		{
			var tokens = referenceAsString.Split('.');
			if (tokens.Length >= 3)
			{
				int version;
				if (tokens.All(x => !string.IsNullOrWhiteSpace(x)) && int.TryParse(tokens.Last(), out version))
				{
					var name = tokens[tokens.Length - 2];
					var nameSpace = string.Join(".", tokens.Take(tokens.Length - 2));
					applicationReference = new ApplicationReference(nameSpace, new NameReference(name, version));
					return true;
				}
			}

			applicationReference = null;
			return false;
		}

		private static IApplicationReference ConvertSynapseName(string name)
		{
			IApplicationReference reference;
			if (!TryConvertSynapseName(name, out reference))
			{
				throw new ArgumentException(string.Format("Cannot parse name '{0}' as synapse application reference", name), "name");
			}

			return reference;
		}

		private void LoadNamesMapFromXmlString(string filePath)
		{
			var xDocument = XDocument.Parse(filePath);

			if(xDocument.Root == null)
				throw new ApplicationException("Failed to load XML document: " + filePath);

			var applications = XName.Get(ApplicationElementName, xDocument.Root.GetDefaultNamespace().NamespaceName);
			foreach (var item in xDocument.Root.Elements(applications))
			{
				var name = item.Attribute(NameAttribute).Value;
				var synapse = item.Attribute(SynapseAttribute).Value;

				var isMultiMachine = item.Attribute(IsMultiMachineAttribute);
				bool isMultiMachineValue = (isMultiMachine != null) && isMultiMachine.Value.ToLowerInvariant().Equals("true");

				bool isPlexusBridgeEnabled = item.Attribute(PlexusNameAttribute)?.Value != null; // is Plexus attribute present in configuration?
				
				_interopIdToAppKeyMap.Add(synapse, name);
				_isMultiMachineMap.Add(synapse, isMultiMachineValue);
				_isPlexusBridgeEnabled.Add(synapse, isPlexusBridgeEnabled);
            }

			Log.InfoFormat("Application map updated: [{0}]", string.Join(", ", _interopIdToAppKeyMap.Select(x => x.Key + " <-> " + x.Value)));
		}
	}
}
