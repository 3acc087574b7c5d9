/*
 * Builds feature-usage events with the same six keys and limits as failure events. The enum
 * overload converts the category to description text. The string overload takes the category as
 * given and may add an app key. Both create the event first, then fill it through FillData.
 */
using System.ComponentModel;
using BrariVan.Toolbar.DataAccess.Analytic.Autopush;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Extensions;

namespace BrariVan.Toolbar.DataAccess.Analytic.Autopush.GenericFeatureEvents
{
    public class FeatureUsageEvent : BaseAutopushEvent
    {
        public static IAutopushEventDto Create(FeatureCategories category, string action, string @object, string context = null, string subject = null, string refId = null)
        {
            var @event = new FeatureUsageEvent();
            FillData(category.GetEnumDescriptionAttributeValueSafe(), action, @object, context, subject, refId, @event);
            return @event;
        }

        public static IAutopushEventDto Create(string category, string action, string @object, string context = null, string subject = null, string refId = null, string appKey = null)
        {
            var @event = new FeatureUsageEvent();
            FillData(category, action, @object, context, subject, refId,@event);
            
            // The app key is added only when non-empty, so a null or empty value leaves app_key
            // absent from Data rather than present with null.
            if (!string.IsNullOrEmpty(appKey))
            {
                @event.Data[AutopushEventFields.ApplicationKey] = appKey;
            }

            return @event;
        }

        private static void FillData(string category, string action, string @object, string context, string subject, string refId, FeatureUsageEvent featureUsageEvent)
        {
            // Category, action and subject are passed to TruncateLongStringStrictly without a null
            // check. Object, context and refId use null-conditional calls, so a null there is
            // stored as null without calling the helper.
            featureUsageEvent.Data["category"] = category.TruncateLongStringStrictly(128);
            featureUsageEvent.Data["action"] = action.TruncateLongStringStrictly(128);
            featureUsageEvent.Data["subject"] = subject.TruncateLongStringStrictly(256);
            featureUsageEvent.Data["object"] = @object?.TruncateLongStringStrictly(2000);
            featureUsageEvent.Data["context"] = context?.TruncateLongStringStrictly(2000);
            featureUsageEvent.Data["ref_id"] = refId?.TruncateLongStringStrictly(64);
        }

        public override AutopushEventDescriptor EventDescriptor { get; } = eventDescriptor;

        /// <summary>
        /// This descriptor is static and shared by every instance, so it exists before the base
        /// constructor reads EventDescriptor. The true flag allows the event in the public API.
        /// </summary>
        private static readonly AutopushEventDescriptor eventDescriptor =
            new AutopushEventDescriptor("feat_use", "1.0", true);
    }
}
