namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	///     Availble prerequisites defined by the ambassador framework, please
	///     consult the documentation on prerequisites available in the GarlaTro 
	///     Platform Guide on how to use these prerequisites.
	/// </summary>
	public enum AmbassadorPrerequisites
	{
		/// <summary>
		/// 	The unique ID for the window <see cref="IAmbassadorApplicationController"/>,
		/// 	to return context of specific controller to the application, see
		/// 	the GarlaTro Platform Guide how to use this prerequisite.
		/// </summary>
		AmbassadorId
	}
}
