/*
 * Pairs a private-bytes counter and a processor-time counter, so that one Update closes a sample
 * on both and one Reset clears both.
 */
namespace BrariVan.Toolbar.Model.Monitoring
{
    class ProcessGroupCounters
    {
        public ProcessGroupCounters()
        {
            PrivateBytes = new ArtificialSystemUtilizationCounter();
            ProcessorTime = new ArtificialSystemUtilizationCounter();
        }

        public ArtificialSystemUtilizationCounter PrivateBytes { get; }
        public ArtificialSystemUtilizationCounter ProcessorTime { get; }

        public void Update()
        {
            PrivateBytes.Update();
            ProcessorTime.Update();
        }

        public void Reset()
        {
            ProcessorTime.Reset();
            PrivateBytes.Reset();
        }
    }
}
