using System;
using System.Runtime.Serialization;

namespace BrariVan.Common
{
    /// <summary>
    ///     Exception that represent fatal error from which application cannot recover.
    /// </summary>
    [Serializable]
    public class FatalException : Exception
    {
        #region Fields

        /// <summary>
        /// These three fields are set only by the longer constructors and stay null for the others
        /// and after deserialization, because the serialization constructor does not restore them.
        /// </summary>
        private readonly String _details;
        private readonly String _summary;
        private readonly String _caption;

        #endregion

        #region Public Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException(String message, Exception inner, String details)
            : base(message, inner)
        {
            // Details may be null; only the caption is checked for null.
            _details = details;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException(String message, Exception inner, String summary, String details)
            : this(message, inner, details)
        {
            // The chained constructor assigns details first, so both fields are set by the time
            // this body runs.
            _summary = summary;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        public FatalException(
            String message,
            Exception inner,
            String caption,
            String summary,
            String details)
            : this(message, inner, summary, details)
        {
            // This check runs after the chained constructors, so a null caption throws only after
            // the summary and details have been assigned.
            Guard.ArgumentIsNotNull(caption,"caption");

            _caption = caption;
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="FatalException" /> class.
        /// </summary>
        protected FatalException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets the details of this exception.
        /// </summary>
        public String Details
        {
            get
            {
                return _details;
            }
        }

        /// <summary>
        ///     Gets the summary text.
        /// </summary>
        public String Summary
        {
            get
            {
                return _summary;
            }
        }

        /// <summary>
        ///     Gets the caption(title).
        /// </summary>
        public String Caption
        {
            get
            {
                return _caption;
            }
        }

        #endregion
    }
}
