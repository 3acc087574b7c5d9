/*
 * Immutable description of a context by id, ownership flag and kind, compared by value.
 */
namespace BrariVan.Toolbar.Foundation.Workspaces
{
	public class PlexusContextDto
	{
		public string Id { get; }

		public bool Own { get; }

		public string Kind { get; }

		public PlexusContextDto(string id, bool own = false, string kind = "")
		{
			this.Id = id;
			this.Own = own;
			this.Kind = kind;
		}

		public override bool Equals(object obj)
		{
			var other = obj as PlexusContextDto;

			return other != null &&
				   other.Id == this.Id && other.Own == this.Own && other.Kind == this.Kind;
		}

		/// <summary>
		/// XORs the hashes of the same three fields that Equals compares, so values that are equal
		/// always hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Id.GetHashCode() ^ this.Own.GetHashCode() ^ this.Kind.GetHashCode();
		}

		public override string ToString()
		{
			return $"[{nameof(Id)}={Id},{nameof(Own)}={Own},{nameof(Kind)}={Kind}]";
		}

		/// <summary>
		/// Returns a new instance that is equal to this one under Equals.
		/// </summary>
		public PlexusContextDto MakeCopy()
		{
			return new PlexusContextDto(Id, Own, Kind);
		}
	}
}
