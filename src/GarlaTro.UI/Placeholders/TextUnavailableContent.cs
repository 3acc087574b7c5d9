/*
 * Exposes a title as live text with a change event, for placeholders that say some content is
 * unavailable. The Create overloads wrap a plain string in a TitleComponentPart or accept an
 * existing part. The CreateWithUnavailableSuffix overloads first wrap the part in a decorator that
 * applies the resource format. Text is read from the part on every access, and each TitleChanged
 * from it is re-raised as TextChanged.
 */
using System;
using BrariVan.Common;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity.ComponentParts;
using GarlaTro.UI.Utility;
using Resources = GarlaTro.UI.Properties.Resources;

namespace GarlaTro.UI.Placeholders
{
    public sealed class TextUnavailableContent
    {
        private readonly ITitleComponentPart _controller;
        private readonly WeakEventHandler<PropertyChangedEventArgs<string>> _weakEventHandler;

        /// <summary>
        /// Private, so instances come only from the Create factories, which check the part first.
        /// The subscription goes through a weak wrapper kept in a field.
        /// </summary>
        private TextUnavailableContent( ITitleComponentPart controller )
        {
            _controller = controller;
            _weakEventHandler = new WeakEventHandler<PropertyChangedEventArgs<string>>( OnTitleChanged );
            controller.TitleChanged += _weakEventHandler.Handler;
        }

        public event EventHandler TextChanged;

        public string Text
        {
            // Not cached: each read returns the part's current Title, so it stays in step with
            // TextChanged.
            get { return _controller.Title; }
        }

        public static TextUnavailableContent Create( string text )
        {
            return Create( new TitleComponentPart
                               {
                                   Title = text
                               } );
        }

        public static TextUnavailableContent Create( ITitleComponentPart titleComponentPart )
        {
            Guard.ArgumentIsNotNull( titleComponentPart, "titleComponentPart" );
            return new TextUnavailableContent( titleComponentPart );
        }

        public static TextUnavailableContent CreateWithUnavailableSuffix( string text )
        {
            return CreateWithUnavailableSuffix( new TitleComponentPart
                                                    {
                                                        Title = text
                                                    } );
        }

        public static TextUnavailableContent CreateWithUnavailableSuffix( ITitleComponentPart titleComponentPart )
        {
            Guard.ArgumentIsNotNull( titleComponentPart, "titleComponentPart" );

            // The decorator wraps the given part, so the resulting Text is the inner title run
            // through Resources.IsNotAvailableFormat.
            return Create( new FormatTitleComponentPartDecorator( titleComponentPart, Resources.IsNotAvailableFormat ) );
        }

        private void OnTitleChanged( object sender, PropertyChangedEventArgs<string> e )
        {
            // Forwards the original title-change arguments as the TextChanged event data.
            this.RaiseEvent( TextChanged, e );
        }
    }
}
