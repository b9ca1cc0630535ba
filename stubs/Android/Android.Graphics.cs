// Stand-in for Android.Graphics, Android.Graphics.Drawables and Android.Views (Mono.Android):
// bitmaps are decoded, scaled and JPEG-encoded for real through SkiaSharp; the canvas, paint,
// path and view members the renderers use only compile, and nothing is drawn.
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        public enum CompressFormat { Jpeg }

        SKBitmap sk;
        internal Bitmap(SKBitmap sk) { this.sk = sk; }
        public int Width => sk.Width;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) =>
            new Bitmap(src.sk.Resize(new SKImageInfo(dstWidth, dstHeight), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var data = sk.Encode(SKEncodedImageFormat.Jpeg, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            stream.Flush();
            return true;
        }

        protected override void Dispose(bool disposing) { sk?.Dispose(); sk = null; }
    }

    public static class BitmapFactory
    {
        // Null when the bytes are not an image, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            using var bytes = SKData.CreateCopy(new System.ReadOnlySpan<byte>(data, offset, length));
            using var codec = SKCodec.Create(bytes);
            var sk = codec == null ? null : SKBitmap.Decode(codec);
            return sk == null ? null : new Bitmap(sk);
        }
    }

    public struct Color
    {
        public byte R, G, B, A;
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public static Color Transparent => new Color(0, 0, 0, 0);
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom) { }
    }

    public class Path : Java.Lang.Object
    {
        public enum Direction { Ccw }
        public void AddRoundRect(RectF rect, float[] radii, Direction dir) { }
    }

    public class Paint : Java.Lang.Object
    {
        public enum Style { Stroke }
        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }
        public void SetStyle(Style style) { }
    }

    public class Canvas : Java.Lang.Object
    {
        public int Save() => 1;
        /// <summary>
        /// Always true here; Android returns false when the resulting clip is empty.
        /// </summary>
        public bool ClipPath(Path path) => true;
        public void Restore() { }
        public void DrawPath(Path path, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        /// <summary>
        /// Nothing sets these, so both stay 0 here, unlike Android's laid-out size.
        /// </summary>
        public int Width { get; }
        public int Height { get; }
        public Graphics.Drawables.Drawable Background { get; set; }
    }

    public class ViewGroup : View
    {
        /// <summary>
        /// Draws nothing and returns false, where Android draws the child.
        /// </summary>
        protected virtual bool DrawChild(Graphics.Canvas canvas, View child, long drawingTime) => false;
        public void SetClipChildren(bool clipChildren) { }
    }
}
