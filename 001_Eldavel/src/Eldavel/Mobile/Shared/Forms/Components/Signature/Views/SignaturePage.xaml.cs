/*
 * Captures a drawn signature. Save stays disabled until a stroke completes, and Clear disables it
 * again. Saving renders the pad as a JPEG and writes it under AppSettings.PicturesPath with a
 * timestamped name. The bare file name is then handed to the static SaveAction.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.Signature.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignaturePage : ContentPage
    {
        /// <summary>
        /// Because this is static, every page instance shares it. It receives only the file name,
        /// not the full path.
        /// </summary>
        public static Action<string> SaveAction { get; set; }

        public SignaturePage()
        {
            InitializeComponent();
            btn_save.Clicked += SaveClicked;
            btn_clr.Clicked += ClearClicked;
            sig_view.SignaturePadCanvas.StrokeCompleted += SignCompleted;
            btn_save.IsEnabled = false;
        }

        private void SignCompleted(object sender, EventArgs e)
        {
            btn_save.IsEnabled = true;
        }

        void ClearClicked(object sender, EventArgs e)
        {
            sig_view.Clear();
            btn_save.IsEnabled = false;
        }

        async void SaveClicked(object sender, EventArgs e)
        {
            // The pad is rendered as a JPEG with black strokes on a white background.
            using (var image = await sig_view.GetImageStreamAsync(SignaturePad.Forms.SignatureImageFormat.Jpeg, Color.Black, Color.White,true))
            using (var memoryStream = new MemoryStream())
            {
                // The name has second resolution: the 14-digit yyyyMMddHHmmss stamp followed by
                // "_Sign.jpg". Two saves within one second produce the same name, and
                // WriteAllBytes replaces the earlier file.
                string name = DateTime.Now.ToString("yyyyMMddHHmmss") + "_Sign.jpg";
                image.CopyTo(memoryStream);
                File.WriteAllBytes(Path.Combine(AppSettings.PicturesPath, name), memoryStream.ToArray());
                SaveAction?.Invoke(name);
            }
        }
    }
}
