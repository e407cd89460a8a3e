// A plain stand-in for the App Store's billing service, written for this project; the service is
// not rebuilt here. It answers unpaid: the upgrade is neither bought nor restored. Only a test's
// own call can set it paid.
public static class StoreKit
{
    internal static bool paid;

    /// <summary>Asks the store to buy the upgrade; true when it is paid for.</summary>
    public static bool Buy() => paid;

    /// <summary>Asks the store to restore an upgrade bought before; true when it is paid for.</summary>
    public static bool Restore() => paid;
}
