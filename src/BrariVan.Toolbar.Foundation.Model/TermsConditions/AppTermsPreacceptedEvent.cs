/*
 * Carries a term document, whether it was accepted and the owning application's name, as immutable
 * values set once in the constructor.
 */
namespace BrariVan.Toolbar.Foundation.Model.TermsConditions
{
    public class AppTermsPreacceptedEvent
    {
	    public AppTermsPreacceptedEvent(ITermDoc termDoc, bool accepted, string applicationName)
        {
            TermDoc = termDoc;
            Accepted = accepted;
			ApplicationName = applicationName;
        }


		public ITermDoc TermDoc { get; }
        public bool Accepted{ get; }
	    public string ApplicationName { get; }

    }
}
