/*
 * Supplies credentials for automated login; Login receives the password as a base64 string.
 */
using System.Net;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login {
  public interface IAutomationCredentialsProvider {
    Task<NetworkCredential> GetProvidedCredentials();
    void Login(string username, string passwordBase64);
  }
}
