/*
 * Video view holding a file path plus public delegate slots that are assigned from outside. Play
 * and Stop raise Playing or Stopping and then call their delegate, but only when that delegate is
 * assigned. Prepared calls its delegate the same way without raising an event, and Completed
 * raises CompletionHandler unconditionally.
 */
using System;
using Xamarin.Forms;

namespace GalneNix.Widgets
{
    public class VideoView : View
    {
        public Action StopAction;
        public Action PlayAction;
        public Action PreparedAction;

        /// <summary>
        /// Uses the generic Create overload with an empty-string default; the constructor
        /// overwrites it with the path it is given.
        /// </summary>
        public static readonly BindableProperty FileSourceProperty = BindableProperty.Create<VideoView, string>(p => p.FileSource, string.Empty);

        public event EventHandler<EventArgs> CompletionHandler;

        public event EventHandler<EventArgs> Playing;

        public event EventHandler<EventArgs> Stopping;

        public VideoView(string fileSource) 
        { 
            FileSource = fileSource; 
        } 

        public string FileSource
        { 
            get => (string)GetValue(FileSourceProperty);
            set => SetValue(FileSourceProperty, value);
        }

        public void Stop()
        {
            // With no StopAction assigned, Stopping is not raised either, and handlers of Stopping
            // and Playing receive null as their args.
            if (StopAction != null)
            {
                Stopping?.Invoke(this, null);
                StopAction();
            }
        }

        public void Play()
        {
            if (PlayAction != null)
            {
                Playing?.Invoke(this, null);
                PlayAction();
            }
        }

        public void Prepared()
        {
            if (PreparedAction != null)
            {
                PreparedAction();
            }
        }

        public void Completed()
        {
            CompletionHandler?.Invoke(this, new EventArgs());
        }
    }
}
