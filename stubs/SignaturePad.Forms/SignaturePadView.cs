// Stand-in for the SignaturePad.Forms package (not served by the NuGet registry here):
// a signature pad: one SignaturePadCanvasView with a signature line, a prompt, a caption
// and a clear label, whose stroke colour and width become the canvas' defaults.

using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty StrokeColorProperty =
            BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black,
                propertyChanged: (b, o, n) => ((SignaturePadView)b).SignaturePadCanvas.StrokeColor = (Color)n);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f,
                propertyChanged: (b, o, n) => ((SignaturePadView)b).SignaturePadCanvas.StrokeWidth = (float)n);

        public static readonly BindableProperty SignatureLineColorProperty =
            BindableProperty.Create(nameof(SignatureLineColor), typeof(Color), typeof(SignaturePadView), Color.Gray,
                propertyChanged: (b, o, n) => ((SignaturePadView)b).signatureLine.Color = (Color)n);

        public static readonly BindableProperty ClearTextProperty =
            BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "Clear",
                propertyChanged: (b, o, n) => SetLabelText(((SignaturePadView)b).clearLabel, (string)n));

        public static readonly BindableProperty CaptionTextProperty =
            BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), "Sign here",
                propertyChanged: (b, o, n) => SetLabelText(((SignaturePadView)b).captionLabel, (string)n));

        public static readonly BindableProperty PromptTextProperty =
            BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "X",
                propertyChanged: (b, o, n) => SetLabelText(((SignaturePadView)b).promptLabel, (string)n));

        private readonly BoxView signatureLine;
        private readonly Label clearLabel;
        private readonly Label captionLabel;
        private readonly Label promptLabel;

        public SignaturePadView()
        {
            RowSpacing = 0;
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            SignaturePadCanvas = new SignaturePadCanvasView
            {
                StrokeColor = StrokeColor,
                StrokeWidth = StrokeWidth
            };
            signatureLine = new BoxView { Color = SignatureLineColor, HeightRequest = 1, Margin = new Thickness(10, 0) };
            promptLabel = new Label { HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.End, Margin = new Thickness(10, 0) };
            clearLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(10) };
            captionLabel = new Label { HorizontalOptions = LayoutOptions.Center };
            SetLabelText(promptLabel, PromptText);
            SetLabelText(clearLabel, ClearText);
            SetLabelText(captionLabel, CaptionText);

            var clearTap = new TapGestureRecognizer();
            clearTap.Tapped += (s, e) => Clear();
            clearLabel.GestureRecognizers.Add(clearTap);

            Children.Add(SignaturePadCanvas, 0, 0);
            Children.Add(promptLabel, 0, 0);
            Children.Add(clearLabel, 0, 0);
            Children.Add(signatureLine, 0, 1);
            Children.Add(captionLabel, 0, 2);
        }

        public SignaturePadCanvasView SignaturePadCanvas { get; }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public float StrokeWidth
        {
            get { return (float)GetValue(StrokeWidthProperty); }
            set { SetValue(StrokeWidthProperty, value); }
        }

        public Color SignatureLineColor
        {
            get { return (Color)GetValue(SignatureLineColorProperty); }
            set { SetValue(SignatureLineColorProperty, value); }
        }

        public string ClearText
        {
            get { return (string)GetValue(ClearTextProperty); }
            set { SetValue(ClearTextProperty, value); }
        }

        public string CaptionText
        {
            get { return (string)GetValue(CaptionTextProperty); }
            set { SetValue(CaptionTextProperty, value); }
        }

        public string PromptText
        {
            get { return (string)GetValue(PromptTextProperty); }
            set { SetValue(PromptTextProperty, value); }
        }

        public bool IsBlank
        {
            get { return SignaturePadCanvas.IsBlank; }
        }

        public void Clear()
        {
            SignaturePadCanvas.Clear();
        }

        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, Color strokeColor, Color fillColor, bool shouldCrop = true)
        {
            return Task.Run(() => SignaturePadCanvas.GetImageStream(format, strokeColor, fillColor, shouldCrop));
        }

        private static void SetLabelText(Label label, string text)
        {
            label.Text = text;
            label.IsVisible = !string.IsNullOrEmpty(text);
        }
    }
}
