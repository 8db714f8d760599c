// Stand-in for the SignaturePad.Forms package (not served by the NuGet registry here):
// the drawing surface of a signature pad. It records the strokes it is given (a screen
// program calls AddStroke when the user draws) and renders them with SkiaSharp into a
// real PNG or JPEG image.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadCanvasView : View
    {
        private const double DefaultImageWidth = 400;
        private const double DefaultImageHeight = 200;
        private const double CropPadding = 5;
        private const int JpegQuality = 90;

        private readonly object gate = new object();
        private readonly List<Stroke> strokes = new List<Stroke>();

        public event EventHandler StrokeCompleted;

        // Colour and width used by AddStroke when the caller gives none; SignaturePadView sets them.
        public Color StrokeColor { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 2f;

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get
            {
                lock (gate)
                {
                    return strokes.Select(s => (IEnumerable<Point>)s.Points).ToArray();
                }
            }
        }

        public bool IsBlank
        {
            get
            {
                lock (gate)
                {
                    return strokes.Count == 0;
                }
            }
        }

        public void AddStroke(IEnumerable<Point> strokePoints)
        {
            AddStroke(strokePoints, Color.Default, 0f);
        }

        public void AddStroke(IEnumerable<Point> strokePoints, Color color, float width)
        {
            if (strokePoints == null)
            {
                throw new ArgumentNullException(nameof(strokePoints));
            }

            Point[] points = strokePoints.ToArray();
            if (points.Length == 0)
            {
                return;
            }

            Color strokeColor = color.IsDefault ? StrokeColor : color;
            float strokeWidth = width > 0 ? width : (StrokeWidth > 0 ? StrokeWidth : 1f);
            lock (gate)
            {
                strokes.Add(new Stroke(points, strokeColor, strokeWidth));
            }

            StrokeCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void Clear()
        {
            lock (gate)
            {
                strokes.Clear();
            }
        }

        public Stream GetImageStream(SignatureImageFormat format, Color strokeColor, Color fillColor, bool shouldCrop)
        {
            Stroke[] snapshot;
            lock (gate)
            {
                snapshot = strokes.ToArray();
            }

            if (snapshot.Length == 0)
            {
                return null;
            }

            double left = 0;
            double top = 0;
            double width;
            double height;
            if (shouldCrop)
            {
                double minX = double.MaxValue;
                double minY = double.MaxValue;
                double maxX = double.MinValue;
                double maxY = double.MinValue;
                foreach (Stroke stroke in snapshot)
                {
                    double half = stroke.Width / 2.0;
                    foreach (Point p in stroke.Points)
                    {
                        minX = Math.Min(minX, p.X - half);
                        minY = Math.Min(minY, p.Y - half);
                        maxX = Math.Max(maxX, p.X + half);
                        maxY = Math.Max(maxY, p.Y + half);
                    }
                }

                left = Math.Floor(minX - CropPadding);
                top = Math.Floor(minY - CropPadding);
                width = Math.Ceiling(maxX + CropPadding) - left;
                height = Math.Ceiling(maxY + CropPadding) - top;
            }
            else
            {
                width = Width > 0 ? Width : DefaultImageWidth;
                height = Height > 0 ? Height : DefaultImageHeight;
            }

            var info = new SKImageInfo(Math.Max(1, (int)Math.Ceiling(width)), Math.Max(1, (int)Math.Ceiling(height)));
            using (SKSurface surface = SKSurface.Create(info))
            {
                SKCanvas canvas = surface.Canvas;
                SKColor fill = fillColor.IsDefault
                    ? (format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent)
                    : ToSkColor(fillColor);
                canvas.Clear(fill);
                canvas.Translate((float)-left, (float)-top);

                foreach (Stroke stroke in snapshot)
                {
                    Color color = strokeColor.IsDefault ? stroke.Color : strokeColor;
                    using (var paint = new SKPaint())
                    {
                        paint.IsAntialias = true;
                        paint.Color = color.IsDefault ? SKColors.Black : ToSkColor(color);
                        paint.StrokeWidth = stroke.Width;
                        paint.StrokeCap = SKStrokeCap.Round;
                        paint.StrokeJoin = SKStrokeJoin.Round;
                        if (stroke.Points.Length == 1)
                        {
                            paint.Style = SKPaintStyle.Fill;
                            Point p = stroke.Points[0];
                            canvas.DrawCircle((float)p.X, (float)p.Y, stroke.Width / 2f, paint);
                        }
                        else
                        {
                            paint.Style = SKPaintStyle.Stroke;
                            using (var path = new SKPath())
                            {
                                path.MoveTo((float)stroke.Points[0].X, (float)stroke.Points[0].Y);
                                for (int i = 1; i < stroke.Points.Length; i++)
                                {
                                    path.LineTo((float)stroke.Points[i].X, (float)stroke.Points[i].Y);
                                }

                                canvas.DrawPath(path, paint);
                            }
                        }
                    }
                }

                canvas.Flush();
                using (SKImage image = surface.Snapshot())
                using (SKData data = format == SignatureImageFormat.Jpeg
                    ? image.Encode(SKEncodedImageFormat.Jpeg, JpegQuality)
                    : image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    var result = new MemoryStream();
                    data.SaveTo(result);
                    result.Position = 0;
                    return result;
                }
            }
        }

        private static SKColor ToSkColor(Color color)
        {
            return new SKColor(ToByte(color.R), ToByte(color.G), ToByte(color.B), ToByte(color.A));
        }

        private static byte ToByte(double component)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, component)) * 255);
        }

        private sealed class Stroke
        {
            public Stroke(Point[] points, Color color, float width)
            {
                Points = points;
                Color = color;
                Width = width;
            }

            public Point[] Points { get; }

            public Color Color { get; }

            public float Width { get; }
        }
    }
}
