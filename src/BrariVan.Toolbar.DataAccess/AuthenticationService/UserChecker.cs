/*
 * Treats a user name as internal exactly when it ends with one fixed suffix, ignoring case.
 */
using System;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public static class UserChecker
    {
        public static bool IsUserInternal(string userName)
        {
            return userName.EndsWith("@db.example", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
