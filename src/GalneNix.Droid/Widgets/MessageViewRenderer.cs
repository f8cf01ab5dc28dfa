/*
 * Renders chat message cells from the MessageView layout: body text, bubble position and colour by
 * direction, and the sender's avatar. Avatars are downloaded once per URL and shared through
 * static state used by every renderer instance. BitmapCache keeps finished bitmaps.
 * ImageViewsWaitingForBitmap marks URLs whose download is running and collects further views that
 * want them. ImageViewUrls records which URL each recycled ImageView currently wants, so a
 * download that finishes late only lands on views still bound to its URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Telravio.Core.Logging;
using GalneNix.Widgets;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Exception = System.Exception;
using View = Android.Views.View;

namespace GalneNix.Droid.Widgets
{
    using System.Threading.Tasks;

    public class MessageViewRenderer : ViewCellRenderer
    {
        private static readonly Dictionary<string, Bitmap> BitmapCache = new Dictionary<string, Bitmap>();
        /// <summary>
        /// An entry means a download for that URL has started. Its set holds the views that asked
        /// after the first one, and it becomes null once they are served.
        /// </summary>
        private static readonly Dictionary<string, HashSet<ImageView>> ImageViewsWaitingForBitmap = new Dictionary< string, HashSet<ImageView> >();
        /// <summary>
        /// Weak keys let discarded ImageViews be collected. A view with no entry counts as showing
        /// any URL.
        /// </summary>
        private static readonly ConditionalWeakTable<ImageView, string> ImageViewUrls = new ConditionalWeakTable<ImageView, string>();

        protected override View GetCellCore(Cell item, View convertView, ViewGroup parent, Context context)
       {
            var viewCell = (MessageViewCell) item;

            // Reuses the recycled row when the list supplies one. Otherwise it inflates the
            // layout, which requires the context to be an Activity.
            var retultView = convertView ??
                          (context as Android.App.Activity).LayoutInflater.Inflate( Resource.Layout.MessageView, null );

            retultView.FindViewById<TextView>( Resource.Id.TextView_MessageBody ).Text = viewCell.Body;
            var imageAvatar = retultView.FindViewById<ImageView>( Resource.Id.ImageView_MessageAvatar );
            HandleAvatarImage(viewCell, imageAvatar);
            var viewLayout = retultView.FindViewById<LinearLayout>(Resource.Id.Layout_MessageOuter);
            var wrapperLayout = retultView.FindViewById<LinearLayout>( Resource.Id.Layout_MessageInner );

            if ( !viewCell.IsIncoming )
            {
                wrapperLayout.SetGravity(GravityFlags.End);
                viewLayout.SetBackgroundResource( Resource.Drawable.balloon_green );
                // Invisible rather than Gone keeps the avatar's space in the layout, so the
                // bubbles line up.
                imageAvatar.Visibility = ViewStates.Invisible;
            }
            else
            {
                wrapperLayout.SetGravity(GravityFlags.Start);
                Drawable tintedDrawable = GetTintedChatBubble();
                if (tintedDrawable != null)
                {
                    viewLayout.SetBackground(tintedDrawable);
                }
                else
                {
                    viewLayout.SetBackgroundResource(Resource.Drawable.balloon_grey);
                }

                imageAvatar.Visibility = ViewStates.Visible;
            }

            return retultView;
        }

        private void HandleAvatarImage(MessageViewCell viewCell, ImageView imageAvatar)
        {
            string senderImageViewUrl = viewCell.SenderImageViewUrl;
            // ConditionalWeakTable.Add throws for a key already present, so the recycled view's
            // old URL is removed first. A null URL is stored as an empty string, so a late
            // download of the row's previous URL no longer matches it and the placeholder stays.
            ImageViewUrls.Remove( imageAvatar );
            ImageViewUrls.Add( imageAvatar, senderImageViewUrl ?? string.Empty );
            if (senderImageViewUrl == null)
            {
                imageAvatar.SetImageResource( Resource.Drawable.Icon_Placeholder );
                return;
            }

            HandleDownloadAvatarImage(senderImageViewUrl, imageAvatar);
        }

        private static bool IsShowingUrl( ImageView imageView, string url )
        {
            string currentUrl;
            // For example, a view last bound to URL B returns false for URL A, so a finished
            // download of A leaves it alone.
            return !ImageViewUrls.TryGetValue( imageView, out currentUrl ) || currentUrl == url;
        }

        private void HandleDownloadAvatarImage( string senderImageViewUrl, ImageView imageAvatar )
        {
            if ( BitmapCache.ContainsKey( senderImageViewUrl ) )
            {
                imageAvatar.SetImageBitmap( BitmapCache[senderImageViewUrl] );
            }
            else
            {
                // The first requester starts the download with an empty set, because LoadImage
                // sets that view itself. Later requesters join the set until the download
                // finishes.
                if ( ImageViewsWaitingForBitmap.ContainsKey( senderImageViewUrl ) )
                {
                    ImageViewsWaitingForBitmap[senderImageViewUrl].Add( imageAvatar );
                }
                else
                {
                    ImageViewsWaitingForBitmap[senderImageViewUrl] = new HashSet<ImageView>();
                    SetupAvatarImage( imageAvatar, senderImageViewUrl );
                }
            }
        }

        private async void SetupAvatarImage( ImageView imageAvatar, string senderImageViewUrl )
        {
            var bitmap = await LoadImage( imageAvatar, senderImageViewUrl );
            // The result is cached even when LoadImage returned null. Later requests for this URL
            // then set that null bitmap instead of downloading again.
            BitmapCache[senderImageViewUrl] = bitmap;
            if ( ImageViewsWaitingForBitmap.ContainsKey( senderImageViewUrl ) )
            {
                foreach ( ImageView imageView in ImageViewsWaitingForBitmap[senderImageViewUrl] )
                {
                    if ( IsShowingUrl( imageView, senderImageViewUrl ) )
                    {
                        imageView.SetImageBitmap( bitmap );
                    }
                }

                // The key stays with a null set. Because the bitmap was cached above, later
                // requests take the cache branch and never reach this set.
                ImageViewsWaitingForBitmap[senderImageViewUrl] = null;
            }
        }

        public Bitmap GetCroppedBitmap(Bitmap bmp)
        {
            Bitmap bitmap = bmp;

            try
            {
                // The canvas draws into the bitmap itself, which requires a mutable bitmap;
                // LoadImage decodes with InMutable for this reason.
                var recCanvas = new Canvas( bmp );
                var paint = new Paint();

                var src = new Android.Graphics.Rect(0, 0, bitmap.Width, bitmap.Height);

                // For example, a 120x80 bitmap gives radius 40. Subtracting half of the fixed 10
                // px border gives 35, centred at (60, 40).
                int outerRadius = Math.Min(bitmap.Width, bitmap.Height) / 2;
                const int borderRadius = 10;
                outerRadius -= borderRadius / 2;

                var croppingPath = new Path();
                croppingPath.AddCircle( bitmap.Width / 2, bitmap.Height / 2, outerRadius, Path.Direction.Ccw );

                recCanvas.Save();
                recCanvas.ClipPath( croppingPath );

                // Draws the bitmap onto itself through the circular clip and returns the same
                // instance. Any failure is logged and returns null.
                recCanvas.DrawBitmap( bitmap, src, src, paint );

                return bmp;
            }
            catch ( Exception e )
            {
                Log.Exception( e );
                return null;
            }
        }

        public async Task<Bitmap> LoadImage( ImageView imageview, string imageUrl )
        {
            byte[] bytes = null;

            WebClient webClient = new WebClient();

            try
            {
                bytes = await webClient.DownloadDataTaskAsync(imageUrl);
            }
            catch ( Exception exception )
            {
                Log.Exception( exception );
                return null;
            }

            Bitmap imageBitmap = null;

            if ( bytes != null && bytes.Length != 0)
            {
                var opt = new BitmapFactory.Options { InMutable = true };
                imageBitmap = BitmapFactory.DecodeByteArray( bytes, 0, bytes.Length, opt );
            }

            Bitmap croppedBitmap = GetCroppedBitmap(imageBitmap);
            // Sets the view that started the download directly, unless it was rebound to another
            // URL in the meantime. Waiting views are served by SetupAvatarImage.
            if ( IsShowingUrl( imageview, imageUrl ) )
            {
                imageview.SetImageBitmap( croppedBitmap );
            }
            return croppedBitmap;
        }
        
        private static Drawable GetTintedChatBubble()
        {
            var drawable = ( NinePatchDrawable )GetDrawable( Resource.Drawable.balloon_grey );
            if ( drawable == null )
            {
                return null;
            }

            // Uses the PrimaryAppColor application resource. SrcIn keeps the nine-patch's shape
            // and stretch areas and replaces its colour.
            var color = ( Xamarin.Forms.Color )( ( Xamarin.Forms.Application )App.Instance ).Resources[ "PrimaryAppColor" ];
            drawable.SetColorFilter( color.ToAndroid(), PorterDuff.Mode.SrcIn );

            return drawable;
        }

        private static Drawable GetDrawable( int resourceId )
        {
            Context context = Android.App.Application.Context;
            if ( Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop )
            {
                return context.Resources.GetDrawable( resourceId, context.Theme);
            }
            return context.Resources.GetDrawable(resourceId);
        }
    }
}
