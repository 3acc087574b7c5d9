/*
 * Holds one secondary login entry; only Name is written by Newtonsoft.Json, while the linked flag
 * and its ISession stay in memory and are skipped.
 */
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.Authentication;
using BrariVan.Toolbar.Foundation.Model.Authentication;
using Newtonsoft.Json;

namespace BrariVan.Toolbar.Foundation.Model.SecondaryLogins
{
    internal sealed class LoginItem : ILoginItem
    {
        public string Name { get; set; }
        [JsonIgnore] public bool IsLinked { get; set; }
        [JsonIgnore] public ISession Session { get; set; }
    }
}
