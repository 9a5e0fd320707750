/*
 * A XAML markup extension that looks up a text key in the compiled app resources and returns the
 * localized string. The culture is taken from AppResources when the extension is created. If the
 * key is unknown, the key itself is returned.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR
{
    // You exclude the 'Extension' suffix when using in Xaml markup
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
		const string ResourceId = "WELVANOR.Resx.AppResources";
		

        public TranslateExtension()
        {
            // The culture is captured once per instance, so a later culture change does not affect
            // instances already built.
            ci = Resx.AppResources.Culture;
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";

            var translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
            {
				translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

        /// <summary>
        /// Built on first lookup and shared by all instances. The base name must match the embedded
        /// resource in this assembly.
        /// </summary>
        static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
    }
}
