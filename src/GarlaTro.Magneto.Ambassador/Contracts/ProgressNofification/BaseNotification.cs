using System;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification
{
	/// <summary>
	///     Base notification type used within <see cref="IAmbassadorObserver"/> type of notifications. 
	/// </summary>
	public abstract class BaseNotification<TSubject, TProgress>
	{
		/// <summary>
		///     A Unique identifier for a particular notification sequence, user this to keep track of a view or
		///     operation undergoing progress notifications for e.g for <see cref="Magneto.Experience.Contracts.IMagnetoExperienceHost.AddView"/>.
		/// </summary>
		private readonly UiKey _notificationSequenceCorrelationId;

		/// <summary>
		///     <see cref="BaseNotification{TSubject, TProgress}"/>.
		/// </summary>
		public BaseNotification(UiKey notificationSequenceCorrelationId)
		{
			// The id is stored without a check, and every notification in one sequence should
			// carry the same id so observers can group them.
			_notificationSequenceCorrelationId = notificationSequenceCorrelationId;
		}

		/// <summary>
		///     Gets the correlation identifier for this set of notifications.
		/// </summary>
		public UiKey NotificationSequenceCorrelationId
		{
			get
			{
				return _notificationSequenceCorrelationId;
			}
		}

		/// <summary>
		///     Accept visitors.
		/// </summary>
		public abstract void Accept(IProgressNotificationVisitor<TSubject, TProgress> progressNotificationVisitor);
	}

	/// <summary>
	/// Marks the end of a sequence and carries no data beyond the correlation id.
	/// </summary>
	public class OnCompletedNotification<TSubject, TProgress> :
		BaseNotification<TSubject, TProgress>
	{
		/// <summary>
		///     <see cref="OnCompletedNotification{TSubject, TProgress}"/>.
		/// </summary>
		public OnCompletedNotification(UiKey notificationSequenceCorrelationId) : base(notificationSequenceCorrelationId) { }

		/// <summary>
		///     Accept visitors.
		/// </summary>
		public override void Accept(IProgressNotificationVisitor<TSubject, TProgress> progressNotificationVisitor)
		{
			// Each subclass calls Visit itself, so the compiler picks the overload for this exact
			// type; the base class could not do that.
			progressNotificationVisitor.Visit(this);
		}
	}

	/// <summary>
	///     <see cref="BaseNotification{TSubject, TProgress}"/>.
	/// </summary>
	public class OnErrorNotification<TSubject, TProgress> :
		BaseNotification<TSubject, TProgress>
	{
		/// <summary>
		///     Gets the actual exception raised.
		/// </summary>
		private readonly Exception _exception;

		/// <summary>
		///     <see cref="OnErrorNotification{TSubject, TProgress}"/>.
		/// </summary>
		public OnErrorNotification(Exception exception, UiKey notificationSequenceCorrelationId) :
			base(notificationSequenceCorrelationId)
		{
			// The exception is stored as given and may be null; visitors should not assume a
			// value.
			_exception = exception;
		}

		/// <summary>
		///     Gets the actual exception, raised during notification processing.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return _exception;
			}
		}

		/// <summary>
		///     Accept visitors.
		/// </summary>
		public override void Accept(IProgressNotificationVisitor<TSubject, TProgress> progressNotificationVisitor)
		{
			// Error notification; it passes the stored exception to the visitor as it is.
			progressNotificationVisitor.Visit(this);
		}
	}

	/// <summary>
	///     <see cref="BaseNotification{TSubject, TProgress}"/>.
	/// </summary>
	public class OnNextNotification<TSubject, TProgress> :
		BaseNotification<TSubject, TProgress>
	{
		/// <summary>
		///     Gets the actual progress report type.
		/// </summary>
		private readonly TProgress _progressReport;

		/// <summary>
		///     <see cref="OnNextNotification{TSubject, TProgress}"/>
		/// </summary>
		public OnNextNotification(TProgress progressReport, UiKey notificationSequenceCorrelationId) :
		base(notificationSequenceCorrelationId)
		{
			// TProgress is unconstrained, so the report may be null or a default value.
			_progressReport = progressReport;
		}

		/// <summary>
		///     Gets the actual progress report type, recieved in the notification and raised to the internal 
		///     progress notification subuscriber type.
		/// </summary>
		public TProgress ProgressReport
		{
			get
			{
				return _progressReport;
			}
		}

		/// <summary>
		///     Accept visitors.
		/// </summary>
		public override void Accept(IProgressNotificationVisitor<TSubject, TProgress> progressNotificationVisitor)
		{
			// One progress step, which may occur many times between started and completed.
			progressNotificationVisitor.Visit(this);
		}
	}

	/// <summary>
	/// Opens a sequence and carries the subject that later notifications with the same correlation
	/// id refer to.
	/// </summary>
	public class OnStartedNotification<TSubject, TProgress> :
		BaseNotification<TSubject, TProgress>
	{
		/// <summary>
		///     Gets the actual notification subject.
		/// </summary>
		private readonly TSubject _subject;

		/// <summary>
		///     <see cref="OnStartedNotification{TSubject, TProgress}"/>
		/// </summary>
		public OnStartedNotification(TSubject subject, UiKey notificationSequenceCorrelationId) :
			base(notificationSequenceCorrelationId)
		{
			// The subject is kept only on the started notification, so visitors must remember it
			// by correlation id for the later steps.
			_subject = subject;
		}

		/// <summary>
		///     Gets the subject type, which is of type <typeparamref name="TSubject"/>.
		/// </summary>
		public TSubject Subject
		{
			get
			{
				return _subject;
			}
		}

		/// <summary>
		///     Accept visitors.
		/// </summary>
		public override void Accept(IProgressNotificationVisitor<TSubject, TProgress> progressNotificationVisitor)
		{
			progressNotificationVisitor.Visit(this);
		}
	}
}
