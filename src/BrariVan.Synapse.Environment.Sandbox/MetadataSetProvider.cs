/*
 * Reads a metadata repository file and a service map file, converts both to model objects and
 * publishes them together as one metadata set through a replay subject. The constructor loads
 * once. Each later RaiseMetadataUpdate call re-reads both files and pushes a new set, which an
 * internal subscription records as LatestMetadataSet. Dispose completes the stream and then tears
 * down the subject and that subscription together.
 */
using System;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Xml.Extensions;
using BrariVan.Synapse.Model.Xml.Serialization;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using IMetadataSet = BrariVan.Synapse.Model.Aggregation.IMetadataSet;

namespace BrariVan.Synapse.Environment.Sandbox
{
    public class MetadataSetProvider : IMetadataSetProvider
    {
        private readonly string _metadataRepositoryPath;
        private readonly string _serviceMapPath;
        /// <summary>
        /// Keeps the last three sets, so an observer that subscribes late first receives up to
        /// three earlier sets.
        /// </summary>
        private readonly ReplaySubject<IMetadataSet> _subject;
        private readonly CompositeDisposable _anchors;
        /// <summary>
        /// Volatile so that a thread reading LatestMetadataSet sees the newest set written by the
        /// subscription callback.
        /// </summary>
        private volatile IMetadataSet _latestMetadataSet;
        private bool _disposed;

        private const int ReplayBufferSize = 3;
        private static readonly MetadataRepositorySerializer MetadataRepositorySerializer = new MetadataRepositorySerializer();
        private static readonly ServiceMapSerializer ServiceMapSerializer = new ServiceMapSerializer();

        public MetadataSetProvider(string metadataRepositoryPath, string serviceMapPath)
        {
            _metadataRepositoryPath = metadataRepositoryPath;
            _serviceMapPath = serviceMapPath;
            _anchors = new CompositeDisposable();
            _subject = new ReplaySubject<IMetadataSet>(ReplayBufferSize);
            _anchors.Add(_subject);
            // This subscription exists before the first push on the next line, so
            // LatestMetadataSet is already set when the constructor returns.
            _anchors.Add(_subject.Subscribe(x => { _latestMetadataSet = x; }));
            RaiseMetadataUpdate();
        }

        public IMetadataSet LatestMetadataSet
        {
            get { return _latestMetadataSet; }
        }

        public void RaiseMetadataUpdate()
        {
            // Any exception from reading or converting either file propagates out of this method,
            // and out of the constructor on the first load.
            var repo = MetadataRepositorySerializer.Deserialize(_metadataRepositoryPath).ConvertToModel();
            var serviceMap = ServiceMapSerializer.Deserialize(_serviceMapPath).ConvertToModel();
            // The set is named with the local short time string, such as 3:45 PM depending on
            // culture, so two updates within one minute share a name.
            IMetadataSet metadataSet = new MetadataSet(DateTime.Now.ToShortTimeString(), serviceMap, repo);
            _subject.OnNext(metadataSet);
        }

        public IDisposable Subscribe(IObserver<IMetadataSet> observer)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("Cannot subscribe to a disposed instance.");
            }

            return _subject.Subscribe(observer);
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                // Completion is sent before disposal because a disposed subject would throw
                // instead of notifying current observers.
                _subject.OnCompleted();
                _anchors.Dispose();
            }
        }
    }
}
