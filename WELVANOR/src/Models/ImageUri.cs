/*
 * Bindable wrapper around an image source that can mark itself as the default image. Default
 * instances start with TextHelper.DefaultImageUri, and Refresh re-assigns it through the notifying
 * setter.
 */
using WELVANOR.Base;
using WELVANOR.Helpers;
using Xamarin.Forms;

namespace WELVANOR.Models
{
    public class ImageUri : BaseNotifier
    {
        public ImageUri(bool isdefault = false)
        {
            IsDefault = isdefault;
            if (IsDefault)
            {
                imagesource = TextHelper.DefaultImageUri;
            }
        }

        public bool IsDefault { get; set; }

        private ImageSource imagesource;
        public ImageSource ImageSource
        {
            get { return imagesource; }
            set
            {
                SetProperty(ref imagesource, value);
            }
        }

        public void Refresh()
        {
            // Refresh leaves non-default instances untouched.
            if (IsDefault)
            {
                ImageSource = TextHelper.DefaultImageUri;
            }
        }
    }
}
