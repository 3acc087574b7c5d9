/*
 * Abstract contract giving automation ids and tooltips for magnetism and title areas, plus a
 * group-moving check.
 */
namespace GarlaTro.Magneto.UI.Windows
{
    internal abstract class MagnetoWindowGrouppingStrategy
    {
        public abstract string MagnetismAreaAutomationId { get; }

        public abstract string TitleAreaAutomationId { get; }

        public abstract string MagnetismAreaToolTip { get; }

        public abstract string TitleAreaToolTip { get; }

        public abstract bool IsGroupMoving();
    }
}
