using System;

namespace BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models
{
    public static class WebssoIdMasker
    {
        public static string MaskWebSsoId(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return email;
            }

            email = email.Trim();
            // Ids this short have too few characters to keep any visible, so every character is
            // masked.
            if (email.Length < 3)
            {
                return DumbMasking(email);
            }

            int indexOfAtSign = email.IndexOf('@');
            int indexOfDot = email.IndexOf('.');
            if (indexOfDot > 0 &&
                indexOfDot < indexOfAtSign)
                //case when email is like "firstname.lastname@domain"
                //we mask the symbols adjacent to the "." and keep the rest visible
            {
                if (indexOfAtSign - indexOfDot > 1)
                //case when there is something between the dot and @ so the dot isn't adjacent to @
                {
                    return MaskSymbolsAroundDot(email, indexOfDot);
                }

                //if the email is like "abc.@domain" - we don't apply the standard case
                //and apply the one when we mask the letters before "@"
                return MaskSymbolsBeforeSign(email, indexOfAtSign);
            }

            if (indexOfAtSign == -1 &&
                indexOfDot > 0 &&
                (email.Length - indexOfDot) > 1)
                //case like "firstname.lastname" wasn't caught in "if" before because indexOfAtSign == -1
                //check that there's 1 symbol or more after the dot
            {
                return MaskSymbolsAroundDot(email, indexOfDot);
            }

            if (indexOfAtSign > 0 && (indexOfDot == -1 || indexOfDot > indexOfAtSign))
                //case when email is like "login@domain" or when the dot is in the domain name
                //we mask the two characters before the "@" sign
            {
                return MaskSymbolsBeforeSign(email, indexOfAtSign);
            }

            // Reached for a leading dot, a leading "@", or a trailing dot with no "@"; the last
            // two characters are starred.
            return DumbMasking(email);
        }

        private static string MaskSymbolsAroundDot(string email, int indexOfDot)
        {
            // Replaces the character on each side of the dot: "john.smith@x" becomes
            // "joh*.*mith@x"; needs a character before and after the dot.
            return email.Substring(0, indexOfDot - 1) + "*.*" + email.Substring(indexOfDot + 2);
        }

        private static string MaskSymbolsBeforeSign(string email, int indexOfAtSign)
        {
            // Stars the two characters before "@"; "ab@x" becomes "**@x", and with one character
            // "a@x" only one star is used.
            return email.Substring(0, Math.Max(indexOfAtSign - 2, 0)) + new string('*', Math.Min(2, indexOfAtSign)) + email.Substring(indexOfAtSign);
        }

        private static string DumbMasking(string email)
        {
            if (email.Length > 2)
            {
                return email.Substring(0, email.Length - 2) + "**";
            }

            // Inputs of one or two characters become all stars, so nothing of a short id stays
            // visible.
            return new string('*', Math.Min(2, email.Length));
        }
    }
}
