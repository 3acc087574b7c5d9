/*
 * Keys for combobox styles and the editable text box and template resources, each a
 * ComponentResourceKey scoped to CommonComboBoxes, so theme entries must be declared with that
 * type and the exact id shown.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries {
    /// <summary>
    /// Holds only static fields; no member here uses an instance.
    /// </summary>
    public class CommonComboBoxes
    {


        /// <summary>
        /// The editable text box and editable template keys have their own ids, apart from the
        /// style keys below, so each is looked up by its own entry.
        /// </summary>
        public static readonly ResourceKey ComboBoxEditableTextBoxKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "ComboBoxEditableTextBox");
        public static readonly ResourceKey ComboBoxEditableTemplateKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "ComboBoxEditableTemplate");

        public static readonly ResourceKey DefaultComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "DefaultComboboxStyle");

        /// <summary>
        /// Gets the Key for a combobox without a Dropdown button.
        /// </summary>
        /// <returns>
        /// The flat combobox style Key
        /// </returns>
        public static readonly ResourceKey FlatComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "FlatComboboxStyle");

        /// <summary>
        /// The dropdown, flat dropdown and embedded dropdown keys each have their own id; none is
        /// an alias of another or of the non-dropdown keys.
        /// </summary>
        public static readonly ResourceKey DropDownComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "DropDownComboboxStyle");

        public static readonly ResourceKey FlatDropDownComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "FlatDropDownComboboxStyle");

        public static readonly ResourceKey EmbeddedComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "EmbeddedComboboxStyle");

        public static readonly ResourceKey EmbeddedDropDownComboboxStyleKey = new ComponentResourceKey(typeof(CommonComboBoxes),
            "EmbeddedDropDownComboboxStyle");


    }
}
