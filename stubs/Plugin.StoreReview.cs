// Stand-in for Plugin.StoreReview: there is no app store here, so the pages asked for are kept.
using System.Collections.Generic;
using Plugin.StoreReview.Abstractions;

namespace Plugin.StoreReview.Abstractions
{
    public interface IStoreReview
    {
        void OpenStoreReviewPage(string appId);
    }
}

namespace Plugin.StoreReview
{
    public class StoreReviewImplementation : IStoreReview
    {
        public List<string> OpenedPages { get; } = new List<string>();
        public void OpenStoreReviewPage(string appId) => OpenedPages.Add(appId);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();
    }
}
