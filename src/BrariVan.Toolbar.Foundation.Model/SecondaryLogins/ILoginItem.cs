/*
 * A secondary login item with a name, a link flag and a settable session. Also declares a cache of
 * such items that supports find, list, add-or-update, delete, modify by name, and a
 * collection-updated event.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace BrariVan.Toolbar.Foundation.Model.SecondaryLogins;

public interface ILoginItem
{
    string Name { get; }
    bool IsLinked { get; }
    ISession Session { get; set; }
}

public interface ISecondaryLoginCache
{
    event Action SecondaryLoginCollectionUpdated;
    ILoginItem Find(string name);
    ILoginItem[] GetAll();
    void AddOrUpdateSecondaryLogin(ISession login);

    void DeleteSecondaryLogin(ILoginItem loginItem);
    void ModifySecondaryLogin(ILoginItem loginItem, string name);
}
