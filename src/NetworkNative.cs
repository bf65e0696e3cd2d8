/*
 * Answers device queries from within Unity. The version comes from Application.version, and a
 * device id is generated once and kept in PlayerPrefs. The account list is built from that id.
 */
using UnityEngine;

/// <summary>
/// Device and network queries of the native layer. There is no device here: the answers are those of a plain networked device.
/// </summary>
public static class NetworkNative
{
    private const string UniqueDeviceIdKey = "NetworkNative.uniqueDeviceId";

    public static string getNativeVersionName()
    {
        return Application.version;
    }

    public static int getNativeVersionCode()
    {
        int code;
        // Dots are removed and the rest is parsed, so "1.2.3" gives 123; when the rest is not an
        // int, TryParse leaves the code at 0.
        int.TryParse(Application.version.Replace(".", string.Empty), out code);
        return code;
    }

    public static string getUniqueDeviceId()
    {
        // The first call stores a new GUID as 32 hex digits, and Save writes it at once, so later
        // calls and later runs return the same id until the preferences are cleared.
        if (!PlayerPrefs.HasKey(UniqueDeviceIdKey))
        {
            PlayerPrefs.SetString(UniqueDeviceIdKey, System.Guid.NewGuid().ToString("N"));
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetString(UniqueDeviceIdKey);
    }

    public static bool isNetworkConnected()
    {
        return true;
    }

    public static UserFromAttributeData GetInstallReferrer()
    {
        return null;
    }

    public static GoogleAccountsModel getGoogleAccounts()
    {
        // The device's one account, named after the device
        GoogleAccountModel account = new GoogleAccountModel { name = "player-" + getUniqueDeviceId().Substring(0, 8) + "@example.com", key = getUniqueDeviceId() };
        return new GoogleAccountsModel { googleAccounts = new System.Collections.Generic.List<GoogleAccountModel> { account }, deviceId = getUniqueDeviceId() };
    }

    public static void CheckReferrerSendToAppBrowser()
    {
    }

    public static void createRegistrationId()
    {
    }

    public static void setSidToken(string sidToken)
    {
    }

    public static void setHost()
    {
    }

    public static void goReview()
    {
        Debug.Log("NetworkNative.goReview");
    }

    public static void goGooglePlayMyself()
    {
        Debug.Log("NetworkNative.goGooglePlayMyself");
    }
}
