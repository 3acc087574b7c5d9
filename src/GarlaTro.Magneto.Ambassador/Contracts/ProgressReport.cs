using BrariVan.Common;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Describes a single progress update of an ambassador's work.
	/// </summary>
	public sealed class ProgressReport
	{
		/// <summary>
		/// A report is immutable once built; all three fields are set only in the constructors.
		/// </summary>
		private readonly ProgressKind _kind;
		private readonly string _message;
		private readonly int _percentage;

		/// <summary>
		/// 	Instantiates a new <see cref="ProgressReport"/> without a percentage.
		/// </summary>
		public ProgressReport(ProgressKind kind, string message)
		{
			Guard.ArgumentIsNotNull(message, nameof(message));

			_kind = kind;
			_message = message;
			// -1 marks "no percentage"; the other constructor rejects it, since it only accepts 0
			// to 100.
			_percentage = -1;
		}

		/// <summary>
		/// 	Instantiates a new <see cref="ProgressReport"/> with a percentage between 0 and 100.
		/// </summary>
		public ProgressReport(ProgressKind kind, string message, int percentage)
		{
			Guard.ArgumentIsNotNull(message, nameof(message));
			// Values outside 0 to 100, including -1, are rejected, so -1 can only come from the
			// two-argument constructor.
			Guard.ArgumentSatisfies(percentage >= 0 && percentage <= 100, nameof(percentage));

			_kind = kind;
			_message = message;
			_percentage = percentage;
		}

		/// <summary>
		/// 	Gets the kind of progress being reported.
		/// </summary>
		public ProgressKind Kind { get { return _kind; } }

		/// <summary>
		/// 	Gets the progress message.
		/// </summary>
		public string Message { get { return _message; } }

		/// <summary>
		/// 	Gets the percentage, or 0 when no percentage was reported.
		/// </summary>
		public int Percentage
		{
			get
			{
				// Callers get 0 rather than the -1 marker, so check IsPercentage to tell "no
				// percentage" apart from a real 0.
				if (!IsPercentage)
				{
					return 0;
				}

				return _percentage;
			}
		}

		/// <summary>
		/// 	Gets a value indicating whether a percentage was reported.
		/// </summary>
		public bool IsPercentage { get { return _percentage != -1; } }
	}
}
