/*
 * Handles string-argument callbacks: it posts a device registration token together with the native
 * version code, reads a status code from achievement JSON, refreshes the gold balance after a
 * purchase, and passes a start parameter on to CasinoApp. The token post ignores its result,
 * because both its success and failure handlers are empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class NativeReceiver : Singleton<NativeReceiver> {

    static HttpAuthSuccessCallback aks = null;
    static HTTPFailedCallback akt = null;

    protected override void Init()
    {

    }

    // Androidのみ
    public void setGCMRegistrationId(string RegistrationId)
    {
        string clientVer = NetworkNative.getNativeVersionCode().ToString();
        // Request fields go in as one flat name/value array: clientVer and its value, then
        // deviceToken and the registration id.
        Singleton<HttpAuth>.I.Post("/ajax/pushnotification/device/post", new string[]{
			"clientVer", clientVer,
			"deviceToken", RegistrationId
		}, null, new HttpAuthSuccessCallback(
			(resObject) => { }
        ), new HTTPFailedCallback(
			(errorType, errorMessage) => { }
        ));
    }

    public void onAchievementUpdated(string json)
    {
        Dictionary<string, object> obj = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		if(obj.ContainsKey("statusCode")){
			string code = obj["statusCode"] as string;
			// achievementId is read only when statusCode is "0" or "3003".
			if(code == "0" || code == "3003"){
				if(obj.ContainsKey("achievementId")){
					string achievementId = obj["achievementId"] as string;
				}
			}
		}

    }
    
    public void onRequestReceived(string dummy)
    {
    }

    public void OnCompletePurchase(string productId)
    {
        // Gold is fetched again from the server, not worked out from productId. The sound plays
        // only when the new value is higher than the current one (for example 100 to 150), and
        // SetGold runs either way.
        Singleton<NetworkManager>.I.Get("/ajax/user/gold", null, null,
            new HttpAuthSuccessCallback((res) => {
                int gold = Util.ParseInt(res, "gold");
                if (gold > Singleton<CasinoApp>.I.gold)
                {
                    Singleton<SoundManager>.I.PlaySound((int)SoundId.GET);
                }
                Singleton<CasinoApp>.I.SetGold(gold);

                DiaShopView diaShopView = FindObjectOfType(typeof(DiaShopView)) as DiaShopView;
                if (diaShopView != null)
                {
                    diaShopView.OnCompleted(productId);
                }
            }));
    }

	public void OnStartApp(string startParam)
	{
		Singleton<CasinoApp>.I.OnStart(startParam);	
	}
}
