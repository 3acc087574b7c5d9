/*
 * Declares mapping a session to an integer session number.
 */
namespace BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

public interface ISecondaryLoginCounter
{
    int GetSessionNumber(ISession session);
}
