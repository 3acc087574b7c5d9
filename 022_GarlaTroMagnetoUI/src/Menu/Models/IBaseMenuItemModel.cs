namespace GarlaTro.Magneto.UI.Menu.Models
{
    /// <summary>
    /// The model of one menu element held by a menu view part: a command, a sub menu or a
    /// separator, read from a menu component or from a menu element descriptor.
    /// </summary>
    internal interface IBaseMenuItemModel
    {
    }
}
