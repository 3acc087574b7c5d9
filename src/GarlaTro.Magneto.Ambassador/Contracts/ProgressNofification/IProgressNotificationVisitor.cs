/*
 * Declares the visitor that progress notifications dispatch to: each notification subclass's
 * Accept calls the one Visit overload that matches its own type, so handlers need no type checks.
 */
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification
{
	/// <summary>
	///     <see cref="IProgressNotificationVisitor{TSubject, TProgress}"/>.
	/// </summary>
	public interface IProgressNotificationVisitor<TSubject, TProgress>
	{
		/// <summary>
		/// Receives the notification that carries the subject.
		/// </summary>
		void Visit(OnStartedNotification<TSubject, TProgress> notification);

		void Visit(OnNextNotification<TSubject, TProgress> notification);

		void Visit(OnErrorNotification<TSubject, TProgress> notification);

		void Visit(OnCompletedNotification<TSubject, TProgress> notification);
	}
}
