namespace BrariVan.Controls.DateBox
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using BrariVan.Common;
    using BrariVan.Common.Helpers;

    /// <summary>
    /// The complex date structure.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Design",
        "CA1066:ImplementIEquatableCorrectly",
        Justification = "Method Equals overrides parent and IEquatable")]
    public struct CompositeDate : IEquatable<CompositeDate>, IComparable, IComparable<CompositeDate>, IComparable<UtcTime>
    {
        #region Fields

        /// <summary>
        /// The entered text.
        /// </summary>
        private readonly string _text;

        /// <summary>
        /// The date in UTC.
        /// </summary>
        private readonly UtcTime? _date;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeDate"/> struct.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        /// <param name="date">
        /// The date.
        /// </param>
        public CompositeDate(string text, UtcTime? date)
        {
            // Either part may be null. Both null gives an empty value that equals
            // default(CompositeDate).
            _text = text;
            _date = date;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeDate"/> struct.
        /// </summary>
        /// <param name="text">
        /// The text.
        /// </param>
        public CompositeDate(string text)
            : this(text, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompositeDate"/> struct.
        /// </summary>
        /// <param name="date">
        /// The date.
        /// </param>
        public CompositeDate(UtcTime date)
            : this(null, date)
        {
        }

        #endregion Constructors and Destructors

        #region Public Properties

        /// <summary>
        /// Gets the entered text value.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text
        {
            get { return _text; }
        }

        /// <summary>
        /// Gets the date in UTC.
        /// </summary>
        /// <value>
        /// The date.
        /// </value>
        public UtcTime? Date
        {
            get { return _date; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            // Null and empty text both count as empty here. Equals compares text ordinally,
            // though, so (null, null) and ("", null) are both empty yet not equal.
            get { return Date == null && string.IsNullOrEmpty(Text); }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Compare two <see cref="CompositeDate"/> structs.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool operator ==(CompositeDate x, CompositeDate y)
        {
            return x.Equals(y);
        }

        /// <summary>
        /// Compare two <see cref="CompositeDate"/> structs.
        /// </summary>
        /// <param name="x">
        /// The x.
        /// </param>
        /// <param name="y">
        /// The y.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        public static bool operator !=(CompositeDate x, CompositeDate y)
        {
            return !x.Equals(y);
        }

        /// <summary>
        /// Check if two instance of <see cref="CompositeDate"/> is equal.
        /// </summary>
        /// <param name="other">
        /// The other <see cref="CompositeDate"/> instance to check.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/> value.
        /// </returns>
        public bool Equals(CompositeDate other)
        {
            // Text comparison is ordinal and case-sensitive. Two null dates compare equal through
            // Nullable equality.
            return string.Equals(other._text, _text, StringComparison.Ordinal) && other._date.Equals(_date);
        }

        /// <summary>
        /// Check if instance of the <see cref="CompositeDate"/> is equal to an object.
        /// </summary>
        /// <param name="obj">
        /// The given object instance.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/> value.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj is CompositeDate)
            {
                return this.Equals((CompositeDate)obj);
            }
            
            return false;
        }

        /// <summary>
        /// Get the current instance's hash code.
        /// </summary>
        /// <returns>
        /// The <see cref="int"/> value.
        /// </returns>
        public override int GetHashCode()
        {
            // A null date hashes as default(UtcTime), which keeps equal values hashing alike.
            return HashCodeHelper.GetHashCode(_text, _date.GetValueOrDefault());
        }

        /// <summary>
        /// Compare current instance of <see cref="CompositeDate"/> to the specific object.
        /// </summary>
        /// <param name="obj">
        /// The given object instance.
        /// </param>
        /// <returns>
        /// The <see cref="int"/> value.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Null sorts before every instance, following the IComparable convention.
            if (obj == null)
            {
                return 1;
            }

            // A boxed UtcTime is accepted and compared by date alone.
            var otherDate = obj as UtcTime?;
            if (otherDate != null)
            {
                return this.CompareTo(otherDate.Value);
            }

            var otherComposite = obj as CompositeDate?;
            // Objects that are neither a UtcTime nor a CompositeDate are rejected by the guard.
            Guard.ArgumentSatisfies(otherComposite != null, "obj", "Argument can not be casted to CompositeDate");
            return this.CompareTo(otherComposite.Value);
        }

        /// <summary>
        /// Compare current instance of <see cref="CompositeDate"/> to the specific instance.
        /// </summary>
        /// <param name="other">
        /// The other <see cref="CompositeDate"/> instance to check.
        /// </param>
        /// <returns>
        /// The <see cref="int"/> value.
        /// </returns>
        public int CompareTo(CompositeDate other)
        {
            // Values with a date sort after values without one. Dated values are ordered by date
            // only, so ("a", d) and (null, d) compare as 0 even though Equals is false.
            if (this.Date != null)
            {
                if (other.Date == null)
                {
                    return 1;
                    }
                return this.Date.Value.CompareTo(other.Date.Value);
            }
            
            if (other.Date != null)
            {
                return -1;
            }

            // Both undated: ordinal text order, where null sorts before any string, including the
            // empty one.
            return string.CompareOrdinal(this.Text, other.Text);
        }

        /// <summary>
        /// The compare to.
        /// </summary>
        /// <param name="other">
        /// The other.
        /// </param>
        /// <returns>
        /// The <see cref="int"/>.
        /// </returns>
        public int CompareTo(UtcTime other)
        {
            // Without a date this value is always less than any UtcTime, matching how undated
            // values sort before dated ones.
            if (!this.Date.HasValue)
            {
                return -1;
            }

            return this.Date.Value.CompareTo(other);
        }

        /// <summary>
        /// Gets a string representation.
        /// </summary>
        /// <returns>
        /// A string representation.
        /// </returns>
        public override string ToString()
        {
            // Null parts print as nothing; for example, text "abc" with no date gives "[, abc]".
            return string.Format("[{0}, {1}]", Date, Text);
        }

        #endregion Public Methods and Operators
    }
}
