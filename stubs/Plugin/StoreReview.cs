// Stand-in for Plugin.StoreReview: the store's review dialog is not shown; each request is printed and kept for
// tests.
using System.Collections.Generic;
using System.Threading.Tasks;
using Host;

namespace Plugin.StoreReview
{
    public static class CrossStoreReview
    {
        public static StoreReviewImplementation Current { get; } = new StoreReviewImplementation();
    }

    public class StoreReviewImplementation
    {
        /// <summary>
        /// The testMode of each request, in order.
        /// </summary>
        public List<bool> Requests { get; } = new List<bool>();

        public Task RequestReview(bool testMode)
        {
            Requests.Add(testMode);
            Phone.Print("store review: requested" + (testMode ? " (test mode)" : ""));
            return Task.CompletedTask;
        }
    }
}
