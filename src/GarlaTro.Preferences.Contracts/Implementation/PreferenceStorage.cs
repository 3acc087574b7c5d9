/*
 * Holds one preference at one path. Reads load the stored string through IPreferenceService and
 * deserialize it into Preference<T>, while writes serialize the value and save it. After each
 * successful save the value is reloaded and pushed to every live subscriber. Subscribers sit in a
 * list guarded by a lock, and each new subscription also gets the current value once through its
 * own load. All continuations run on the task factory's scheduler.
 */
namespace GarlaTro.Preferences.Contracts.Implementation;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Infrastructure.Contracts;

internal sealed class PreferenceStorage<T> : IPreferenceStorage<T>
{
    /// <summary>
    /// The disposed flag stops delivery even for a notification already in flight, because the
    /// owner delivers to a snapshot of the list.
    /// </summary>
    private sealed class Subscription : IDisposable
    {
        private readonly PreferenceStorage<T> _owner;
        private readonly Action<Preference<T>> _observer;
        private volatile bool _disposed;

        public Subscription(PreferenceStorage<T> owner, Action<Preference<T>> observer)
        {
          _owner = owner;
          _observer = observer;
          // A new subscriber gets the current value without waiting for a write; this load starts
          // before the subscription is added to the owner's list.
          owner.GetValueAsync().ContinueWith(OnNext, owner._taskFactory.Scheduler);
        }

        public void Dispose()
        {
          // A second Dispose does nothing; volatile makes the flag visible to continuations on
          // other threads.
          if (!_disposed)
          {
            _disposed = true;
            _owner.Unsubscribe(this);
          }
        }

        public void OnNext(Preference<T> preference)
        {
          if (!_disposed)
          {
            _observer(preference);
          }
        }

        private void OnNext(Task<Preference<T>> task)
        {
          // A failed load reaches the observer as an empty Preference with HasValue false, not as
          // an exception.
          var preference = task.Exception == null ? task.Result : default(Preference<T>);
          OnNext(preference);
        }
    }

    private readonly string _path;
    private readonly IPreferenceService _preferenceService;
    private readonly ISerializer _serializer;
    private readonly TaskFactory _taskFactory;
    private readonly List<Subscription> _observers = new List<Subscription>();

    public PreferenceStorage(string path, IPreferenceService preferenceService, ISerializer serializer, TaskFactory taskFactory)
    {
      Guard.ArgumentIsNotNull(path, "path");
      Guard.ArgumentIsNotNull(serializer, "serializer");
      Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
      Guard.ArgumentIsNotNull(preferenceService, "preferenceService");

      _path = path;
      _preferenceService = preferenceService;
      _serializer = serializer;
      _taskFactory = taskFactory;
    }

    public string Path
    {
      get { return _path; }
    }

    public IDisposable Subscribe(IObserver<Preference<T>> observer)
    {
      Guard.ArgumentIsNotNull(observer, "observer");

      // Only OnNext is forwarded; the observer's OnError and OnCompleted are never called.
      return Subscribe(observer.OnNext);
    }

    public IDisposable Subscribe(Action<Preference<T>> observer)
    {
      Guard.ArgumentIsNotNull(observer, "observer");

      Subscription subscription = new Subscription(this, observer);
      lock (_observers)
      {
        _observers.Add(subscription);
      }

      return subscription;
    }

    public Task<Preference<T>> GetValueAsync()
    {
        return _preferenceService.LoadPreferenceAsync(Path)
            .ContinueWith(task =>
            {
                // A null or empty stored string means no value. task.Result rethrows a failed
                // load, so the returned task faults.
                if (string.IsNullOrEmpty(task.Result))
                {
                    return default(Preference<T>);
                }

                var deserialized = _serializer.DeserializeFromString<T>(task.Result);
                // A deserialized null is also treated as no value.
                return deserialized == null ? default(Preference<T>) : new Preference<T>(deserialized);
            }, _taskFactory.Scheduler);
    }

    public Task WriteAsync(T value)
    {
      // Serializing inside the task makes serializer errors fault the returned task instead of
      // throwing from WriteAsync; Unwrap flattens the nested Task<Task>.
      return _taskFactory.StartNew(() =>
      {
        var serialized = _serializer.SerializeToString(value);
        return _preferenceService.SavePreferenceAsync(Path, serialized)
            .ContinueWith(saveTask =>
            {
                // Wait rethrows a failed save, which faults the write and skips OnUpdated, so
                // subscribers are notified only after a successful save.
                saveTask.Wait();
                OnUpdated();
            }, _taskFactory.Scheduler);

      }).Unwrap(_taskFactory.Scheduler);
    }

    private void OnUpdated()
    {
      // Subscribers get the value as reloaded from the service, not the value that was passed to
      // WriteAsync.
      GetValueAsync().ContinueWith(OnNext, _taskFactory.Scheduler);
    }

    private void Unsubscribe(Subscription subscription)
    {
      lock (_observers)
      {
        _observers.Remove(subscription);
      }
    }

    private void OnNext(Task<Preference<T>> task)
    {
      var preference = task.Exception == null ? task.Result : default(Preference<T>);
      Subscription[] observers;
      lock (_observers)
      {
        // Taking a snapshot under the lock lets observers subscribe or dispose during delivery
        // without changing the list being iterated.
        observers = _observers.ToArray();
      }

      foreach (var observer in observers)
      {
        observer.OnNext(preference);
      }
    }
}
