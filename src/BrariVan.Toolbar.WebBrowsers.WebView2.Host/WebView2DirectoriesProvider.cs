/*
 * Supplies the user settings directory and the WebView2 log directory, each computed on first read
 * and then cached by a Lazy. The settings directory is the value of the toolbar.appDataDirectory
 * command-line argument. The log directory is read from WebView2HostApp.
 */
using System;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.CommandLine;

namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host
{
  [ManualRegistration]
  internal class WebView2DirectoriesProvider : IWebView2DirectoriesProvider, ISettingDirectoryProvider
  {
    private const string ToolbarAppDataParam = "toolbar.appDataDirectory";

    private readonly CommandLineArgumentParser _commandLineArgumentParser;
    private readonly Lazy<string> _userSettingsDirectory;
    private readonly Lazy<string> _WebView2LogDirectory;

    public WebView2DirectoriesProvider(string[] commandLineArgs)
    {
      _commandLineArgumentParser = new CommandLineArgumentParser("", commandLineArgs);
      // Lazy defers reading the argument and the static property until first use. Later reads
      // return the cached value even if the source has since changed.
      _userSettingsDirectory = new Lazy<string>(GetUserSettingsDirectory);
      _WebView2LogDirectory = new Lazy<string>(GetWebView2LogDirectory);
    }

    public string UserSettingsDirectory => _userSettingsDirectory.Value;
    public string WebView2LogDirectory => _WebView2LogDirectory.Value;

    private string GetUserSettingsDirectory()
    {
      return _commandLineArgumentParser.GetCommandLineArgumentValue(ToolbarAppDataParam);
    }

    private string GetWebView2LogDirectory()
    {
      return WebView2HostApp.WebView2LogDirectory;
    }
  }
}
