namespace BrariVan.Controls.GridBox.Evaluators
{
    /// <summary>
    /// Reads a column's value from a row, for sorting and filtering.
    /// </summary>
    internal interface IValueEvaluator
    {
        object Evaluate(object source);
    }
}
