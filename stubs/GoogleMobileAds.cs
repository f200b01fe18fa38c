// Stand-in for the AdMob ad service (GoogleMobileAds.Api): not rebuilt; an ad loads when asked, and is watched to its end and closed when shown.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    public class Ad
    {
        bool loaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;
        /// <summary>
        /// A load always succeeds here, so OnAdFailedToLoad is never raised, unlike AdMob, where a
        /// failed load raises it.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Destroy()
        {
            loaded = false;
            OnAdFailedToLoad = null;
            OnAdClosed = null;
        }

        public virtual void Show()
        {
            loaded = false;
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class BannerView : Ad
    {
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { }
    }

    public class RewardedAd : Ad
    {
        public event EventHandler<Reward> OnUserEarnedReward;
        public RewardedAd(string adUnitId) { }

        public override void Show()
        {
            OnUserEarnedReward?.Invoke(this, new Reward());
            base.Show();
        }
    }
}
