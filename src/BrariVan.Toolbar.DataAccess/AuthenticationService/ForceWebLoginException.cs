/*
 * An exception that carries a ForceWebLoginCommand and an optional user name and password. It also
 * holds a shared BiDictionary that pairs the commands with lowercase text names.
 */
using BrariVan.Toolbar.Foundation.Collections;
using System;

namespace BrariVan.Toolbar.DataAccess.AuthenticationService
{
    public class ForceWebLoginException : Exception
    {
        public static readonly BiDictionary<ForceWebLoginCommand, string> ForceWebLoginCommandMap = new BiDictionary<ForceWebLoginCommand, string>();

        public ForceWebLoginException(ForceWebLoginCommand command, string userName = null, string password = null)
        {
            Command = command;
            UserName = userName;
            Password = password;
        }

        public ForceWebLoginCommand Command { get; private set; }

        public string UserName { get; private set; }

        public string Password { get; private set; }

        /// <summary>
        /// Fills the map once, before the type is first used. The map holds four pairs, so a
        /// command not listed here has no text name.
        /// </summary>
        static ForceWebLoginException()
        {
            ForceWebLoginCommandMap.Add(ForceWebLoginCommand.AutoLogin, "autologin");
            ForceWebLoginCommandMap.Add(ForceWebLoginCommand.ResetPassword, "resetpassword");
            ForceWebLoginCommandMap.Add(ForceWebLoginCommand.RegisterSecurityDevice, "registersecuritydevice");
            ForceWebLoginCommandMap.Add(ForceWebLoginCommand.QRCodeLogin, "qrcodelogin");
        }
    }
}
