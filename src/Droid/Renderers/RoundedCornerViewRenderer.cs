/*
 * Clips each child of a RoundedCornerView to a rounded rectangle, or to a circle when MakeCircle
 * is set, then optionally strokes a border on the same outline. For each child, DrawChild builds
 * the path, clips to it, lets the base draw, restores the canvas and then draws the border. On an
 * exception the message goes to the console and the base draws the child without clipping.
 */
using System;
using Android.Graphics;
using Android.Views;
using SistemaComedor.Droid.Renderers;
using SistemaComedor.Pages.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using static Android.Graphics.Path;

[assembly: ExportRenderer(typeof(SistemaComedor.Pages.CustomViews.RoundedCornerView), typeof(SistemaComedor.Droid.Renderers.RoundedCornerViewRenderer))]
namespace SistemaComedor.Droid.Renderers
{
    public class RoundedCornerViewRenderer : ViewRenderer
    {

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
        }
        protected override bool DrawChild(Android.Graphics.Canvas canvas, global::Android.Views.View child, long drawingTime)
        {
            // With no element there is nothing to size the clip from, so the child is not drawn.
            if (Element == null)
                return false;
            var view = (RoundedCornerView)Element;
            SetClipChildren(true);
            view.Padding = new Thickness(0, 0, 0, 0);

            int roundedCornerRadius = (int)view.RoundedCornerRadius;
            if (view.MakeCircle)
                roundedCornerRadius = Math.Min(Width, Height) / 2;
            // The radius is doubled before use. A RoundedCornerRadius of 10 becomes 20. With
            // MakeCircle on a 100x60 view, min/2 gives 30, which becomes 60.
            roundedCornerRadius *= 2;
            try
            {
                var path = new Path();
                // The eight values are x and y radii for the four corners, all equal here.
                path.AddRoundRect(new RectF(0, 0, Width, Height),
                    new float[] { roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius,
                            roundedCornerRadius},
                                Direction.Ccw);
                canvas.Save();
                canvas.ClipPath(path);
                var result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();
                // The border is stroked after Restore, so the clip does not limit it.
                if (view.BorderWidth > 0)
                {
                    var paint = new Paint { AntiAlias = true, StrokeWidth = (float)view.BorderWidth };
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.Color = view.BorderColor.ToAndroid();
                    canvas.DrawPath(path, paint);
                    paint.Dispose();
                }
                path.Dispose();
                return result;
            } catch (Exception ex) {
                System.Console.Write(ex.Message);
            }
            
            return base.DrawChild(canvas, child, drawingTime);
        }
       
    }

}
