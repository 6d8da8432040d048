/*
 * XAML markup extension and string extension method that look up localized strings in the
 * AppResources resource set. The markup extension resolves its culture once per instance, and on
 * iOS and Android it takes that culture from the registered ILocalizeService. The string method
 * always uses CurrentCulture.
 */
using System;
using System.Reflection;
using System.Resources;
using Raldetia.Employee.Mobile.Forms.Resources;
using Toolbox.Portable.Infrastructure;
using Toolbox.Portable.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Raldetia.Employee.Mobile.Forms.Extensions
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// The resource base name is the full type name of AppResources, looked up in this class's
        /// assembly.
        /// </summary>
        private static readonly string ResourceId = typeof(AppResources).FullName;
        public string Text { get; set; }

        private readonly System.Globalization.CultureInfo _ci = System.Globalization.CultureInfo.CurrentCulture;

        public TranslateExtension()
        {
            // On other platforms, or if this branch is skipped, the field keeps the CurrentCulture
            // captured at construction.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                _ci = ServiceContainer.Resolve<ILocalizeService>().GetCurrentCultureInfo();
            }
        }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // A missing Text yields an empty string rather than a failed lookup.
                return "";
            }
            
            // A new ResourceManager is built on every evaluation.
            var translation = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translatedValue = translation.GetString(Text, _ci);

            // A key with no resource entry shows the key text itself.
            return translatedValue ?? Text;
        }
    }

    public static class TranslationHelper
    {
        public static string Translate(this string text)
        {
            var translation = new ResourceManager(typeof(AppResources));
            // Unlike the markup extension, this returns null when the key is not found, and it
            // ignores the localize service.
            return translation.GetString(text, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
