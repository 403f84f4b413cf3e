using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaZa.Views;
using Xamarin.Forms;

namespace CyvaZa.Services
{
    internal sealed class LoadingPageService : ILodingPageService
    {
        private LoadingPage _page;
        /// <summary>
        /// Tail of a queue of navigation steps. Each step waits for the one before, so pushes and
        /// pops never overlap.
        /// </summary>
        private Task _work = Task.CompletedTask;

        public bool IsLoading { get; private set; }

        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public LoadingPageService() => Application.Current.ModalPopped += OnModalPopped;

        // A page that closes itself while the overlay covers it closes beneath the overlay.
        private void OnModalPopped(object sender, ModalPoppedEventArgs e)
        {
            // Ignores pops of other pages, pops after a hide request, and an empty modal stack.
            if (e.Modal != _page || !IsLoading || Navigation.ModalStack.Count == 0) return;
            Run(async () =>
            {
                await Navigation.PopModalAsync(false);
                // Checked again after the await, because a hide may have been requested in the
                // meantime.
                if (IsLoading) await Navigation.PushModalAsync(_page, false);
            });
        }

        public void ShowLoadingPage()
        {
            if (IsLoading) return;
            IsLoading = true;
            // The overlay page is created once and reused on every show.
            Run(() => Navigation.PushModalAsync(_page ?? (_page = new LoadingPage()), false));
        }

        public void HideLoadingPage()
        {
            if (!IsLoading) return;
            // Cleared before the queued removal runs, so a show in between queues a fresh push.
            IsLoading = false;
            Run(RemovePageAsync);
        }

        private async Task RemovePageAsync()
        {
            if (!Navigation.ModalStack.Contains(_page)) return;

            // Pages pushed over the overlay while it was shown are put back after it is removed.
            var above = new Stack<Page>();
            while (Navigation.ModalStack.Last() != _page)
                above.Push(await Navigation.PopModalAsync(false));
            await Navigation.PopModalAsync(false);
            while (above.Count > 0)
                await Navigation.PushModalAsync(above.Pop(), false);
        }

        private void Run(Func<Task> step)
        {
            // Chaining happens on the main thread, so _work is read and written only there.
            Device.BeginInvokeOnMainThread(() => _work = Then(_work, step));
        }

        private static async Task Then(Task previous, Func<Task> step)
        {
            // If an earlier step faulted, this await throws and every later step is skipped.
            await previous;
            await step();
        }
    }
}
