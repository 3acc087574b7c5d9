using System.Xml.Serialization;

namespace BrariVan.Toolbar.Foundation.Workspaces
{
	/// <summary>
	/// The XmlType names set the element names used on disk. Renaming them breaks reading files
	/// that are already stored.
	/// </summary>
	[XmlType(TypeName = "Workspace")]
	public class WorkspaceMigrationDto
	{
		/// <summary>
        /// Parameterless serialization constructors are required when XmlSerializer is used.
		/// </summary>
		public WorkspaceMigrationDto() { }

		public bool Migrated { get; set; }

		public string WorkspaceId { get; set; }
	}

	/// <summary>
	/// WorkspacesMigrationDto associated with a user
	/// </summary>
	[XmlType(TypeName = "Migration")]
	public class WorkspacesMigrationDto
	{
		/// <summary>
		/// Parameterless serialization constructors are required when XmlSerializer is used.
		/// </summary>
		public WorkspacesMigrationDto() { }

		public bool Migrated { get; set; }

		/// <summary>
		/// Each array entry is serialized as a "Workspace" element.
		/// </summary>
		[XmlArrayItem("Workspace")]
		public WorkspaceMigrationDto[] MigratedWorkspaces { get; set; }
	}
}
