namespace BrariVan.Controls.DateBox
{
    using BrariVan.Controls.Converters;

    /// <summary>
    /// The set of extensions that helps with <see cref="CompositeDate"/> utilities.
    /// </summary>
    public static class ComplexDateExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Construct full string representation.
        /// </summary>
        /// <param name="date">
        /// The date.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public static string ToStringRepresentation(this CompositeDate date)
        {
            // Text takes priority over Date: typed text is shown as entered even when a date is
            // also set. When both are empty, the result is an empty string.
            var representation = string.Empty;
            if (!string.IsNullOrEmpty(date.Text))
            {
                representation = date.Text;
            }
            else if (date.Date != null)
            {
                // The date is formatted through the shared date converter, with no target type,
                // parameter or culture passed.
                representation = 
                    (string)DateTimeToStringConverter.Date.Convert(date.Date.Value, null, null, null);
            }

            return representation;
        }

        #endregion
    }
}
