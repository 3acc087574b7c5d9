/*
 * Runs a fixed list of rules over one metadata set and collects every issue into a list before any
 * observer exists, so all rules run when Validate is called, not when the observable is
 * subscribed. Every subscriber then receives the same list.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using BrariVan.Synapse.Model.Aggregation;
using BrariVan.Synapse.Model.Validation.Rules.Enumerations;
using BrariVan.Synapse.Model.Validation.Rules.Names;
using BrariVan.Synapse.Model.Validation.Rules.Services;
using BrariVan.Synapse.Model.Validation.Rules.Versions;

namespace BrariVan.Synapse.Model.Validation
{
    /// <summary>
    /// Runs every rule over a metadata set and publishes the issues they find. A rule that throws is reported
    /// by name in one issue instead of stopping the others.
    /// </summary>
    public sealed class Validation : IValidation
    {
        public IObservable<IValidationIssue> Validate(IMetadataSet metadataSet)
        {
            return Run(metadataSet).ToObservable();
        }

        public IObservable<IValidationIssue> Validate(IMetadataSet baseMetadataSet, IMetadataSet newMetadataSet)
        {
            // The base set is not used; only the new set is validated.
            return Validate(newMetadataSet);
        }

        private static IEnumerable<IValidationIssue> Run(IMetadataSet metadataSet)
        {
            var issues = new List<IValidationIssue>();
            var failed = new List<string>();
            // CreateRules is lazy, so each rule is constructed as the loop advances, outside the
            // try; only exceptions from Validate are caught.
            foreach (var rule in CreateRules(metadataSet))
            {
                try
                {
                    // A rule's issues are added only if its Validate returns, so a rule that
                    // throws contributes none of the issues it found before throwing.
                    issues.AddRange(rule.Validate());
                }
                catch (Exception)
                {
                    failed.Add(rule.GetType().Name);
                }
            }

            if (failed.Count != 0)
            {
                // Added after all rule issues; for example, two failing rules give one issue whose
                // text lists both class names, separated by a comma and a space.
                issues.Add(Issue(metadataSet, Severity.Error, IssueCode.SomeRulesWereFailed, string.Join(", ", failed)));
            }

            return issues;
        }

        private static IEnumerable<BaseRule> CreateRules(IMetadataSet metadataSet)
        {
            yield return new NamespacesUseDotSeparator(metadataSet);
            yield return new VersionsArePositiveNumbers(metadataSet);
            yield return new ServiceMustExportOrImportActions(metadataSet);
            yield return new BackendServiceMustNotImportAnyActions(metadataSet);
            yield return new EnumerationMustHaveEntries(metadataSet);
            yield return new EnumerationEntryValuesMustBePositive(metadataSet);
        }

        private static IValidationIssue Issue(IMetadataSet metadataSet, Severity severity, IssueCode code, string text)
        {
            // Unlike BaseRule.AddIssue, this names the Validation class as the source and formats
            // with the current culture.
            return new ValidationIssue(metadataSet.Version, severity, code, new[] { typeof(Validation).Name },
                                       string.Format(IssueCodeMap.Map[code], text));
        }
    }
}
