/*
 * Requests no background music and, on each update, switches to the Resort controller whenever the
 * tutorial manager reports it is not opened.
 */
using UnityEngine;

public class OpeningController : ControllerAbstruct {
	public OpeningController (){
	}

    protected override BgmId GetMainBgmId()
    {
        return BgmId.None;
    }

	protected override void OnLoaded(object param)
	{
		base.OnLoaded (param);
	}

	protected override void OnUpdate(){
		base.OnUpdate ();

		if (!Singleton<TutorialManager>.I.IsOpened()) {
			Singleton<CasinoApp>.I.SwitchController(ControllerName.Resort, null, null, 0.6f, false, false);
		}
	}
}
