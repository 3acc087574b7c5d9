/*
 * Exposes the parsed Lite command-line arguments, built on first request from the raw arguments
 * held by the startup parameters provider, alongside a separately injected toolbar argument object
 * returned as given. Parsing is deferred through Lazy, so the startup parameters must have been
 * read before LiteCommandLineArguments is first accessed, and one parser is taken from the factory
 * for that single parse.
 */
using System;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Lite.Model.Configuration;

namespace BrariVan.Toolbar.Lite.Services.StartupParametersProvider
{
    [ManualRegistration]
    internal class LiteCommandLineArgumentsProvider : ILiteCommandLineArgumentsProvider
    {
        private readonly IStartupParametersProvider _startupParametersProvider;
        private readonly Func<ILiteCommandLineParametersParser> _commandLineParametersParserFactory;
        /// <summary>
        /// Lazy in its default thread-safe mode runs ReadCommandLineArguments at most once and
        /// caches the result; it also caches an exception, so one access made before startup
        /// parameters exist makes every later access rethrow.
        /// </summary>
        private readonly Lazy<ILiteCommandLineArguments> _commandLineArgumentsLazy;
        private readonly ICommandLineArguments _toolbaArguments;

        public LiteCommandLineArgumentsProvider(IStartupParametersProvider startupParametersProvider, Func<ILiteCommandLineParametersParser> commandLineParametersParserFactory, ICommandLineArguments toolbaArguments)
        {
            Argument.RequireNotNull(startupParametersProvider, nameof(startupParametersProvider));
            Argument.RequireNotNull(commandLineParametersParserFactory, nameof(commandLineParametersParserFactory));

            _startupParametersProvider = startupParametersProvider;
            _commandLineParametersParserFactory = commandLineParametersParserFactory;
            _commandLineArgumentsLazy = new Lazy<ILiteCommandLineArguments>(ReadCommandLineArguments);
            _toolbaArguments = toolbaArguments;
        }

        public ILiteCommandLineArguments LiteCommandLineArguments => _commandLineArgumentsLazy.Value;
        public ICommandLineArguments ToolbaArguments => _toolbaArguments;

        /// <summary>
        /// Throws when ReadStartupParameters has not yet run, since StartupParameters is still null
        /// then.
        /// </summary>
        private ILiteCommandLineArguments ReadCommandLineArguments()
        {
            var startupParameters = _startupParametersProvider.StartupParameters;

            if (startupParameters == null)
            {
                throw new InvalidOperationException("startupParameters == null");
            }

            return _commandLineParametersParserFactory()
                .Parse(startupParameters.CommandLineArguments);
        }
    }
}
