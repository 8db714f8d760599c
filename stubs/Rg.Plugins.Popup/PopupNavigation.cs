// Stand-in for the Rg.Plugins.Popup package (not served by the NuGet registry here):
// a process-wide popup stack. Push parents the page to the running Application so its
// bindings and resources resolve and sends it Appearing; Pop sends Disappearing and
// detaches it. Pushed/Popped let a screen program redraw.

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        private static readonly IPopupNavigation instance = new PopupNavigationImpl();

        public static IPopupNavigation Instance
        {
            get { return instance; }
        }
    }

    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly object gate = new object();
        private readonly List<PopupPage> stack = new List<PopupPage>();

        public event EventHandler<PopupNavigationEventArgs> Pushed;

        public event EventHandler<PopupNavigationEventArgs> Popped;

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (gate)
                {
                    return stack.ToArray();
                }
            }
        }

        /// <summary>
        /// The returned task is already complete and nothing is animated. The animate flag only
        /// travels in the event arguments, while the real plugin plays the page's animation before
        /// its task finishes.
        /// </summary>
        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (gate)
            {
                if (stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has already been pushed.");
                }

                stack.Add(page);
            }

            Application app = Application.Current;
            if (app != null && page.Parent == null)
            {
                page.Parent = app;
            }

            page.SendAppearing();
            Pushed?.Invoke(this, new PopupNavigationEventArgs(page, animate));
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            PopupPage page;
            lock (gate)
            {
                if (stack.Count == 0)
                {
                    throw new InvalidOperationException("No popup to pop: the popup stack is empty.");
                }

                page = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }

            Remove(page, animate);
            return Task.CompletedTask;
        }

        public Task PopAllAsync(bool animate = true)
        {
            PopupPage[] pages;
            lock (gate)
            {
                pages = stack.ToArray();
                stack.Clear();
            }

            for (int i = pages.Length - 1; i >= 0; i--)
            {
                Remove(pages[i], animate);
            }

            return Task.CompletedTask;
        }

        private void Remove(PopupPage page, bool animate)
        {
            page.SendDisappearing();
            if (page.Parent is Application)
            {
                page.Parent = null;
            }

            Popped?.Invoke(this, new PopupNavigationEventArgs(page, animate));
        }
    }
}
