/*
 * Lets the logged-in user replace or remove their profile photo. TakePhotoAsync and PickPhotoAsync
 * get an image through Plugin.Media, store its path in Settings, start an upload through
 * TrySaveImageToServer, and show the image at once by replacing Contact.ImageUri with a
 * stream-backed source. DeletePhotoAsync asks for confirmation, then sends an empty byte array
 * through EmployeeImageSaver and switches to the default image only when the server reports
 * success. Each operation catches exceptions and reports them through RA.TrackError and the log
 * instead of rethrowing, so awaiting callers see normal completion.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using WELVANOR.Helpers;
using WELVANOR.Models;
using WELVANOR.Resx;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace WELVANOR.ViewModels
{
	public class EmployeeHeaderViewModel : BaseViewModel
	{
		LogHelper log = LogHelper.CreateTagInstance(nameof(EmployeeHeaderViewModel), LogTagType.General);

		public EmployeeHeaderViewModel()
		{
			
		}

		/// <summary>
		/// Reads through to RA.L.LoggedInContact on every access, so image changes are made on that
		/// contact.
		/// </summary>
		public Contact Contact { get => RA.L.LoggedInContact; }
		#region Methods

		public async Task TakePhotoAsync()
		{
			// Checks permission for take photo if it is not granted it can't take photo or it will be throw unauthorizedexception
			if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
			{
				// A missing camera or unsupported capture ends the method after an alert, without
				// raising an exception.
				await MainPage.DisplayAlert(
				AppResources.NoCamera,
				AppResources.NoCameraAvailable + ".",
				AppResources.Ok);

				return;
			}

			// Adding property to MediaFile to capture tempImageFilePath and creates file readable image immidiately,
			// in this way it is possible show selected image on page immidiately
			try
			{
				log.Info("Trying to TakePhotoAsync().");

				var mediaStore = CrossMedia.Current;

				// Uses the front camera, allows cropping, skips metadata and scales the photo to
				// 16 percent of its original size through PhotoSize.Custom; the file name carries
				// a timestamp to the second.
				MediaFile file = await mediaStore.TakePhotoAsync(new StoreCameraMediaOptions
				{
					PhotoSize = PhotoSize.Custom,
					Directory = "MobilCommunicatorProfile",
					Name = $"ipnImg{DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss")}.jpg",
					DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front,
					CustomPhotoSize = 16,
					SaveMetaData = false,
					AllowCropping = true,
					RotateImage = true // for fixing wrong orientation
				});

				// A null file, as returned when capture is cancelled, leaves the settings and the
				// shown image untouched.
				if (file == null)
					return;

				// The path is stored before the upload starts, so the local copy is recorded even
				// if the upload fails.
				Settings.EmployeeImageLocalFilePath = file.Path;

				// Trying to save on Server immidiately
				TrySaveImageToServer(file);

				// The upload above is not awaited, so the preview appears while it runs, and its
				// own try/catch handles upload failures. FromStream takes a factory, so GetStream
				// is called whenever the image source needs the data.
				ImageSource smallImgSource = ImageSource.FromStream(() => { return file.GetStream(); });

				Contact.ImageUri = new ImageUri(isdefault: false) { ImageSource = smallImgSource };

				RA.TrackEvent("TakePhoto");

				log.Info("TakePhotoAsync() completed successfully.");

				return;
			}
			catch(Exception ex)
			{
				RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Issue", "TakePhotoAsync could not be completed" } });

				log.Error("TakePhotoAsync() could not be completed.  \nDetials"+ex.Message,ex);
			}
		}

		/// <summary>
		/// Follows the same steps as TakePhotoAsync but picks from the gallery, with no directory,
		/// name or cropping options.
		/// </summary>
		public async Task PickPhotoAsync()
		{
			if (!CrossMedia.Current.IsPickPhotoSupported)
			{
				await MainPage.DisplayAlert(
				AppResources.PhotosNotSupported,
				":( " + AppResources.PermissionNotGrantedToPhotos + ".",
				AppResources.Ok);
				return;
			}

			try
			{ 
				log.Info("Trying to PickPhotoAsync().");

				MediaFile file = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
				{
					PhotoSize = PhotoSize.Custom,
					CustomPhotoSize = 16,
					SaveMetaData = false,
					RotateImage = true /* for fixing wrong orientation */
				});

				if (file == null)
					return;

				Settings.EmployeeImageLocalFilePath = file.Path;

				// Trying to save on Server immidiately
				_ = TrySaveImageToServer(file);

				// The upload task is discarded rather than awaited, so the preview is set without
				// waiting for the server.
				ImageSource smallImgSource = ImageSource.FromStream(() => { return file.GetStream(); });

				Contact.ImageUri = new ImageUri(isdefault: false) { ImageSource = smallImgSource };

				RA.TrackEvent("PickPhoto");

				log.Info("PickPhotoAsync() completed successfully.");

				return;
			}
			catch (Exception ex)
			{
				RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Issue", "PickPhotoAsync could not be completed" } });

				log.Error("PickPhotoAsync() could not be completed. \nDetails" + ex.Message, ex);
			}
		}

		/// <summary>
		/// Exceptions in the body are caught and logged, so the callers that do not await it are
		/// not left with a faulted task to observe.
		/// </summary>
		async Task TrySaveImageToServer(MediaFile file)
		{
			try
			{
				log.Info("Trying to TrySaveImageToServer().", null);

                    using (var receivedFileStream = new MemoryStream())
                    {
                        // The image is buffered completely in memory so that its bytes can be
                        // passed to EmployeeImageSaver as an array.
                        file.GetStream().CopyTo(receivedFileStream);

                        var imageSaver = new EmployeeImageSaver(receivedFileStream.ToArray(), Contact);

                        var serverResult = await imageSaver.SaveToServer();
                        // IsSuccessDataRetrieved decides between a short success toast and a
                        // blocking failure alert.
                        if (serverResult.IsSuccessDataRetrieved)
                        {
                            RA.T.Show(AppResources.NewPhotoSavedSuccessfully);
                        }
                        else
                        {
                            await MainPage.DisplayAlert(
                                AppResources.FailedToUpload,
                                AppResources.FailedToUploadMessage,
                                AppResources.Ok);
                        }

                    }


                log.Info("TrySaveImageToServer() completed successfully.", null);
			}
			catch(Exception ex)
			{
				RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Issue", "SaveImageToServer could not be completed" } });
				
				log.Error("TrySaveImageToServer() could not be completed. \nDetails" + ex.Message, ex);
			}
		}

		public async Task DeletePhotoAsync()
		{
			// DisplayAlert returns true for Yes; No returns before anything is sent to the server.
			if (!await MainPage.DisplayAlert(
			   AppResources.DeleteConfirmation,
			   AppResources.PhotoDeleteConfirmationMessage,
			   AppResources.Yes,
			   AppResources.No))
				return;

			try
			{
				log.Info("Trying to DeletePhotoAsync().", null);

				// A deletion is requested by sending an empty byte array through the same saver
				// that uploads photos.
				var imagesaver = new EmployeeImageSaver(new byte[0], Contact);

				var serverResult = await imagesaver.SaveToServer();
				// The default image is set only on success, so a failed delete keeps the current
				// photo on screen.
				if (serverResult.IsSuccessDataRetrieved)
				{
					// The constructor receives isdefault false, but the initializer runs after it
					// and sets IsDefault to true.
					Contact.ImageUri = new ImageUri(isdefault: false) { IsDefault = true, ImageSource = TextHelper.DefaultImageUri };

					RA.T.Show(AppResources.PhotoDeletedSuccessfully);
				}
				else
				{

					await MainPage.DisplayAlert(
							AppResources.FailedToDelete,
							AppResources.FailedToDeleteMessage,
							AppResources.Ok);
				}

				log.Info("DeletePhotoAsync() completed successfully.", null);

				RA.TrackEvent("DeletePhoto");
			}
			catch (Exception ex)
			{
				RA.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>() { { "Issue", "DeletePhotoAsync could not be completed" } });
				
				log.Error("DeletePhotoAsync() could not be completed. \nDetails" + ex.Message, ex);
			}
		}

		#endregion
	}
}
