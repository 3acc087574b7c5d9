/*
 * Loads the application icon once, on a task started at construction. It then gives that same task
 * to every caller, whatever prerequisite they pass.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Media;

using JetBrains.Annotations;

using GarlaTro.Contracts.Prerequisites;

using BrariVan.Common;

namespace GarlaTro.UI.Themes
{
	[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Its _value field contains only a task.")]
	internal sealed class ApplicationIconProvider: IPrerequisiteProvider<ImageSource>
	{
		readonly Uri _defaultIconUri;
		readonly Task<ImageSource> _iconTask;
		
		public ApplicationIconProvider([NotNull] TaskFactory taskFactory,
			[NotNull] Uri defaultIconUri,
			[CanBeNull] Uri iconUri)
		{
			taskFactory.ArgumentIsNotNull("taskFactory");
			defaultIconUri.ArgumentIsNotNull("defaultIconUri");

			_defaultIconUri = defaultIconUri;

			_iconTask = taskFactory.StartNew(() => CreateIconSource(iconUri));
		}

		public Task<ImageSource> GetValueAsync(IPrerequisite prerequisite)
		{
			return _iconTask;
		}

		ImageSource CreateIconSource(Uri iconUri)
		{
			var imageSourceConverter = new ImageSourceConverter();

			// A null iconUri falls back to the default URI. If the conversion fails, the shared
			// task faults, and every caller of GetValueAsync sees that fault.
			return (ImageSource)imageSourceConverter.ConvertFrom(iconUri ?? _defaultIconUri);
		}
	}
}
