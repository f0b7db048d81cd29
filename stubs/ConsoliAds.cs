// Stand-in for the ConsoliAds ad SDK: it shows no ad. It prints the place where an interstitial
// was asked for, and holds the two store pages as its settings.
public class ConsoliAds
{
    public static ConsoliAds Instance = new();
    public string rateUsURL = "https://store.example.com/rate-us";
    public string moreFunURL = "https://store.example.com/more-fun";

    public void ShowInterstitial(int sceneIndex) => Console.WriteLine("ConsoliAds: interstitial at place " + sceneIndex);
    public string RateUsURL() => rateUsURL;
    public string MoreFunURL() => moreFunURL;
}
