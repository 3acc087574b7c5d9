/*
 * Carries the settings a message box view model reads. Plain properties are set by the builder,
 * while a content factory and a result callback are stored privately and reached only through
 * GetContent and Callback. Both With methods return the same instance so calls can be chained.
 */
using System;
using System.Windows;

namespace GarlaTro.Magneto.UI.MessageBox
{
    internal sealed class MagnetoMessageBoxParameters : IMagnetoMessageBoxParameters
    {
        private Func<object> _contentFactory;
        private Action<MessageBoxResult> _callback;

        public string Caption { get; set; }

        public MessageBoxResult DefaultResult { get; set; }

        public string ButtonOkText { get; set; }

        public string ButtonYesText { get; set; }

        public string ButtonNoText { get; set; }

        public string ButtonCancelText { get; set; }

        public MessageBoxButton Buttons { get; set; }

        public MessageBoxImage Image { get; set; }

        public bool WithCopyInfo { get; set; }

        public MagnetoMessageBoxParameters WithContent(Func<object> contentFactory)
        {
            this._contentFactory = contentFactory;
            return this;
        }

        public IMagnetoMessageBoxParameters WithCallback(Action<MessageBoxResult> callback)
        {
            this._callback = callback;
            return this;
        }

        /// <summary>
        /// Runs the factory on every call, so a factory that builds a new object yields a new
        /// object each time; with no factory set, the result is null.
        /// </summary>
        public object GetContent()
        {
            return this._contentFactory?.Invoke();
        }

        /// <summary>
        /// Does nothing when no callback was given.
        /// </summary>
        public void Callback(MessageBoxResult result)
        {
            this._callback?.Invoke(result);
        }
    }
}
