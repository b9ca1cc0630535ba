// Stand-in for Rg.Plugins.Popup's PopupNavigation: the stack of open popups. Pushing gives the
// popup Application.Current as its parent (so resources and the app's events reach it) and sends
// its Appearing; popping sends its Disappearing. The work is done on the main thread when
// Xamarin.Forms has one (Device.BeginInvokeOnMainThread), or at once when the caller is already
// on it or no platform services are installed. Popping an empty stack fails with
// InvalidOperationException.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static PopupNavigationImpl Instance { get; } = new PopupNavigationImpl();
    }

    public sealed class PopupNavigationImpl
    {
        readonly object gate = new object();
        readonly List<PopupPage> stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get { lock (gate) return stack.ToArray(); }
        }

        public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(() =>
        {
            if (page == null)
                throw new ArgumentNullException(nameof(page));
            lock (gate)
            {
                if (stack.Contains(page))
                    throw new InvalidOperationException("This popup page is already on the PopupStack.");
                stack.Add(page);
            }
            if (Application.Current != null)
                page.Parent = Application.Current;
            page.SendAppearing();
        });

        public Task PopAsync(bool animate = true) => OnMainThread(() =>
        {
            PopupPage top;
            lock (gate)
            {
                if (stack.Count == 0)
                    throw new InvalidOperationException("There is no popup page on the PopupStack to pop.");
                top = stack[stack.Count - 1];
                stack.RemoveAt(stack.Count - 1);
            }
            top.SendDisappearing();
        });

        static Task OnMainThread(Action action)
        {
            bool invokeRequired;
            try
            {
                invokeRequired = Device.IsInvokeRequired;
            }
            catch (InvalidOperationException)
            {
                invokeRequired = false; // Forms.Init has not installed platform services: no main thread
            }

            if (!invokeRequired)
            {
                try
                {
                    action();
                    return Task.CompletedTask;
                }
                catch (Exception e)
                {
                    return Task.FromException(e);
                }
            }

            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                    done.TrySetResult(true);
                }
                catch (Exception e)
                {
                    done.TrySetException(e);
                }
            });
            return done.Task;
        }
    }
}
