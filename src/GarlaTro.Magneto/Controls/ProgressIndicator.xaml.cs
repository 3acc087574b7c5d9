namespace GarlaTro.Magneto.Controls
{
    using System.Windows.Controls;

    /// <summary>
    /// <see cref="UserControl"/> which visualisation depends on underlying technology only
    /// </summary>
    internal partial class ProgressIndicator
    {
        #region Construction

        /// <summary>Initializes a new instance of the <see cref="ProgressIndicator" /> class.</summary>
        public ProgressIndicator()
        {
            // Builds the arc path and its Rotation transform from the markup; the rotation angle
            // starts at 0.
            this.InitializeComponent();
        }

        #endregion
    }
}
