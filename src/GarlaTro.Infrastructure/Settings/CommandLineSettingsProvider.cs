/*
 * Supplies settings values from the command line in three result shapes, and all of them go
 * through the ISettings implementation. That implementation builds a Calculator and lets the key's
 * ValueConverterPrerequisite accept it. The visitor's VisitEnter runs with the converter's result
 * type. It looks the key up, converts the raw string through the repository, or falls back to the
 * key's default. The bool and object variants only cast and unwrap that ISettings. A missing value
 * with no default throws InvalidOperationException.
 */
namespace GarlaTro.Infrastructure.Settings
{
    using GarlaTro.Application.Contracts.Settings;
    using GarlaTro.Application.Settings;
    using GarlaTro.Contracts;
    using GarlaTro.Contracts.Prerequisites;
    using GarlaTro.Core.Prerequisites;

    using BrariVan.Common;
    using BrariVan.Shell.Contracts;

    using System;
    using System.Linq.Expressions;

    internal sealed class CommandLineSettingsProvider : ISyncKeyedPrerequisiteProvider< BaseSettingsKey , ISettings >,
        ISyncKeyedPrerequisiteProvider< BaseSettingsKey< bool >, bool >,
        ISyncKeyedPrerequisiteProvider< BaseSettingsKey, object >
    {
        private readonly ICommandLineSettings _commandLineSettings;
        private readonly IPrerequisiteRepository _repository;

        public CommandLineSettingsProvider( ICommandLineSettings commandLineSettings, IPrerequisiteRepository repository )
        {
            Guard.ArgumentIsNotNull( commandLineSettings, "commandLineSettings" );
            Guard.ArgumentIsNotNull( repository, "repository" );

            this._commandLineSettings = commandLineSettings;
            this._repository = repository;
        }

        bool ISyncKeyedPrerequisiteProvider< BaseSettingsKey< bool >, bool >.GetValue(
            IKeyedPrerequisite< BaseSettingsKey< bool > > prerequisite )
        {
            // The cast to ISettings<bool> holds only when the key's converter yields bool;
            // otherwise it throws InvalidCastException.
            return ( ( ISettings< bool > ) ( ( ISyncKeyedPrerequisiteProvider< BaseSettingsKey, ISettings > ) this ).GetValue(
                ( IKeyedPrerequisite< BaseSettingsKey > ) prerequisite ) ).Value;
        }

        object ISyncKeyedPrerequisiteProvider< BaseSettingsKey, object >.GetValue( IKeyedPrerequisite< BaseSettingsKey > prerequisite )
        {
            return ( ( ISyncKeyedPrerequisiteProvider< BaseSettingsKey, ISettings > ) this ).GetValue( prerequisite ).ObjectValue;
        }

        ISettings ISyncKeyedPrerequisiteProvider< BaseSettingsKey, ISettings >.GetValue( IKeyedPrerequisite< BaseSettingsKey > prerequisite )
        {
            Guard.ArgumentIsNotNull( prerequisite, "prerequisite" );

            // A fresh Calculator is built per call, so Result is never shared between lookups.
            var calculator = new Calculator( prerequisite.Key, this._repository, this._commandLineSettings );
            prerequisite.Key.ValueConverterPrerequisite.Accept( calculator );
            return calculator.Result;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Usage", "CA1801:ReviewUnusedParameters" )]
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Major.Code.BadCodeSmell",
            "480:UseEventArgsEmptyFieldInsteadOfEmptyInstantiation" )]
        private sealed class Calculator : BasePrerequisiteVisitor
        {
            private readonly ICommandLineSettings _commandLine;
            private readonly BaseSettingsKey _key;
            private readonly IPrerequisiteRepository _repository;

            public Calculator( BaseSettingsKey key, IPrerequisiteRepository repository, ICommandLineSettings commandLine )
            {
                this._repository = repository;
                this._commandLine = commandLine;
                this._key = key;
            }

            public ISettings Result { get; private set; }

            public override bool VisitEnter< TPrerequisite >( Prerequisite< TPrerequisite > prerequisite )
            {
                // The key's generic argument must match TPrerequisite; a mismatch throws
                // InvalidCastException here.
                var key = ( BaseSettingsKey< TPrerequisite > ) this._key;

                string value;
                if ( this._commandLine.TryGetParameterValue( key.Key, out value ) )
                {
                    // The raw command-line string becomes the key of a wrapped prerequisite, so
                    // the repository can hand it to a string-to-TPrerequisite converter, for
                    // example one that parses "42" into 42.
                    var wrapper = new KeyedPrerequisiteWrapper< string, TPrerequisite >( key.ConverterPrerequisite, value );
                    var converted = this._repository.GetValue( wrapper );
                    // false marks the value as given explicitly; the default branch below passes
                    // true.
                    this.Result = new Settings< TPrerequisite >( converted, false );
                }
                else
                {
                    if ( key.IsDefaultValueProvided )
                    {
                        this.Result = new Settings< TPrerequisite >( key.DefaultValue, true );
                    }
                    else
                    {
                        var message = string.Format( "A value for '{0}' key is not provided in the command line", key.Key );
                        throw new InvalidOperationException( message );
                    }
                }

                return false;
            }
        }
    }
}
