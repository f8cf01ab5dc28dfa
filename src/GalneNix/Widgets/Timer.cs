using System;
using System.Threading;

namespace GalneNix.Widgets
{
	/// <summary>
	/// One-shot timer for the UI: Start arms it, and once the interval has passed without a Stop
	/// or a new Start, Elapsed is raised once on the UI thread. Start on an armed timer restarts
	/// the interval, so it also serves as a debounce.
	/// </summary>
	public class Timer
	{
		private readonly object _lock = new object();
		private readonly TimeSpan _interval;
		private System.Threading.Timer _timer;
		/// <summary>
		/// Counts the Start and Stop calls; a tick that belongs to an older count is dropped, so a
		/// Stop wins over a tick already on its way to the UI thread.
		/// </summary>
		private int _generation;

		public event EventHandler Elapsed;

		public Timer(double intervalInMilliseconds)
		{
			_interval = TimeSpan.FromMilliseconds(Math.Max(0d, intervalInMilliseconds));
		}

		public double IntervalInMilliseconds => _interval.TotalMilliseconds;

		public bool IsRunning { get; private set; }

		public void Start()
		{
			lock (_lock)
			{
				StopTimer();
				var generation = ++_generation;
				IsRunning = true;
				_timer = new System.Threading.Timer(_ => OnTick(generation), null, _interval, Timeout.InfiniteTimeSpan);
			}
		}

		public void Stop()
		{
			lock (_lock)
			{
				StopTimer();
				_generation++;
				IsRunning = false;
			}
		}

		private void StopTimer()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}

		private void OnTick(int generation)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				lock (_lock)
				{
					if (generation != _generation)
					{
						return;
					}
					StopTimer();
					IsRunning = false;
				}
				Elapsed?.Invoke(this, EventArgs.Empty);
			});
		}
	}
}
