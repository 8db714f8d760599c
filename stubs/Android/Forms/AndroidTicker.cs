// Stand-in for Xamarin.Forms' Android animation ticker (the Android display cannot run here):
// while animations run, a frame signal is posted to the main-thread loop about every 16 ms.

using System.Diagnostics;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class AndroidTicker : Ticker
    {
        static readonly System.TimeSpan s_frame = System.TimeSpan.FromMilliseconds(16);

        readonly object _lock = new object();
        readonly Stopwatch _clock = new Stopwatch();
        Timer _timer;
        long _lastFrame;

        protected override void EnableTimer()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    return;
                }

                _clock.Restart();
                _lastFrame = 0;
                // Frames come from a thread-pool timer every 16 ms rather than from the display's
                // frame callbacks, so their pace does not follow the screen's refresh rate.
                _timer = new Timer(_ => MainThread.Post(Frame), null, s_frame, s_frame);
            }
        }

        protected override void DisableTimer()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        void Frame()
        {
            int step;
            lock (_lock)
            {
                if (_timer == null)
                {
                    return;
                }

                var now = _clock.ElapsedMilliseconds;
                step = (int)(now - _lastFrame);
                _lastFrame = now;
            }

            SendSignals(step);
        }
    }
}
