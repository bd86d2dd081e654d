// Stand-in for the SignaturePad control: strokes drawn on the phone (harness AddStroke), rendered by GetImage.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using SignaturePad;
using SkiaSharp;

namespace SignaturePad
{
    /// <summary>One stroke of the pen: its points in the pad's pixels.</summary>
    public sealed class Stroke
    {
        public Stroke(IEnumerable<(float X, float Y)> points)
        {
            Points = points.ToList();
        }

        public IReadOnlyList<(float X, float Y)> Points { get; }
    }
}

namespace Xamarin.Controls
{
    public class SignaturePadView : RelativeLayout
    {
        private const float StrokeWidth = 2f;
        private readonly List<Stroke> _strokes = new List<Stroke>();

        public SignaturePadView(Context context) : this(context, null)
        {
        }

        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            BackgroundImageView = new ImageView(context);
            AddView(BackgroundImageView);
        }

        public ImageView BackgroundImageView { get; }

        public bool IsBlank => _strokes.Count == 0;

        /// <summary>Harness: the user draws a stroke through the points x0, y0, x1, y1, ...</summary>
        public void AddStroke(params float[] xy)
            => _strokes.Add(new Stroke(Enumerable.Range(0, xy.Length / 2).Select(i => (xy[2 * i], xy[2 * i + 1]))));

        /// <summary>
        /// The strokes on the fill colour, null when nothing is drawn. Cropped, the image is the strokes' bounds plus the
        /// pen's width; otherwise it reaches from the pad's corner to past the farthest point. The scale is 1, so the aspect is kept.
        /// </summary>
        public Bitmap GetImage(Color strokeColor, Color fillColor, bool shouldCrop, bool keepAspectRatio)
        {
            if (IsBlank)
                return null;
            var points = _strokes.SelectMany(s => s.Points).ToList();
            var left = shouldCrop ? points.Min(p => p.X) - StrokeWidth : 0;
            var top = shouldCrop ? points.Min(p => p.Y) - StrokeWidth : 0;
            var width = (int)(points.Max(p => p.X) + StrokeWidth - left) + 1;
            var height = (int)(points.Max(p => p.Y) + StrokeWidth - top) + 1;
            var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { Color = Sk(strokeColor), StrokeWidth = StrokeWidth, Style = SKPaintStyle.Stroke, StrokeCap = SKStrokeCap.Round, IsAntialias = true })
            {
                canvas.Clear(Sk(fillColor));
                canvas.Translate(-left, -top);
                foreach (var stroke in _strokes)
                {
                    using (var path = new SKPath())
                    {
                        path.MoveTo(stroke.Points[0].X, stroke.Points[0].Y);
                        foreach (var (x, y) in stroke.Points)
                            path.LineTo(x, y);
                        canvas.DrawPath(path, paint);
                    }
                }
            }
            return new Bitmap(bitmap);
        }

        private static SKColor Sk(Color color) => new SKColor(color.R, color.G, color.B, color.A);
    }
}
