/*
 * Exercises the login form's credential view model. Errors are looked up through IDataErrorInfo by
 * field name. CreditsFilled holds only when the user name looks like an email address and a
 * password is present.
 */
using System.ComponentModel;
using System.Security;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login;
using BrariVan.Toolbar.Foundation.UI.Dialogs.SplashScreen.Login.CredentialControl;
using Xunit;

namespace BrariVan.Tests.FoundationUI
{
    public class CredentialControlTests
    {
        /// <summary>
        /// Builds a SecureString by appending each character of the text.
        /// </summary>
        private static SecureString Secret(string text)
        {
            var secret = new SecureString();
            foreach (var c in text) secret.AppendChar(c);
            return secret;
        }

        [Fact]
        public void The_login_form_shows_a_notification_against_the_field_it_names()
        {
            var credentials = new CredentialControlViewModel("Password", "Enter your Password", "Username:", true, null);
            var errors = (IDataErrorInfo)credentials;

            // NotificationCause.Password ties the message to the "Password" field only.
            credentials.Notification = new NotificationViewModel("Wrong password", NotificationType.Warning, NotificationCause.Password);

            Assert.Equal("Wrong password", errors["Password"]);
            // A field without a notification yields string.Empty rather than null.
            Assert.Equal(string.Empty, errors["UserName"]);
        }

        [Fact]
        public void Credentials_count_as_filled_only_with_an_email_like_name_and_a_password()
        {
            var credentials = new CredentialControlViewModel("Password", "Enter your Password", "Username:", true, "  Bob@Example.COM ");
            Assert.Equal("bob@example.com", credentials.UserName);
            Assert.False(credentials.CreditsFilled());

            credentials.Password = Secret("pw");
            Assert.True(credentials.CreditsFilled());

            // "bob" has no email form, so a password alone is not enough.
            credentials.UserName = "bob";
            Assert.False(credentials.CreditsFilled());

            credentials.UserName = "bob@example.com";
            // ClearPassword empties the password, so a valid name alone no longer counts as
            // filled.
            credentials.ClearPassword();
            Assert.False(credentials.CreditsFilled());
        }
    }
}
