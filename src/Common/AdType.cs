// The kinds of ad the game shows; each names its line in Resources/AdIds.txt.
public enum AdType { Admob_BannerId, Admob_InterstitialId, Vungle, Crosspromotion }
