/*
 * Base for placeholder objects that carry optional content plus a width and height that bindings
 * can watch through PropertyChanged. With a size provider, the placeholder subscribes to its
 * ContentSizeChanged event and copies the provider's current size at once. Each later change is
 * copied again, raising PropertyChanged only when a dimension really changes. Without a provider,
 * Width and Height start as NaN and change only through their setters.
 */
using System;
using System.ComponentModel;
using BrariVan.Common;
using GarlaTro.UI.Utility;

namespace GarlaTro.UI.Placeholders
{
    public abstract class BaseContentPlaceholder : INotifyPropertyChanged
    {
        private readonly object _content;
        private readonly IContentSizeProvider _contentSizeProvider;

        /// <summary>
        /// NaN marks "no size known yet" until a provider or caller sets one.
        /// </summary>
        private double _width = double.NaN;
        private double _height = double.NaN;

        /// <summary>
        /// Held in a field so the wrapper lives as long as the placeholder that subscribed it.
        /// </summary>
        private WeakEventHandler<System.EventArgs> _contentSizeChangedHandler;

        protected BaseContentPlaceholder()
        {
        }

        protected BaseContentPlaceholder( object content )
        {
            Guard.ArgumentIsNotNull( content, "content" );
            _content = content;
        }

        protected BaseContentPlaceholder( IContentSizeProvider contentSizeProvider )
        {
            Guard.ArgumentIsNotNull( contentSizeProvider, "contentSizeProvider" );
            _contentSizeProvider = contentSizeProvider;
            BindContentSizeProvider();
        }

        protected BaseContentPlaceholder( object content, IContentSizeProvider contentSizeProvider )
        {
            Guard.ArgumentIsNotNull( content, "content" );
            Guard.ArgumentIsNotNull( contentSizeProvider, "contentSizeProvider" );
            _content = content;
            _contentSizeProvider = contentSizeProvider;
            BindContentSizeProvider();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Content
        {
            get { return _content; }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                // Example: 100 to 100.5 differs by more than double.Epsilon, so the value is
                // stored and Width is announced. Setting 100 again raises nothing.
                if( !Equals( _width, value ))
                {
                    _width = value;
                    OnPropertyChanged( WidthPropertyChangedEventArgs );
                }
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                if( !Equals( _height, value ))
                {
                    _height = value;
                    this.RaiseEvent( PropertyChanged, HeightPropertyChangedEventArgs );
                }
            }
        }

        protected void OnPropertyChanged( PropertyChangedEventArgs arguments )
        {
            var handler = PropertyChanged;
            if( handler != null )
            {
                handler( this, arguments );
            }
        }

        /// <summary>
        /// Returns false whenever either side is NaN, so assigning NaN always raises a
        /// notification, even over NaN. Past that, any difference larger than double.Epsilon counts
        /// as unequal, which in practice means exact equality.
        /// </summary>
        private static bool Equals( double x, double y )
        {
            if (double.IsNaN( x ) || double.IsNaN( y ))
            {
                return false;
            }

            if( Math.Abs( x - y ) > double.Epsilon )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Subscribes first, then copies the current size, so the first values arrive without
        /// waiting for a change event.
        /// </summary>
        private void BindContentSizeProvider()
        {
            _contentSizeChangedHandler = new WeakEventHandler<System.EventArgs>( OnContentSizeChanged );
            _contentSizeProvider.ContentSizeChanged += _contentSizeChangedHandler.Handler;
            UpdateContentSizeChanged();
        }

        private void OnContentSizeChanged( object sender, System.EventArgs e )
        {
            UpdateContentSizeChanged();
        }

        /// <summary>
        /// Width is assigned before Height, so listeners see the width notification first when both
        /// change.
        /// </summary>
        private void UpdateContentSizeChanged()
        {
            Width = _contentSizeProvider.ContentSize.Width;
            Height = _contentSizeProvider.ContentSize.Height;
        }

        /// <summary>
        /// Built once from property expressions and reused for every Width and Height notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs WidthPropertyChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs( ( BaseContentPlaceholder x ) => x.Width );
        private static readonly PropertyChangedEventArgs HeightPropertyChangedEventArgs = RaiseEventExtensions.GetPropertyChangedEventArgs( ( BaseContentPlaceholder x ) => x.Height );
    }
}
