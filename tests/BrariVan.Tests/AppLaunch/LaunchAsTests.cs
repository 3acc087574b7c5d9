/*
 * Starts LaunchAsService with a process launcher and Lite manager that the test controls, then
 * checks the helper's start request end to end. The first test logs the toolbar in with an
 * AzureMFA session and launches for a LinkedSecondaryLogin session. It then parses the recorded
 * arguments with Lite's parser, decodes the first line of standard input as the assertions, and
 * checks what RegisterToolbarLite received. The second test makes Start throw and checks that the
 * exception leaves LaunchAppAs and the manager is never called.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchAs;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.ProcessLauncher;
using BrariVan.Toolbar.Foundation.Model.Lite;
using BrariVan.Toolbar.Foundation.Security;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Lite.Services.StartupParametersProvider;
using BrariVan.Tests.Foundation;
using Xunit;

namespace BrariVan.Tests.AppLaunch
{
    // An app launched under another session starts a helper Toolbar Lite: what it is started with
    // is read back with Lite's own command line parser and assertion decoder, and the helper is
    // handed to the Lite manager. The process start and the manager are the test's.
    public class LaunchAsTests
    {
        [Fact]
        public async Task The_helper_toolbar_starts_with_the_app_the_login_types_the_pipes_and_the_assertions_and_is_registered()
        {
            // The toolbar's own login supplies the parent login type, AzureMFA, which the helper
            // must receive as ParentLoginType.
            var context = new ToolbarContext();
            context.LoggedIn(new ToolbarUpdaterTests.Fake<ISession>().Returns("LoginType", LoginType.AzureMFA).Returns("UserLogin", "carol").Object);
            // The launched-as session carries only a web SSO assertion. With no CIDP assertion,
            // the helper is told CIDP is unavailable and CidpSaml decodes as null.
            var session = new ToolbarUpdaterTests.Fake<ISession>().Returns("LoginType", LoginType.LinkedSecondaryLogin)
                .Returns("UserLogin", "carol.ops").Returns("SamlAssertion", "<saml/>".ToSecureString()).Object;
            var app = new ToolbarUpdaterTests.Fake<ILaunchable>().Returns("AppKey", "Notes").Returns("Name", "Notes").Object;
            // The Start handler sets this, so the test can inspect the exact request once the
            // launch returns.
            IProcessLaunchRequest request = null;
            // Only its identity matters: the manager must be given this very object.
            var helper = new ToolbarUpdaterTests.Fake<IProcessDescription>().Object;
            var starts = new ToolbarUpdaterTests.Fake<IAppProcessLauncher>().On("Start", args =>
            {
                request = (IProcessLaunchRequest)args[0];
                return Task.FromResult(helper);
            });
            var directories = new ToolbarUpdaterTests.Fake<IToolbarDirectoriesProvider>()
                .Returns("LiteFilePath", "/opt/toolbar/BrariVan.Toolbar.Lite.exe").On("GetAppLogDirectory", args => "/var/log/toolbar/" + args[0]);
            var manager = new ToolbarUpdaterTests.Fake<IToolbarLiteManager>();
            var service = new LaunchAsService(context, directories.Object, starts.Object, manager.Object);

            await service.LaunchAppAs(app, LaunchReferrer.SecondaryLogin, session);

            Assert.Equal("/opt/toolbar/BrariVan.Toolbar.Lite.exe", request.FileName);
            // Splitting on single spaces gives the parser its tokens; none of the values in this
            // test contains a space.
            var arguments = new LiteCommandLineParametersParser().Parse(request.Arguments.Split(' '));
            Assert.Equal(new[] { "Notes" }, arguments.AppKeys);
            Assert.Equal("Notes", arguments.AppName);
            Assert.Equal("carol.ops", arguments.UserCredentials.UserName);
            Assert.Equal(LoginType.LinkedSecondaryLogin, arguments.LoginType);
            Assert.Equal(LoginType.AzureMFA, arguments.ParentLoginType);
            // Web SSO counts as available because the session has a SAML assertion; CIDP does not.
            Assert.True(arguments.IsWebSsoAvailable);
            Assert.False(arguments.IsCidpAvailable);
            // Pipe handle values are made at launch time, so only their presence is checked.
            Assert.False(string.IsNullOrEmpty(arguments.PipeInHandle));
            Assert.False(string.IsNullOrEmpty(arguments.PipeOutHandle));
            Assert.Contains("ngl.logDirectory=/var/log/toolbar/Notes", request.Arguments);
            // The assertions travel on standard input, not on the command line, and the first line
            // holds them.
            var samls = ToolbarLiteHelper.DecodeSamls(new StringReader(request.StandardInput).ReadLine());
            Assert.Equal("<saml/>", samls.WebSsoSaml.ToPlainString());
            Assert.Null(samls.CidpSaml);

            // Of the RegisterToolbarLite arguments, only the user login, the flag, the helper
            // process and the app are checked; positions 3 and 4 are not.
            var registered = Assert.Single(manager.Args("RegisterToolbarLite"));
            Assert.Equal("carol.ops", registered[0]);
            Assert.Equal(true, registered[1]);
            Assert.Same(helper, registered[2]);
            Assert.Same(app, registered[5]);
        }

        [Fact]
        public async Task A_helper_that_fails_to_start_is_not_registered()
        {
            // The handler throws, so Start never hands back a process.
            var starts = new ToolbarUpdaterTests.Fake<IAppProcessLauncher>().On("Start", _ => throw new IOException("no such file"));
            var manager = new ToolbarUpdaterTests.Fake<IToolbarLiteManager>();
            // A context with no login and a directories provider with no answers are enough here,
            // because the start fails before the manager is involved.
            var service = new LaunchAsService(new ToolbarContext(), new ToolbarUpdaterTests.Fake<IToolbarDirectoriesProvider>().Object, starts.Object, manager.Object);
            var session = new ToolbarUpdaterTests.Fake<ISession>().Returns("UserLogin", "carol.ops").Object;

            // The IOException leaves LaunchAppAs as it was thrown; it is not turned into a
            // returned result.
            await Assert.ThrowsAsync<IOException>(() => service.LaunchAppAs(new ToolbarUpdaterTests.Fake<ILaunchable>().Object, LaunchReferrer.SecondaryLogin, session));

            // Calls lists every call made on the manager, so an empty list means there was not
            // even a partial registration.
            Assert.Empty(manager.Calls);
        }
    }
}
