// Stand-in for the Android main looper's synchronization context (the Android OS cannot run
// here): posts continuations to the main-thread loop and counts pending async void work.

using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    sealed class MainThreadSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state)
        {
            MainThread.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            MainThread.Run(() => d(state));
        }

        public override void OperationStarted()
        {
            MainThread.OperationStarted();
        }

        public override void OperationCompleted()
        {
            MainThread.OperationCompleted();
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
