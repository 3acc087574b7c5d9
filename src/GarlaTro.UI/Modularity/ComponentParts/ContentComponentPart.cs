/*
 * Holds a content object and the data template used to show it. Each set of either property hands
 * a change event with the old and new values to RaiseEvent, even when the value is the same.
 * Dispose disposes the content only if it implements IDisposable and leaves the template alone.
 */
namespace GarlaTro.UI.Modularity.ComponentParts
{
	using System;
	using System.Windows;
	using BrariVan.Common;
	using UI.Contracts.Modularity.ComponentParts;
	using UI.Utility;

	public sealed class ContentComponentPart : IModifiableContentComponentPart
	{
		private volatile object _content = null;
		private volatile DataTemplate _contentTemplate = null;

		public ContentComponentPart() : this(null)
		{}

		public ContentComponentPart(object content) : this(content, null)
		{}

		public ContentComponentPart(object content, DataTemplate contentTemplate)
		{
			_content = content;
			_contentTemplate = contentTemplate;
		}

		public object Content
		{
			get
			{
				return _content;
			}
			set
			{
				// The old value is read before the write so the event can carry both; setting A
				// and then B reports (A, B).
				var oldValue = _content;
				_content = value;
				this.RaiseEvent(ContentChanged, new PropertyChangedEventArgs<object>(oldValue, _content));
			}
		}

		public DataTemplate ContentTemplate
		{
			get
			{
				return _contentTemplate;
			}
			set
			{
				var oldValue = _contentTemplate;
				_contentTemplate = value;
				this.RaiseEvent(ContentTemplateChanged, new PropertyChangedEventArgs<DataTemplate>(oldValue, _contentTemplate));
			}
		}

		public event EventHandler<PropertyChangedEventArgs<object>> ContentChanged;

		public event EventHandler<PropertyChangedEventArgs<DataTemplate>> ContentTemplateChanged;

		public void Dispose()
		{
			(_content as IDisposable)?.Dispose();
		}
	}
}
