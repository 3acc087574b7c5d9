using System;
using System.Collections.Generic;

namespace BrariVan.Toolbar.Foundation.Instrumentation
{
    /// <summary>
    /// Times the steps of a long operation (startup, an app launch). Time spent waiting for the
    /// user inside an ExtractWaiting scope is left out of the steps.
    /// </summary>
    public interface IPerformanceMonitor
    {
        void StartTimer();

        void RecordStep(string description, StepReference reference = StepReference.None);

        /// <summary>
        /// A step spent waiting for a UI to show: it counts in UIDuration only.
        /// </summary>
        void RecordWaitingStep(string description);

        IDisposable ExtractWaiting();

        IReadOnlyList<PerformanceStep> GetSteps();

        void LogStartupInstrumentationReport(string name);
    }

    /// <summary>
    /// Marks steps whose duration is reported on its own.
    /// </summary>
    public enum StepReference
    {
        None,
        Start,
        MethodCall,
        AppDownload,
        GetLocationInformation,
        ApplicationPackaged,
        GetUnacceptedTermsEnd,
    }

    public sealed class PerformanceStep
    {
        public PerformanceStep(string description, StepReference reference, TimeSpan uiDuration, TimeSpan nonUIDuration)
        {
            Description = description;
            Reference = reference;
            UIDuration = uiDuration;
            NonUIDuration = nonUIDuration;
        }

        public string Description { get; }

        public StepReference Reference { get; }

        public TimeSpan UIDuration { get; }

        public TimeSpan NonUIDuration { get; }
    }
}
