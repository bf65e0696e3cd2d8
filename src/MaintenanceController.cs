/*
 * After the fade-in finishes, opens the maintenance help page in a web view popup. The popup's
 * callback switches to the Title controller, passing a SwitchControllerParam under
 * "nextControllerParam", and then closes the popup. While the popup is open, touches go to it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaintenanceController : ControllerAbstruct
{
    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

    protected override void OnLoadedFadeInFinish()
    {
        string url = "/help/maintenance";
        Singleton<WebViewPopup>.I.Open(url, Util.GetString("MAINTENANCE_POPUP_TITLE"),
            () =>
            {
                  // 渡すパラメータ達を生成
                var nextControllerParam = new CasinoApp.SwitchControllerParam(ControllerName.Title);

                // SwitchControllerの引数に、switchControllerParamをdictionaryにして渡す
                var param = new Dictionary<string, object>();
                param.Add("nextControllerParam", nextControllerParam);
                // SwitchControllerを呼ぶ
                Singleton<CasinoApp>.I.SwitchController(ControllerName.Title, param);
                Singleton<WebViewPopup>.I.Close();
            }
        );
    }

    public override void HandleTouchEvent()
    {
        // When the popup is closed, this controller ignores touches.
        if (WebViewPopup.isOpen)
        {
            Singleton<WebViewPopup>.I.HandleTouchEvent();
            return;
        }
    }
}
