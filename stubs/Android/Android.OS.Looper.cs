// Stand-in for Mono.Android's Android.OS.Looper: the main thread's message queue. Android's main thread loops over it
// forever; here the host's thread runs it by calling RunPending / RunUntil / RunFor (host entry points, not Android API).
// Handler.PostDelayed, Xamarin.Forms' BeginInvokeOnMainThread and StartTimer, and await continuations on the main
// thread (its SynchronizationContext) all post to it; delayed messages fall due in real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper : Java.Lang.Object
    {
        private static readonly Looper Main = new Looper();

        private readonly object _gate = new object();
        private readonly List<Message> _queue = new List<Message>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly LooperSynchronizationContext _context;
        private long _sequence;
        private Thread _thread;

        private Looper()
        {
            _context = new LooperSynchronizationContext(this);
        }

        public static Looper MainLooper => Main;

        // ---- host entry points ----

        // The main thread: the last one that ran the queue (or called Xamarin.Forms.Forms.Init); null before that.
        public Thread Thread => _thread;

        public bool IsCurrentThread => _thread != null && _thread == System.Threading.Thread.CurrentThread;

        public SynchronizationContext SynchronizationContext => _context;

        // If anyone listens, an exception thrown by a message is handed here and the queue goes on; otherwise it
        // propagates out of Run* (on Android it would end the app).
        public event Action<Exception> UnhandledException;

        public int PendingCount
        {
            get
            {
                lock (_gate)
                {
                    return _queue.Count;
                }
            }
        }

        // Makes the calling thread the main thread, with the queue as its SynchronizationContext.
        public void BindToCurrentThread()
        {
            _thread = System.Threading.Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(_context);
        }

        // Runs the messages that are due now (not those posted while running); returns how many ran.
        public int RunPending()
        {
            BindToCurrentThread();
            long now;
            long lastSequence;
            lock (_gate)
            {
                now = _clock.ElapsedTicks;
                lastSequence = _sequence;
            }
            var ran = 0;
            while (true)
            {
                Message next;
                lock (_gate)
                {
                    next = Next(now, lastSequence);
                    if (next == null)
                    {
                        return ran;
                    }
                    _queue.Remove(next);
                }
                Run(next);
                ran++;
            }
        }

        // Runs the queue until the condition holds (checked between batches) or the timeout passes; true if it holds.
        public bool RunUntil(Func<bool> condition, TimeSpan timeout)
        {
            var deadline = _clock.ElapsedTicks + ToTicks(timeout);
            while (true)
            {
                RunPending();
                if (condition())
                {
                    return true;
                }
                if (_clock.ElapsedTicks >= deadline)
                {
                    return false;
                }
                Wait(deadline, TimeSpan.FromMilliseconds(20));
            }
        }

        // Runs the queue for the given time, delayed messages and timers as they fall due; returns how many ran.
        public int RunFor(TimeSpan duration)
        {
            var deadline = _clock.ElapsedTicks + ToTicks(duration);
            var ran = 0;
            while (true)
            {
                ran += RunPending();
                if (_clock.ElapsedTicks >= deadline)
                {
                    return ran;
                }
                Wait(deadline, TimeSpan.FromMilliseconds(250));
            }
        }

        // Lets the given time pass at once for the queue (what a test's idleFor does on a phone's looper): the delayed
        // messages and timers waiting in it fall due that much sooner. Nothing runs until the queue is run.
        public void SkipAhead(TimeSpan span)
        {
            lock (_gate)
            {
                for (var i = 0; i < _queue.Count; i++)
                {
                    _queue[i] = new Message(_queue[i].Action, _queue[i].Due - ToTicks(span), _queue[i].Sequence);
                }
                Monitor.PulseAll(_gate);
            }
        }

        // ---- posting ----

        internal void Post(Action action, long delayMillis)
        {
            if (action == null)
            {
                return;
            }
            lock (_gate)
            {
                var due = _clock.ElapsedTicks + ToTicks(TimeSpan.FromMilliseconds(Math.Max(0, delayMillis)));
                _queue.Add(new Message(action, due, ++_sequence));
                Monitor.PulseAll(_gate);
            }
        }

        private Message Next(long now, long lastSequence)
        {
            Message best = null;
            foreach (var message in _queue)
            {
                if (message.Due <= now && message.Sequence <= lastSequence && (best == null || message.Due < best.Due || (message.Due == best.Due && message.Sequence < best.Sequence)))
                {
                    best = message;
                }
            }
            return best;
        }

        // Sleeps until the next message falls due, one is posted, the deadline passes, or at most maxWait.
        private void Wait(long deadline, TimeSpan maxWait)
        {
            lock (_gate)
            {
                var until = Math.Min(deadline, _clock.ElapsedTicks + ToTicks(maxWait));
                foreach (var message in _queue)
                {
                    until = Math.Min(until, message.Due);
                }
                var ticks = until - _clock.ElapsedTicks;
                if (ticks > 0)
                {
                    Monitor.Wait(_gate, TimeSpan.FromSeconds((double)ticks / Stopwatch.Frequency));
                }
            }
        }

        private void Run(Message message)
        {
            try
            {
                message.Action();
            }
            catch (Exception exception)
            {
                var handler = UnhandledException;
                if (handler == null)
                {
                    throw;
                }
                handler(exception);
            }
        }

        private static long ToTicks(TimeSpan span) => (long)(span.TotalSeconds * Stopwatch.Frequency);

        private sealed class Message
        {
            internal Message(Action action, long due, long sequence)
            {
                Action = action;
                Due = due;
                Sequence = sequence;
            }

            internal Action Action { get; }

            internal long Due { get; }

            internal long Sequence { get; }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            internal LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state), 0);

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                Exception failure = null;
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        catch (Exception exception)
                        {
                            failure = exception;
                        }
                        finally
                        {
                            done.Set();
                        }
                    }, 0);
                    done.Wait();
                }
                if (failure != null)
                {
                    throw new InvalidOperationException("a message sent to the main thread failed", failure);
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
