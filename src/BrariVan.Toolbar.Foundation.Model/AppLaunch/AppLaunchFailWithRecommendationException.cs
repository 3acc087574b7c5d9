/*
 * Launch failure exception that carries a recommendation text alongside the message and inner
 * cause. The recommendation is set once in the constructor and read through Recommendation.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    using System;

    public class AppLaunchFailWithRecommendationException : Exception
    {
        public AppLaunchFailWithRecommendationException(
            string message,
            string recommendation,
            Exception innerException)
            : base(message, innerException)
        {
            this.Recommendation = recommendation;
        }

        public string Recommendation
        {
            get; private set;
        }
    }
}
