/*
 * Security questions screen whose ValidationTask yields a bool result.
 */
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.SetSecurityQuestions
{
    public interface ISetSecurityQuestionsViewModel : ISplashScreenContent
    {
        Task<bool> ValidationTask { get; }
    }
}
