/*
 * Builds a one-line text description of where metadata came from. It visits a context tree and
 * collects the source names of the application, module and provider contexts it finds.
 * ReadMetadataSource clears the three lists, runs the visitor, then writes applications, modules
 * and providers in that fixed order. The properties keep showing the results of the last read
 * until the next one. The static GetMetadataSource uses a new reader on each call.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;

#endregion

namespace GarlaTro.Contracts.Context
{
    /// <summary>
    /// Reads the metadata sources from a metadata context.
    /// </summary>
    public sealed class MetadataSourceContextReader : BaseMetadataContextVisitor
    {
        #region Constants and Fields

        private readonly List<string> _applications = new List<string>();
        private readonly List<string> _metadataProviders = new List<string>();
        private readonly List<string> _modules = new List<string>();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the applications.
        /// </summary>
        public IEnumerable<string> Applications
        {
            get { return _applications; }
        }

        /// <summary>
        /// Gets the modules.
        /// </summary>
        public IEnumerable<string> Modules
        {
            get { return _modules; }
        }

        /// <summary>
        /// Gets the metadata provider type names.
        /// </summary>
        public IEnumerable<string> MetadataProviders
        {
            get { return _metadataProviders; }
        }

        #endregion

        #region Public Methods

        public static string GetMetadataSource(BaseMetadataContext context)
        {
            var reader = new MetadataSourceContextReader();
            return reader.ReadMetadataSource(context);
        }

        public string ReadMetadataSource(BaseMetadataContext context)
        {
            // Clearing first keeps the sources of an earlier read out of this result.
            _modules.Clear();
            _applications.Clear();
            _metadataProviders.Clear();

            // The base visitor enters every composite, so nested sources are collected in visiting
            // order, duplicates included.
            context.Accept(this);

            // Write out the results

            var stringBuilder = new StringBuilder();

            Append(stringBuilder, _applications, "Application:");
            Append(stringBuilder, _modules, "Module:");
            Append(stringBuilder, _metadataProviders, "Metadata Provider:");

            return stringBuilder.ToString();
        }

        public override void Visit(ApplicationMetadataContext context)
        {
            _applications.Add(context.Source);
        }

        public override void Visit(ModuleMetadataContext context)
        {
            _modules.Add(context.Source);
        }

        public override void Visit(ProviderMetadataContext context)
        {
            _metadataProviders.Add(context.Source);
        }

        #endregion

        #region Methods

        private static void Append(StringBuilder stringBuilder, List<string> items, string prefix)
        {
            // An empty list writes nothing, so a context with no sources gives an empty string.
            if (items.Count != 0)
            {
                stringBuilder.Append(prefix);
                stringBuilder.Append(' ');
                // Example: prefix "Module:" with sources A and B gives "Module: A, B; ", and every
                // group, including the last, ends with "; ".
                stringBuilder.Append(items[0]);

                for (int i = 1; i < items.Count; ++i)
                {
                    stringBuilder.Append(", ");
                    stringBuilder.Append(items[i]);
                }

                stringBuilder.Append("; ");
            }
        }

        #endregion
    }
}
