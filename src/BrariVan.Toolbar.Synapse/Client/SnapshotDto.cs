/*
 * Holds one snapshot's numeric id, path, owner, name and shared flag; the constructor sets them
 * all, and private setters keep them fixed outside the class.
 */
namespace BrariVan.Toolbar.Synapse.Client
{
    public class SnapshotDto
    {
        /// <summary>
        /// No argument is validated, so null strings or any id value are stored exactly as passed.
        /// </summary>
        public SnapshotDto(long id, string path, string owner, string name,
            bool shared)
        {
            Id = id;
            Path = path;
            Owner = owner;
            Name = name;
            Shared = shared;
        }

        public long Id
        {
            get;
            private set;
        }

        public string Path
        {
            get;
            private set;
        }

        public string Owner
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public bool Shared
        {
            get;
            private set;
        }
    }
}
