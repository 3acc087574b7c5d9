/*
 * Keeps the latest per-window layout and serves it both as a stream and as a current value.
 * Initialize subscribes to the layout stream provider, converts each item, drops null conversions
 * and consecutive repeats, and feeds the rest into a BehaviorSubject that GetLayoutStream and
 * GetCurrentLayout both read.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using Generated.BrariVan;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.ToolbarPlexusApi
{
    /// <summary>
    /// Represents a provider that provides whole per window layout.
    /// Complements <see cref="IWindowLayoutActionService"/> which reports only window rectangles.
    /// </summary>
    [ManualRegistration]
    internal class WholePerWindowLayoutProvider : IWholePerWindowLayoutProvider,
                                                  IToolbarApplicationService
    {
        private static readonly PerWindowLayoutResponse EmptyPerWindowLayoutResponse = new PerWindowLayoutResponse();

        private readonly Lazy<IPerWindowLayoutStreamProvider> _perWindowLayoutStreamProvider;
        private readonly Lazy<IPerWindowLayoutConverter> _perWindowLayoutConverter;

        /// <summary>
        /// Seeded with an empty response, so until Initialize has run and a first layout arrives,
        /// GetCurrentLayout returns an empty layout and new subscribers receive it at once.
        /// </summary>
        private readonly BehaviorSubject<PerWindowLayoutResponse> _layoutSubject = new BehaviorSubject<PerWindowLayoutResponse>(EmptyPerWindowLayoutResponse);
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public WholePerWindowLayoutProvider(Lazy<IPerWindowLayoutStreamProvider> perWindowLayoutStreamProvider,
            Lazy<IPerWindowLayoutConverter> perWindowLayoutConverter
            )
        {
            _perWindowLayoutStreamProvider = perWindowLayoutStreamProvider;
            _perWindowLayoutConverter = perWindowLayoutConverter;
        }

        public Task Initialize()
        {
            // The Lazy dependencies are resolved here, not in the constructor; because the subject
            // itself is the subscriber, completion or an error of the source stream also ends the
            // subject.
            _disposable.Add(_perWindowLayoutStreamProvider.Value.PerWindowLayoutStream
                .Select(item => _perWindowLayoutConverter.Value.ConvertSafe(item))
                .Where(response => response != null)
                .DistinctUntilChanged()
                .Subscribe(_layoutSubject)
            );

            return TaskHelper.CompletedTask;
        }

        public IObservable<PerWindowLayoutResponse> GetLayoutStream()
        {
            // Returned as an observable, so subscribers first get the current value, then each
            // distinct non-null layout.
            return _layoutSubject;
        }

        public PerWindowLayoutResponse GetCurrentLayout()
        {
            return _layoutSubject.Value;
        }
    }
}
