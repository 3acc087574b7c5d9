/*
 * Turns the user-actions XML into DTOs, one per "action" child of the root; a missing root throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BrariVan.Toolbar.DataAccess.UserActionsService;
using BrariVan.Toolbar.Foundation.Xml;

namespace BrariVan.Toolbar.DataAccess.Http.UserActionsService
{
    class UserActionsXmlDeserializer : Serialization.IUserActionsXmlDeserializer
	{
		public IUserActionsDto Deserialize( string xml )
	    {
			var document = XDocument.Load( new StringReader( xml ) );

			var root = document.Root;
			if ( root == null ) 
				throw new ApplicationException( "Failed to locate root element in apps xml" );

			// Only direct "action" children are read; a missing id becomes 0, a missing or unknown
			// action type becomes Unknown, and parameters may be absent. An empty root gives an
			// empty list.
			var apps = (from appElement in root.Elements( "action" )
				let reader = new XElementReader( appElement )
				let id = reader.ReadAttribute( "id", 0L )
				let actionType = reader.ReadAttribute( "action", UserActionType.Unknown )
				let parameters = reader.ReadOptionalElement<string>( "parameters" )
				select (IUserActionDto) new UserActionDto( id, actionType, parameters)).ToList();

			return new UserActionsDto( apps );
	    }
    }
}
