namespace BrariVan.Toolbar
{
    using System.CodeDom.Compiler;
    using System.Linq;
    using BrariVan.Synapse.Client;


    /// <summary>A custom message.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [Message("BrariVan.Toolbar.ApplicationVersionUpdate.1")]
public class ApplicationVersionUpdateMessage1
{
    /// <summary>Prevents a default instance of the <see cref="ApplicationVersionUpdateMessage1" /> class from being created.</summary>
    private ApplicationVersionUpdateMessage1()
    {
    }

    [MessageField("ApplicationKey", 0)]
    public string ApplicationKey { get; private set; }

    [MessageField("ApplicationVersion", 1)]
    public string ApplicationVersion { get; private set; }

    public static Builder NewBuilder()
    {
        return new Builder();
    }

    /// <summary>Implements the Builder pattern for <see cref="ApplicationVersionUpdateMessage1" />.</summary>
    [GeneratedCode("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    public class Builder
    {
        private string _applicationKey;
        private string _applicationVersion;

        /// <summary>Creates a new instance of the <see cref="Builder" /> class.</summary>
        public Builder()
        {
        }

        /// <summary>Builds an instance of the <see cref="ApplicationVersionUpdateMessage1" /> class from the parameters previously set in this
        /// Builder.</summary>
        /// <returns>An instance of the <see cref="ApplicationVersionUpdateMessage1" /> class.</returns>
        public ApplicationVersionUpdateMessage1 Build()
        {
            return new ApplicationVersionUpdateMessage1
                   {
                       ApplicationKey = _applicationKey,
                       ApplicationVersion = _applicationVersion,
                   };
        }

        /// <summary>Sets the ApplicationKey field on the message being built.</summary>
        /// <param name="value">The value to set which must cconform to the restrictions of the message field.</param>
        /// <returns>This <see cref="Builder" /> instance.</returns>
        public Builder SetApplicationKey(string value)
        {
            _applicationKey = value;
            return this;
        }

        /// <summary>Sets the ApplicationVersion field on the message being built.</summary>
        /// <param name="value">The value to set which must cconform to the restrictions of the message field.</param>
        /// <returns>This <see cref="Builder" /> instance.</returns>
        public Builder SetApplicationVersion(string value)
        {
            _applicationVersion = value;
            return this;
        }
    }
}
}
