/*
 * Identifies one open view by its component key, the application entry point instance stored with
 * it, and whether it came from a saved layout. Nothing is checked, and equality is by reference.
 */
namespace GarlaTro.Magneto.MissionControl.Contracts
{
    public sealed class DesktopShellViewInstanceDto
    {
        public DesktopShellViewInstanceDto(string componentKey, DesktopShellApplicationEntryPointInstanceDto entryPoint, bool isRestoredFromLayout)
        {
            ComponentKey = componentKey;
            EntryPoint = entryPoint;
            IsRestoredFromLayout = isRestoredFromLayout;
        }

        public string ComponentKey { get; private set; }

        public DesktopShellApplicationEntryPointInstanceDto EntryPoint { get; private set; }

        public bool IsRestoredFromLayout { get; private set; }

        public override string ToString()
        {
            return $"ComponentKey: {ComponentKey}, EntryPoint: {EntryPoint}, IsRestoredFromLayout: {IsRestoredFromLayout}";
        }
    }
}
