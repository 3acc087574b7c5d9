/*
 * Fans related-application requests out to its subscribed observers through the base class's
 * ExecuteAsync, as the subject itself implements the same observer interface.
 * OnLaunchRelatedApplication only forwards the call to each observer. OnGetRelatedApplications
 * also passes an empty array as the default and Merge as the combiner, so the per-observer group
 * arrays come back as one array. The task factory goes to the base class and is checked for null
 * only after the base constructor has run.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace GarlaTro.Magneto.MissionControl
{
	internal sealed class RelatedApplicationsAmbassadorObserverSubject : BaseConnectableObservableSubject<IRelatedApplicationsAmbassadorObserver>,
		IRelatedApplicationsAmbassadorObserver
	{
		public RelatedApplicationsAmbassadorObserverSubject(TaskFactory taskFactory)
			: base(taskFactory)
		{
			Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
		}

		public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(string applicationInstanceId, IAmbassadorComponentDescriptor ambassadorComponentDescriptor)
		{
			return ExecuteAsync(
				observer => observer.OnGetRelatedApplications(applicationInstanceId, ambassadorComponentDescriptor),
				new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] { },
				values => Merge(values));
		}

		public Task OnLaunchRelatedApplication(string applicationInstanceId, string applicationIdentifier)
		{
			return ExecuteAsync(observer => observer.OnLaunchRelatedApplication(applicationInstanceId, applicationIdentifier));
		}

        /// <summary>
        /// Sizes the result from the summed lengths, then copies each array in turn at a running
        /// offset. For example, arrays of lengths 2 and 3 give a length-5 result, with the second
        /// array copied starting at index 2. Order follows the order of values, and neither values
        /// nor any element may be null, since Sum reads every Length.
        /// </summary>
        private DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] Merge(DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[][] values)
		{
			DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[] result = new DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[values.Sum(x => x.Length)];
			int destinationIndex = 0;

			foreach (var value in values)
			{
				Array.Copy(value, 0, result, destinationIndex, value.Length);
				destinationIndex += value.Length;
			}

			return result;
		}
	}
}
