using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
    /// <summary>
    /// Only the static keys are used. The instance has no state.
    /// </summary>
    public class CommonDateBoxes
    {
        public CommonDateBoxes()
        {
            // This is a style dictionary and doesn't need a constructor
        }

        /// <summary>
        /// These keys name CommonComboBoxes as their type, not this class. A matching resource must
        /// be declared with that same type and id.
        /// </summary>
        public static readonly ResourceKey SimpleDateBoxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes), "SimpleDateBoxStyle");
        public static readonly ResourceKey EmbeddedDateBoxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes), "EmbeddedDateBoxStyle");
    }
}
