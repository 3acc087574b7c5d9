using System;
using System.Reactive.Subjects;

namespace BrariVan.Controls.GridBox
{
    /// <summary>
    /// A list seen as a stream of change events: it publishes the changes made to it, and applies
    /// the changes pushed into it through OnNext.
    /// </summary>
    internal interface IAbstractList<T> : ISubject<AbstractListChangeEvent<T>>, IDisposable
    {
    }
}
