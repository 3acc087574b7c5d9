/*
 * A popup entry carrying only a message. ToString returns that text unchanged.
 */
namespace BrariVan.Controls.AutobahnComboBoxUtils
{
    public class NoMatchesPopupItem
        : ISelectablePopupItem
    {
        public NoMatchesPopupItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }
}
