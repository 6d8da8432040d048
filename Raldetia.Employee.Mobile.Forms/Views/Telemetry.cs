/*
 * Sends an App Center analytics event for a content element, naming the event after its category
 * and name and attaching its id, category, link flag, the environment, a location and a persona.
 */
using System.Collections.Generic;
using Raldetia.Employee.Mobile.Common.Configs;
using Raldetia.Employee.Mobile.Common.Models;
using Raldetia.Employee.Mobile.Forms.Extensions;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace Raldetia.Employee.Mobile.Forms.Views
{
    public static class Telemetry
    {
        public static void Track(ContentCategoryElement contentElement, string location, string persona)
        {
            // For Category "News" and Name "Payroll", the event is named "News - Payroll".
            var eventName = $"{contentElement.Category} - {contentElement.Name}";
            // The location property's key is this translated label rather than a fixed string, so
            // the key varies with the current language.
            var locationLabel = TranslationHelper.Translate("Location");

            var properties = new Dictionary<string, string>
            {
                { "id", contentElement.Id },
                { "environment", AppConstants.Environment },
                { "category", contentElement.Category },
                { "isLink", contentElement.IsLink.ToString() },
                { locationLabel, location },
                { "persona", persona }
            };

            Analytics.TrackEvent(eventName, properties);
        }
    }
}
