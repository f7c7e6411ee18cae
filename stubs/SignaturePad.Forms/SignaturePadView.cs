// Stand-in for SignaturePad.Forms (SignaturePadView, SignaturePadCanvas, SignatureImageFormat): the host draws the strokes; the image is drawn with SkiaSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    /// <summary>
    /// An empty view in this stub, unlike the library's canvas, which takes touch input and draws
    /// the strokes on screen; here nothing is drawn and strokes arrive only through DrawStroke or
    /// the Points setter.
    /// </summary>
    public class SignaturePadCanvas : View
    {
    }

    /// <summary>
    /// Keeps the strokes drawn; Points lists them with Point.Zero between two strokes.
    /// The host draws with DrawStroke.
    /// </summary>
    public class SignaturePadView : Grid
    {
        public static readonly BindableProperty SignatureLineColorProperty = Create<Color>(nameof(SignatureLineColor), Color.Gray);
        public static readonly BindableProperty StrokeColorProperty = Create<Color>(nameof(StrokeColor), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = Create<float>(nameof(StrokeWidth), 2f);
        public static readonly BindableProperty CaptionTextProperty = Create<string>(nameof(CaptionText), "Sign here");
        public static readonly BindableProperty CaptionTextColorProperty = Create<Color>(nameof(CaptionTextColor), Color.Gray);
        public static readonly BindableProperty ClearTextProperty = Create<string>(nameof(ClearText), "Clear");
        public static readonly BindableProperty ClearTextColorProperty = Create<Color>(nameof(ClearTextColor), Color.Gray);
        public static readonly BindableProperty PromptTextProperty = Create<string>(nameof(PromptText), "X");
        public static readonly BindableProperty PromptTextColorProperty = Create<Color>(nameof(PromptTextColor), Color.Gray);

        static BindableProperty Create<T>(string name, T defaultValue) =>
            BindableProperty.Create(name, typeof(T), typeof(SignaturePadView), defaultValue);

        public Color SignatureLineColor { get => (Color)GetValue(SignatureLineColorProperty); set => SetValue(SignatureLineColorProperty, value); }
        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }
        public Color PromptTextColor { get => (Color)GetValue(PromptTextColorProperty); set => SetValue(PromptTextColorProperty, value); }

        public SignaturePadCanvas SignaturePadCanvas { get; } = new SignaturePadCanvas();

        readonly List<Point[]> strokes = new List<Point[]>();

        public SignaturePadView()
        {
            Children.Add(SignaturePadCanvas);
        }

        public IReadOnlyList<Point[]> Strokes => strokes;

        public bool IsBlank => strokes.Count == 0;

        public IEnumerable<Point> Points
        {
            get => strokes.SelectMany((stroke, i) => i == 0 ? stroke : new[] { Point.Zero }.Concat(stroke)).ToArray();
            set
            {
                strokes.Clear();
                var stroke = new List<Point>();
                foreach (var point in value ?? Enumerable.Empty<Point>())
                {
                    if (point == Point.Zero)
                        EndStroke(stroke);
                    else
                        stroke.Add(point);
                }
                EndStroke(stroke);
            }
        }

        void EndStroke(List<Point> stroke)
        {
            if (stroke.Count > 0)
                strokes.Add(stroke.ToArray());
            stroke.Clear();
        }

        /// <summary>The host's stroke (pad coordinates).</summary>
        public void DrawStroke(IEnumerable<Point> stroke)
        {
            EndStroke(stroke.ToList());
        }

        public void Clear()
        {
            strokes.Clear();
        }

        /// <summary>
        /// Null when nothing is drawn; else the strokes cropped to their bounds (plus the stroke width),
        /// scaled, on a transparent (PNG) or white (JPEG) background.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, float scale = 1f)
        {
            if (IsBlank)
                return Task.FromResult<Stream>(null);
            var all = strokes.SelectMany(s => s).ToArray();
            double pad = StrokeWidth;
            double left = all.Min(p => p.X) - pad, top = all.Min(p => p.Y) - pad;
            int width = Math.Max(1, (int)Math.Ceiling((all.Max(p => p.X) + pad - left) * scale));
            int height = Math.Max(1, (int)Math.Ceiling((all.Max(p => p.Y) + pad - top) * scale));
            using (var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul)))
            using (var paint = new SKPaint
            {
                Color = ToSk(StrokeColor),
                StrokeWidth = StrokeWidth * scale,
                IsStroke = true,
                IsAntialias = true,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round
            })
            {
                var canvas = surface.Canvas;
                canvas.Clear(format == SignatureImageFormat.Jpeg ? SKColors.White : SKColors.Transparent);
                foreach (var stroke in strokes)
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo(Sk(stroke[0], left, top, scale));
                        foreach (var point in stroke.Skip(1))
                            path.LineTo(Sk(point, left, top, scale));
                        if (stroke.Length == 1)
                            path.LineTo(Sk(stroke[0], left, top, scale));
                        canvas.DrawPath(path, paint);
                    }
                }
                using (var image = surface.Snapshot())
                using (var data = image.Encode(format == SignatureImageFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, 90))
                    return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
            }
        }

        static SKPoint Sk(Point p, double left, double top, float scale) =>
            new SKPoint((float)((p.X - left) * scale), (float)((p.Y - top) * scale));

        static SKColor ToSk(Color c) =>
            c.IsDefault ? SKColors.Black : new SKColor((byte)(c.R * 255), (byte)(c.G * 255), (byte)(c.B * 255), (byte)(c.A * 255));
    }
}
