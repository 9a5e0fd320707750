/*
 * Saving copies the crop view's output as a JPEG stream into a byte array and hands the view model
 * an ImageSource built over those bytes. Errors in that path are logged through RA.TrackError and
 * shown to the user as an alert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WELVANOR.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WELVANOR.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageCropPage : BasePage
    {
        ImageCropViewModel viewModel;

        public ImageCropPage()
        {
            InitializeComponent();
            viewModel = new ImageCropViewModel();
            BindingContext = viewModel;

            saveButton.Command = new Command(async (arg) =>
            {
                try
                {
                    var imageStream = await cropView.GetImageAsJpegAsync(90, 0, 0, 0);
                    byte[] bytes = null;
                    // The stream is read fully into memory here so the image no longer depends on
                    // imageStream once this block ends.
                    using (MemoryStream ms = new MemoryStream())
                    {
                        imageStream.CopyTo(ms);
                        bytes = ms.ToArray();
                    }

                    // The factory wraps the same bytes in a new MemoryStream on each call, so
                    // every load starts reading at position zero.
                    ImageSource source = ImageSource.FromStream(() => { return new MemoryStream(bytes); });

                    // Set through the property because of INotifyChange
                    (this.BindingContext as ImageCropViewModel).SavedImage = source;
                }
                catch (Exception ex)
                {
					RA.TrackError(ex, new Dictionary<string, string>()
					{ { "Issue", "Cropped image could not be saved."}});

                    await DisplayAlert("Error", ex.Message, "Ok");
                }
            });
        }
    }
}
