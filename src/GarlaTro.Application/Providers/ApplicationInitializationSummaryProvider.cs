/*
 * Builds an initialization summary once, in the constructor, from the per-component summaries and
 * an overall success flag. It serves the summary as a completed task and also exposes a Boolean
 * permission that mirrors the summary's IsSucceeded. Both lookups ignore the prerequisite passed
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.Application.Contracts;
using GarlaTro.Application.Properties;
using GarlaTro.Contracts.Prerequisites;
using BrariVan.Common.Extensions;

namespace GarlaTro.Application.Providers
{
	public sealed class ApplicationInitializationSummaryProvider : IPrerequisiteProvider<ApplicationInitializationSummary>, IPrerequisiteProvider<Boolean>
	{
		private readonly Task<Boolean>                         _permissionTask;
		private readonly Task<ApplicationInitializationSummary> _summaryTask;

		public ApplicationInitializationSummaryProvider(ComponentInitializationSummary[] components, Boolean succeeded)
		{
			Guard.ArgumentIsNotNull(components, nameof(components));

			ApplicationInitializationSummary summary = GetSummary(components, succeeded);
			_summaryTask = ThreadingExtensions.FromValue(summary);
			_permissionTask = summary.IsSucceeded
								  ? ThreadingExtensions.TrueTask
								  : ThreadingExtensions.FalseTask;
		}

		Task<Boolean> IPrerequisiteProvider<Boolean>.GetValueAsync(IPrerequisite prerequisite)
		{
			return _permissionTask;
		}

		public Task<ApplicationInitializationSummary> GetValueAsync(IPrerequisite prerequisite)
		{
			return _summaryTask;
		}

		private static ApplicationInitializationSummary GetSummary(IEnumerable<ComponentInitializationSummary> components, Boolean succeeded)
		{
			// The faulted list collects only the components that did not succeed; an overall
			// failure adds one generic faulted entry.
			List<ComponentInitializationSummary> faultedComponents = components
																	 .Where(component => !component.IsSucceeded)
																	 .ToList();
			
			if (!succeeded)
			{
				faultedComponents.Add(ComponentInitializationSummary.CreateFaulted());
			}

			// With no faults, a summary without any failure is returned.
			if (faultedComponents.Count == 0)
			{
				return new ApplicationInitializationSummary();
			}

			// Exactly one fault uses that component's own reason, or the default reason if it has
			// none; two or more faults always use the default reason.
			String       failureReason   = faultedComponents.Count == 1 ? GetFailureReason(faultedComponents[0]) : Resources.ApplicationInitializationErrorDefaultReason;
			// Components whose failure message is null or empty add nothing to the message list.
			List<String> failureMessages = faultedComponents.Select(component => component.Failure.Message).Where(message => !String.IsNullOrEmpty(message)).ToList();
			String       errorSummary    = GetFailureSummary(failureMessages);
			return new ApplicationInitializationSummary
				   (
					   new ApplicationInitializationFailure
					   (
						   failureReason
					     , errorSummary
					     , failureMessages
					   )
				   );
		}

		private static String GetFailureReason(ComponentInitializationSummary faultedComponent)
		{
			String failureReason = faultedComponent.Failure.Reason;

			return String.IsNullOrEmpty(failureReason) ? Resources.ApplicationInitializationErrorDefaultReason : failureReason;
		}

		/// <summary>
		/// With no messages the summary holds the default text, and with one it holds the single
		/// prefix, a space and that message. With more, the plural prefix is followed by one "-\t"
		/// line per message. For example, messages A and B give the prefix, then "-\tA", then
		/// "-\tB". The contact-support line is always appended last.
		/// </summary>
		private static String GetFailureSummary(List<String> failureMessages)
		{
			var stringBuilder = new StringBuilder();

			if (failureMessages.Count == 0)
			{
				stringBuilder.Append(Resources.ApplicationInitializationErrorDefaultMessage);
			}
			else if (failureMessages.Count == 1)
			{
				stringBuilder.Append(Resources.ApplicationInitializationSingleErrorMessagePrefix);
				stringBuilder.Append(' ');
				stringBuilder.Append(failureMessages[0]);
			}
			else
			{
				stringBuilder.Append(Resources.ApplicationInitializationErrorsMessagePrefix);

				foreach (String failureMessage in failureMessages)
				{
					stringBuilder.AppendLine();

					// Use dash to prevent the indentation when the text is wrapped
					stringBuilder.Append("-\t");
					stringBuilder.Append(failureMessage);
				}
			}
			stringBuilder.AppendLine();
			stringBuilder.Append(Resources.ApplicationInitializationErrorContactSupport);

			return stringBuilder.ToString();
		}
	}
}
