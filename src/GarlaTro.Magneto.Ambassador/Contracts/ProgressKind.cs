namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Defines the type of progress being reported in a particular <see cref="ProgressReport"/>
	/// 	instance.
	/// </summary>
	public enum ProgressKind
	{
		/// <summary>
		/// 	Represents a start in the progress of the ambassador's work.
		/// </summary>
		Started,

		/// <summary>
		/// 	Represents a progress update in the specific ambassador's work.
		/// </summary>
		Updated,

		/// <summary>
		/// 	Represents completing an ambassador's work.
		/// </summary>
		Completed,

		/// <summary>
		/// 	Represents a reporting error progress update, in the ambassador's work.
		/// </summary>
		ReportingError
	}
}
