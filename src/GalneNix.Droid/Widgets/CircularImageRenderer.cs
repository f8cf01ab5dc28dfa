/*
 * Draws a CircularImage as a circle. The child image is drawn through a circular clip, inset by
 * half the border, and then a stroked circle in the border color is drawn on top. It builds on the
 * tint renderer, so the tint filter still applies to the image. Border property changes request a
 * redraw, and below API 21 the view uses a software layer for the clip. Any drawing failure is
 * logged, and the child is then drawn without clipping.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Telravio.Core.Logging;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.OS;
using AVector = Android.Graphics.Drawables.Drawable;


namespace GalneNix.Droid.Widgets
{
    public class CircularImageRenderer : TintImageRenderer
    {
        protected override void OnElementChanged( ElementChangedEventArgs<Image> e )
        {
            base.OnElementChanged( e );

            if (e.OldElement == null)
            {
                // This happens only on first attachment: below API 21 the view moves to a software
                // layer, so the software canvas draws the path clip in DrawChild.
                if ((int) Build.VERSION.SdkInt < 21)
                {
                    SetLayerType(Android.Views.LayerType.Software, null);
                }
            }
        }

        protected override void OnElementPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            base.OnElementPropertyChanged( sender, e );

            if (e.PropertyName == CircularImage.BorderColorProperty .PropertyName ||
                e.PropertyName == CircularImage.BorderWidthProperty.PropertyName)
            {
                // Border changes only alter what DrawChild paints, so a redraw is enough and no
                // relayout is needed.
                Invalidate();
            }
        }

        protected override bool DrawChild( Canvas canvas, global::Android.Views.View child, long drawingTime )
        {
            try
            {
                var circularImage = Element as CircularImage;
                if (circularImage == null)
                {
                    return base.DrawChild(canvas, child, drawingTime);
                }

                var outerRadius = (float)Math.Min(Width, Height) / 2;
                var borderRadius = circularImage.BorderWidth;
                var border = 0;

                if (borderRadius > 0)
                {
                    var density = Forms.Context.Resources.DisplayMetrics.Density;
                    // BorderWidth is in dp. For example, 2 dp at density 3 gives Ceiling(6.5) = 7
                    // px. For a 200x100 view the radius then drops from 50 to 46.5. A stroke is
                    // centred on its path, so the 7 px border spans 43 to 50 and ends at the
                    // view's edge.
                    border = (int)Math.Ceiling(borderRadius * density + 0.5f);
                }

                // Adjust border width
                outerRadius -= border / 2.0f;

                // Crop the canvas
                var croppingPath = new Path();
                croppingPath.AddCircle(Width / 2.0f, Height / 2.0f, outerRadius, Path.Direction.Ccw);

                canvas.Save();
                canvas.ClipPath(croppingPath);

                var result = base.DrawChild(canvas, child, drawingTime);

                // The canvas is restored before the border is drawn, so the stroke is not clipped
                // and its outer half stays visible.
                canvas.Restore();

                // Draw border
                croppingPath = new Path();
                croppingPath.AddCircle(Width / 2.0f, Height / 2.0f, outerRadius, Path.Direction.Ccw);
                if (border > 0)
                {
                    var borderPaint = new Paint
                    {
                        AntiAlias = true,
                        StrokeWidth = border
                    };
                    borderPaint.SetStyle(Paint.Style.Stroke);
                    borderPaint.Color = circularImage.BorderColor.ToAndroid();
                    canvas.DrawPath(croppingPath, borderPaint);
                    borderPaint.Dispose();
                }
                croppingPath.Dispose();

                return result;
            }
            catch (Exception exception)
            {
                Log.Exception( exception );
            }

            return base.DrawChild(canvas, child, drawingTime);
        }
    }
}
