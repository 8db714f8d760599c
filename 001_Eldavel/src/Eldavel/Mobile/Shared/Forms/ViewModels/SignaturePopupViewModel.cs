/*
 * Backs a popup that shows a signature image and a name. Other code sends the image file name and
 * name through the static ShowImageAction, which the latest view model claims in its constructor.
 * Close simply pops the popup.
 */
using Rg.Plugins.Popup.Services;
using System;
using System.Windows.Input;
using Eldavel.Mobile.Shared.Models.Main;
using Xamarin.Forms;
using ImageSource = Xamarin.Forms.ImageSource;

namespace Eldavel.Mobile.Shared.Forms.ViewModels
{
    public class SignaturePopupViewModel : BaseViewModel
    {

        private ImageSource _signatureImage;

        private string _name;

        /// <summary>
        /// Static, so one delegate is shared by all instances, and it points at the most recently
        /// constructed view model.
        /// </summary>
        public static Action<string,string> ShowImageAction { get; set; }

        public ImageSource SignatureImage
        {
            get => _signatureImage;
            set
            {
                // Returns early for the same instance, so no notification is raised.
                if (_signatureImage == value)
                {
                    return;
                }

                _signatureImage = value;
                OnPropertyChanged(nameof(SignatureImage));
            }
        }

        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public ICommand CloseCommand { get; set; }

        public SignaturePopupViewModel()
        {
            CloseCommand = new Command(CloseClicked);
            // Clears any handler from an earlier instance, so only this view model receives
            // images.
            if (ShowImageAction != null)    ShowImageAction = null;
            ShowImageAction += ShowImage;
        }

        private async void CloseClicked(object obj)
        {
            await PopupNavigation.Instance.PopAsync(true);
        }

        private void ShowImage(string file,string name)
        {
            // The file name is resolved under AppSettings.PicturesPath.
            SignatureImage = ImageSource.FromFile(System.IO.Path.Combine(AppSettings.PicturesPath, file));
            Name = name;
        }

    }
}
