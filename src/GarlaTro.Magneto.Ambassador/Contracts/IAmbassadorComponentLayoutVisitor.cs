namespace GarlaTro.Magneto.Ambassador.Contracts
{
	/// <summary>
	/// 	Visitors define a visitor pattern to opearte on child types, unknown
	/// 	at ambassador framework. This gives concretions the liberty to define its
	/// 	own concrete component.
	/// </summary>
	public interface IAmbassadorComponentLayoutVisitor
	{
		/// <summary>
		/// 	Visits the default component.
		/// </summary>
		void Visit(AmbassadorComponentLayout component);

		/// <summary>
		/// 	Visits the window component.
		/// </summary>
		void Visit(WindowAmbassadorComponentLayout component);
	}
}
