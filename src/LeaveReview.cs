/*
 * Asks the store review plugin for a review prompt; showReview is async void, so callers cannot
 * await it.
 */
using Plugin.StoreReview;
using System;
namespace WelteRix.src
{
    public class LeaveReview
    {
        public async void showReview() {
            await CrossStoreReview.Current.RequestReview(false);
        }

    }
}
