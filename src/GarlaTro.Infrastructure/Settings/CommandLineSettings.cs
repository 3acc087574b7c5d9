/*
 * Parses the process command line into a key/value dictionary once, at construction, and reads
 * standard input lazily on first request with a ten-second limit. Each argument after the program
 * name is split on '='. A bare "key" maps to "True", "key=value" maps to value, and an argument
 * with more than one '=' is skipped. Standard input is read on a task started with the injected
 * scheduler; a timeout or task failure becomes a FatalException. Duplicate keys go to the
 * exception-handling strategy.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Contracts;

    using BrariVan.Common;
    using BrariVan.Shell.Contracts;

    using Common.Logging;

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
    public sealed class CommandLineSettings : ICommandLineSettings
    {
        #region Constants and Fields

        private const char ArgumentDelimiter = '=';
        /// <summary>
        /// Compared case-sensitively, so "mode=null" adds no entry, but "mode=NULL" keeps the text
        /// "NULL".
        /// </summary>
        private const string NullValueString = "null";
        private readonly IDictionary< string, string > _commandLineParametersValues;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        private readonly TaskScheduler _dispatcher;
        /// <summary>
        /// Lazy&lt;T&gt; reads stdin at most once, on the first GetStdInInput call; by default it
        /// also caches an exception thrown by that read and rethrows it on later calls.
        /// </summary>
        private readonly Lazy< string > _stdInValue;
        private readonly TaskFactory _taskFactory;

        #endregion

        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the CommandLineSettings class
        /// </summary>
        /// <param name="exceptionHandlingStrategy">Strategy for handling parse errors</param>
        /// <param name="dispatcher">Scheduler for reading standard input</param>
        public CommandLineSettings( IExceptionHandlingStrategy exceptionHandlingStrategy, TaskScheduler dispatcher )
        {
            this._dispatcher = dispatcher;
            this._exceptionHandlingStrategy = exceptionHandlingStrategy;
            // Must come after _exceptionHandlingStrategy is assigned, because duplicate keys call
            // HandleError during parsing.
            this._commandLineParametersValues = GetConnectionEnvironmentParameters();
            this._stdInValue = new Lazy< string >( () => this.ReadStdIn( Console.In, TimeSpan.FromSeconds( 10 ) ) );

            // These defaults are not what ReadStdIn relies on; it passes its own options and
            // scheduler to StartNew.
            this._taskFactory = new TaskFactory( CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskContinuationOptions.ExecuteSynchronously,
                this._dispatcher );
        }

        #endregion

        public bool TryGetParameterValue( string key, out string value )
        {
            return this._commandLineParametersValues.TryGetValue( key, out value );
        }

        public IDictionary< string, string > GetParameterValues()
        {
            // Returns the live dictionary, not a copy, so changes made by a caller are seen by
            // TryGetParameterValue.
            return this._commandLineParametersValues;
        }

        public string GetStdInInput()
        {
            return this._stdInValue.Value;
        }

        internal string ReadStdIn( TextReader reader, TimeSpan timeout )
        {
            // A null reader means no input is attached, so no task is started and an empty string
            // is returned.
            if ( ReferenceEquals( reader, TextReader.Null ) ||
                ReferenceEquals( reader, StreamReader.Null ) )
            {
                return string.Empty;
            }

            var readTokenTask = this._taskFactory.StartNew( () => ReadToken( reader ),
                                                           CancellationToken.None,
                                                           TaskCreationOptions.LongRunning,
                                                           this._dispatcher );
            try
            {
                // On timeout only the wait is abandoned; the reading task is not cancelled.
                if ( readTokenTask.Wait( timeout ) == false )
                {
                    throw new FatalException( "Timeout expired. The timeout period elapsed prior to completion of the read SAML token operation" );
                }

                return readTokenTask.Result;
            }
            catch ( AggregateException e )
            {
                // Any fault inside the task lands here and is reported with the timeout message,
                // carrying the first inner exception as its cause.
                throw new FatalException( "Timeout expired. The timeout period elapsed prior to " +
                    "completion of the read SAML token operation", e.Flatten().InnerException );
            }
        }

        [DebuggerStepThrough]
        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private static string ReadToken( TextReader reader )
        {
            try
            {
                return reader.ReadToEnd();
            }
            catch ( IOException e )
            {
                // An IOException is logged and turned into an empty string, so the caller sees no
                // input rather than an error.
                LogManager.GetLogger< CommandLineSettings >().ErrorFormat( "Error Reading Stdin: {0}", e.ToString() );
                return string.Empty;
            }
        }

        [SuppressMessage( "Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes" )]
        private IDictionary< string, string > GetConnectionEnvironmentParameters()
        {
            var commandLineParams = new Dictionary< string, string >();

            var defaultArgumentValue = true.ToString();
            // Skip(1) drops element 0, which holds the program name.
            foreach ( var arg in Environment.GetCommandLineArgs().Skip( 1 ) )
            {
                // Example: "a=b=c" splits into three items and is skipped by the default case;
                // "=x" yields an empty key and is dropped below.
                var items = arg.Split( ArgumentDelimiter );
                string key;
                string value;

                switch ( items.Length )
                {
                    case 1:
                        key = items[ 0 ];
                        value = defaultArgumentValue;
                        break;
                    case 2:
                        key = items[ 0 ];
                        value = items[ 1 ];
                        break;
                    default:
                        continue;
                }

                // Entries with an empty key or a "null" value are ignored, so they neither count
                // as duplicates nor overwrite earlier values.
                if ( !( string.IsNullOrEmpty( key ) || string.Equals( value, NullValueString ) ) )
                {
                    if ( commandLineParams.ContainsKey( key ) )
                    {
                        var message = string.Format( "Command line parameter {0} is duplicated", key );
                        this.HandleError( new InvalidOperationException( message ) );
                    }

                    // Indexer assignment, not Add, so a duplicate the strategy tolerates
                    // overwrites the earlier value instead of throwing.
                    commandLineParams[ key ] = value;
                }
            }
            return commandLineParams;
        }

        private void HandleError( Exception error )
        {
            if ( !this._exceptionHandlingStrategy.HandleError( error ) )
            {
                // When the strategy does not handle the error, it propagates out of the
                // constructor and construction fails.
                throw error;
            }
        }
    }
}
