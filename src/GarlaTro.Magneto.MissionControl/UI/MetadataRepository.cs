/*
 * Builds lookup tables once from desktop-shell metadata and answers view, bundle and
 * shutdown-timeout queries from them. The constructor runs the nested MetadataReader, which
 * deserializes each application's metadata XML and fills five dictionaries. The repository then
 * takes those dictionaries over by reference. View queries resolve an entry point to a view
 * element in two steps: first through the entry point element's ViewFactoryKey, then through the
 * entry point id used as a factory key. When data is missing, queries return empty strings, empty
 * arrays, null, UiKey.Empty or TimeSpan.Zero instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Controls.ThemeSupport;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI.Components;
using GarlaTro.Metadata.Extract.Tool.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
	internal sealed class MetadataRepository : IMetadataRepository
	{
        private static readonly ILog Logger = LogManager.GetLogger<MetadataRepository>();

		private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
		/// <summary>
		/// Keyed by a view's FactoryKey together with its application id; views with an empty
		/// FactoryKey are never stored.
		/// </summary>
		private readonly Dictionary<ComponentKey, ViewElement> _viewsToFactoryKey;
		/// <summary>
		/// Keyed by an entry point element's ComponentKey together with its application id.
		/// </summary>
		private readonly Dictionary<ComponentKey, EntryPointElement> _entryPointToComponentKey;
		private readonly Dictionary<string, string> _applicationToBundle;
		/// <summary>
		/// Every accepted bundle gets an entry, even one whose applications all failed to load, so
		/// a list here can be empty.
		/// </summary>
		private readonly Dictionary<string, List<string>> _bundleToApplications;
		private readonly Dictionary<string, ToolbarApplicationBundleSettings> _bundleSettings;
		
		public MetadataRepository(DesktopShellMetadataDto metadata, IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager, ISerializer serializer)
		{
			Guard.ArgumentIsNotNull(metadata, "metadata");
			Guard.ArgumentIsNotNull(multiProcHostAmbassadorManager, "inProcAmbassadorManager");
			Guard.ArgumentIsNotNull(serializer, "serializer");

			// Reading is eager. Failures in a single application are logged and skipped inside the
			// reader, so construction still succeeds with that application left out.
			MetadataReader metadataReader = new MetadataReader(serializer);

			metadataReader.Read(metadata);

			_multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
			_applicationToBundle = metadataReader.ApplicationToBundle;
			_bundleSettings = metadataReader.BundleSettings;
			_viewsToFactoryKey = metadataReader.ViewsToFactoryKey;
			_entryPointToComponentKey = metadataReader.EntryPointToComponentKey;
			_bundleToApplications = metadataReader.BundleToApplications;
		}

		public bool IsSingletonEntryPointView(DesktopShellApplicationEntryPointDto entryPoint)
		{
			Guard.ArgumentIsNotNull(entryPoint, "entryPoint");

			ViewElement viewElement;

			// A view with a non-empty ComponentKey is treated as a singleton. An entry point that
			// resolves to no view is never a singleton.
			return TryGetViewElement(entryPoint, out viewElement) && !string.IsNullOrEmpty(viewElement.ComponentKey);
		}

		public byte[] GetViewIcon(DesktopShellApplicationEntryPointDto entryPoint)
		{
			Guard.ArgumentIsNotNull(entryPoint, "entryPoint");

			ViewElement viewElement;

			if (!TryGetViewElement(entryPoint, out viewElement))
			{
				return new byte[] { };
			}

			return GetIcon(viewElement);
		}

		public string GetViewTitle(DesktopShellApplicationEntryPointDto entryPoint)
		{
			Guard.ArgumentIsNotNull(entryPoint, "entryPoint");

			ViewElement viewElement;

			if (!TryGetViewElement(entryPoint, out viewElement))
			{
				return string.Empty;
			}

			return viewElement.Title ?? string.Empty;
		}

		public Size? GetViewSize(DesktopShellApplicationEntryPointDto entryPoint)
		{
			Guard.ArgumentIsNotNull(entryPoint, "entryPoint");

			ViewElement viewElement;

			if (!TryGetViewElement(entryPoint, out viewElement))
			{
				return null;
			}

			// Sizes are chosen in the order Size, MinSize, MaxSize. For example, a view that
			// declares only a MaxSize of 800x600 reports 800x600.
			if (viewElement.Size != null)
			{
				return Convert(viewElement.Size);
			}

			if (viewElement.MinSize != null)
			{
				return Convert(viewElement.MinSize);
			}

			if (viewElement.MaxSize != null)
			{
				return Convert(viewElement.MaxSize);
			}

			return null;
		}

		public UiKey GetEntryPointViewFactoryKey(DesktopShellApplicationEntryPointDto entryPoint)
		{
			ViewElement viewElement;

			// Returns UiKey.Empty both when no view resolves and when the view has no factory key.
			if (!TryGetViewElement(entryPoint, out viewElement))
			{
				return UiKey.Empty;
			}

			if (!string.IsNullOrEmpty(viewElement.FactoryKey))
			{
				return UiKey.Create(viewElement.FactoryKey);
			}

			return UiKey.Empty;
		}

		public IEnumerable<string> GetApplications(string bundleId)
		{
			Guard.ArgumentIsNotNull(bundleId, "bundleId");

			List<string> applications;

			if (!_bundleToApplications.TryGetValue(bundleId, out applications))
			{
				return Enumerable.Empty<string>();
			}

			// Returns the stored list itself, so a caller that casts it back to a list and changes
			// it alters the repository's data.
			return applications;
		}

		public string GetApplicationBundleId(string applicationId)
		{
			Guard.ArgumentIsNotNull(applicationId, "applicationId");

			string bundleId;

			if (!_applicationToBundle.TryGetValue(applicationId, out bundleId))
			{
				// An application missing from the metadata may be the multi-process host's own
				// application, whose bundle id comes from the ambassador manager. Any other
				// unknown id is logged and yields an empty string.
				if (_multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor.ApplicationId == applicationId)
				{
					return _multiProcHostAmbassadorManager.MultiProcHostProcessBundleId;
				}

				Logger.ErrorFormat("{0} application is unknown.", applicationId);

				return string.Empty;
			}

			return bundleId;
		}

		public TimeSpan GetApplicationShutdownTimeout(string applicationId)
		{
			Guard.ArgumentIsNotNull(applicationId, "applicationId");

			// For example, if the application maps to bundle B, whose settings have a
			// ShutdownTimeout of 5 seconds, the result is 5 seconds. An unknown application gets
			// an empty bundle id and falls through to TimeSpan.Zero.
			string bundleId = GetApplicationBundleId(applicationId);
			ToolbarApplicationBundleSettings bundleSettings;

			if (string.IsNullOrEmpty(bundleId) || !_bundleSettings.TryGetValue(bundleId, out bundleSettings))
			{
				return TimeSpan.Zero;
			}

			return bundleSettings.ShutdownTimeout;
		}

		private static Size Convert(ElementSize size)
		{
			return new Size(size.Width, size.Height);
		}

		/// <summary>
		/// Icons with null or empty PNG data are skipped. The last usable icon wins unless one has
		/// the Day theme, which ends the search. For example, Night, Day, Other, each with data,
		/// gives Day; Night and Other gives Other.
		/// </summary>
		private static byte[] GetIcon(BaseElement viewElement)
		{
			if (viewElement.Icons == null)
			{
				return new byte[] { };
			}

			byte[] icon = new byte[] { };

			foreach (ElementIcon elementIcon in viewElement.Icons)
			{
				if (elementIcon.PngData != null && elementIcon.PngData.Length != 0)
				{
					icon = elementIcon.PngData;

					if (elementIcon.Theme == InstalledTheme.Day.ToString())
					{
						break;
					}
				}
			}

			return icon;
		}

		/// <summary>
		/// The first lookup uses the entry point element's ViewFactoryKey. If there is no element,
		/// its key is empty or no view matches that key, it retries with the entry point id's
		/// string form as the factory key, for the same application.
		/// </summary>
		private bool TryGetViewElement(DesktopShellApplicationEntryPointDto entryPoint, out ViewElement viewElement)
		{
			EntryPointElement entryPointElement;

			if (TryGetEntryPointElement(entryPoint, out entryPointElement) && TryGetViewElement(entryPointElement.ViewFactoryKey, entryPoint.ApplicationId, out viewElement))
			{
				return true;
			}

			return TryGetViewElement(entryPoint.EntryPointId.ToString(), entryPoint.ApplicationId, out viewElement);
		}

		private bool TryGetViewElement(string factoryKey, string applicationId, out ViewElement viewElement)
		{
			// An empty key returns false without any dictionary lookup.
			if (string.IsNullOrEmpty(factoryKey))
			{
				viewElement = null;
				
				return false;
			}

			ComponentKey key = new ComponentKey(UiKey.Create(factoryKey), applicationId);

			return _viewsToFactoryKey.TryGetValue(key, out viewElement);
		}

		private bool TryGetEntryPointElement(DesktopShellApplicationEntryPointDto entryPointKey, out EntryPointElement entryPointElement)
		{
			ComponentKey key = new ComponentKey(UiKey.Create(entryPointKey.EntryPointId), entryPointKey.ApplicationId);

			return _entryPointToComponentKey.TryGetValue(key, out entryPointElement);
		}


		/// <summary>
		/// A single-use accumulator: Read fills the dictionaries, and the properties hand out the
		/// same instances, not copies.
		/// </summary>
		private sealed class MetadataReader
		{
			private readonly ISerializer _serializer;
			private readonly Dictionary<string, string> _applicationToBundle = new Dictionary<string, string>();
			private readonly Dictionary<string, ToolbarApplicationBundleSettings> _bundleSettings = new Dictionary<string, ToolbarApplicationBundleSettings>();
			private readonly Dictionary<ComponentKey, ViewElement> _viewsToFactoryKey = new Dictionary<ComponentKey, ViewElement>();
			private readonly Dictionary<ComponentKey, EntryPointElement> _entryPointToComponentKey = new Dictionary<ComponentKey, EntryPointElement>();
			private readonly Dictionary<string, List<string>> _bundleToApplications = new Dictionary<string, List<string>>();

			public MetadataReader(ISerializer serializer)
			{
				_serializer = serializer;
			}

			public Dictionary<ComponentKey, ViewElement> ViewsToFactoryKey
			{
				get { return _viewsToFactoryKey; }
			}

			public Dictionary<ComponentKey, EntryPointElement> EntryPointToComponentKey
			{
				get { return _entryPointToComponentKey; }
			}

			public Dictionary<string, string> ApplicationToBundle
			{
				get { return _applicationToBundle; }
			}

			public Dictionary<string, ToolbarApplicationBundleSettings> BundleSettings
			{
				get { return _bundleSettings; }
			}

			public Dictionary<string, List<string>> BundleToApplications
			{
				get { return _bundleToApplications; }
			}

			public void Read(DesktopShellMetadataDto metadata)
			{
				Guard.IsNotNull(metadata.Bundles, () => "ToolbarMetadata should have application bundles.");

				foreach (var bundle in metadata.Bundles)
				{
					// Null bundles, bundles without application metadata and bundles with an empty
					// id are skipped. A repeated bundle id replaces the earlier application list
					// and settings, but earlier application-to-bundle entries remain.
					if (bundle != null && bundle.ApplicationsMetadata != null && !string.IsNullOrEmpty(bundle.BundleId))
					{
						List<string> applications = new List<string>();

						_bundleToApplications[bundle.BundleId] = applications;
						_bundleSettings[bundle.BundleId] = bundle.Settings;

						foreach (var applicationMetadata in bundle.ApplicationsMetadata)
						{
							if (applicationMetadata != null && applicationMetadata.MetadataXml != null && !string.IsNullOrEmpty(applicationMetadata.ApplicationId))
							{
								try
								{
									ApplicationMetadata metadataContainer = _serializer.DeserializeFromString<ApplicationMetadata>(applicationMetadata.MetadataXml);

									// A null result is logged and skipped, and a result with no
									// Elements is skipped silently. In both cases the application
									// is left out of the bundle's list and out of the
									// application-to-bundle map.
									if (metadataContainer == null)
									{
										Logger.ErrorFormat("Metadata is null for {0}", applicationMetadata.ApplicationId);

										continue;
									}

									if (metadataContainer.Elements == null)
									{
										continue;
									}

									// The application is registered before its elements are read,
									// so if element reading throws, it stays registered with only
									// the views and entry points stored so far.
									applications.Add(applicationMetadata.ApplicationId);

									_applicationToBundle[applicationMetadata.ApplicationId] = bundle.BundleId;

									Read(applicationMetadata.ApplicationId, metadataContainer);	
								}
								catch (Exception ex)
								{
									// Any failure for one application is logged and the loop
									// continues with the next application.
									Logger.ErrorFormat("Suppressing error for application metadata {0}", new System.Xml.XmlException(applicationMetadata.MetadataXml, ex), applicationMetadata.ApplicationId);
								}
							}
						}
					}
				}
			}

			private void Read(string applicationId, ApplicationMetadata applicationMetadata)
			{
				foreach (BaseElement element in applicationMetadata.Elements)
				{
					Read(applicationId, element);
				}
			}

			private void Read(string applicationId, BaseElement element)
			{
				// Elements that are neither views nor entry points are ignored.
				ViewElement viewElement = element as ViewElement;

				if (viewElement != null)
				{
					Read(applicationId, viewElement);

					return;
				}

				EntryPointElement entryPointElement = element as EntryPointElement;

				if (entryPointElement != null)
				{
					Read(applicationId, entryPointElement);

					return;
				}
			}

			private void Read(string applicationId, ViewElement element)
			{
				if (!string.IsNullOrEmpty(element.FactoryKey))
				{
					ComponentKey key = new ComponentKey(UiKey.Create(element.FactoryKey), applicationId);

					// A later view with the same factory key and application replaces the earlier
					// one.
					ViewsToFactoryKey[key] = element;
				}
			}

			private void Read(string applicationId, EntryPointElement element)
			{
				if (!string.IsNullOrEmpty(element.ComponentKey))
				{
					ComponentKey key = new ComponentKey(UiKey.Create(element.ComponentKey), applicationId);

					// A later entry point with the same component key and application replaces the
					// earlier one.
					EntryPointToComponentKey[key] = element;
				}
			}
		}
	}
}
