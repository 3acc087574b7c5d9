namespace GarlaTro.Magneto.UI.Windows
{
    /// <summary>
    /// A component that is handed the add-tab service when it is created (AddTabCommandProvider).
    /// </summary>
    public interface IAddTabServiceConsumer
    {
        IAddTabService AddTabService { set; }
    }
}
