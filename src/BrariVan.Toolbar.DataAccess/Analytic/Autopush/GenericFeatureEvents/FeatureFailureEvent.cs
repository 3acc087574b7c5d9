/*
 * Builds feature-failure events and returns them as the interface type. The CoreObjects overload
 * converts its object to description text and defers to the string overload. That overload writes
 * six keys, each through TruncateLongStringStrictly with its own limit: 128 for category and
 * action, 256 for subject, 2000 for object and context, and 64 for ref_id.
 */
using System;
using System.ComponentModel;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public class FeatureFailureEvent : BaseAutopushEvent
    {
        public static IAutopushEventDto Create(FeatureCategories category, string action, CoreObjects @object, string context = null, string subject = null, string refId = null)
        {
            return Create(category,action,@object.GetEnumDescriptionAttributeValueSafe(),context,subject,refId);
        }

        public static IAutopushEventDto Create(FeatureCategories category, string action, String @object, string context = null, string subject = null, string refId = null)
        {
            // Null optional arguments skip truncation through the null-conditional call and are
            // stored as null values, so all six keys are present in Data.
            return new FeatureFailureEvent()
                   {
                       Data =
                       {
                           ["category"] = category.GetEnumDescriptionAttributeValueSafe().TruncateLongStringStrictly(128),
                           ["action"] = action?.TruncateLongStringStrictly(128),
                           ["subject"] = subject?.TruncateLongStringStrictly(256),
                           ["object"]   = @object?.TruncateLongStringStrictly(2000),
                           ["context"] = context?.TruncateLongStringStrictly(2000),
                           ["ref_id"] = refId?.TruncateLongStringStrictly(64)
                       }
                   };
        }
        

        public override AutopushEventDescriptor EventDescriptor { get; } = FeatureFailureEventDescriptor;

        /// <summary>
        /// This field is static, so it is initialized before any instance exists, and the instance
        /// initializer above can read it although it is declared first. The true flag marks the
        /// event as allowed in the public API.
        /// </summary>
        private static readonly AutopushEventDescriptor FeatureFailureEventDescriptor =
            new AutopushEventDescriptor("feat_fail", "1.0", true);
    }
}
