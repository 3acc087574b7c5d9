/*
 * Supplies a user name by falling back, in order, through the live session's login, the name from
 * the last session, the last attempted login, and finally an anonymous name derived from the
 * machine. Initialize supplies the context and the last-session name, and OnLoginAttempt records
 * each attempted name.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model
{
  [ManualRegistration]
  public class UserNameProvider : ILoginAttemptListener, IUserNameProvider
  {
    private static ILog Log = LogManager.GetLogger<UserNameProvider>();

    private IToolbarContext _toolbarContext;
    private string _lastAttemtedUsername;
    private string _lastSessionUsername;
    private Lazy<string> _staticAnonymousUsernameProvider = new Lazy<string>(GenerateStaticGuid);

    public void Initialize(IToolbarContext toolbarContext, string lastSessionUsername)
    {
      _toolbarContext = toolbarContext;
      _lastSessionUsername = lastSessionUsername;
    }

    /// <summary>
    /// Before Initialize the context is null, so the chain skips straight to the later fallbacks.
    /// </summary>
    public string UserName =>
      _toolbarContext?.Session?.UserLogin ??
      _lastSessionUsername ??
      _lastAttemtedUsername ??
      _staticAnonymousUsernameProvider.Value;

    private static string GenerateStaticGuid()
    {
      try
      {
        using var md5 = MD5.Create();
        // MD5 yields 16 bytes, exactly what the Guid constructor takes, so the same machine name
        // gives the same "anon-" name on every run; only when hashing fails does a random Guid
        // make the name vary.
        var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
        var guid = new Guid(hash);

        return $"anon-{guid}";
      }
      catch (Exception e)
      {
        Log.Error("Failed to generate static Guid", e);
        return $"anon-{Guid.NewGuid()}";
      }
    }

    public void OnLoginAttempt(string loginAttemptUsername)
    {
      _lastAttemtedUsername = loginAttemptUsername;
    }
  }
}
