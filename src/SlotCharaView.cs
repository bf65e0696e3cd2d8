/*
 * Builds a character view inside a new empty GameObject named "slot" under the given parent and
 * loads a model into it. The created view is returned through the ref parameter. The model loads
 * asynchronously; when it is done, the run flag is set on the SlotCharaAnimator type and that
 * animator is attached. ChangeChara swaps the model in place the same way.
 */
using UnityEngine;

public class SlotCharaView : MonoBehaviour
{
	CharaModelView m_charaModelView;

	public static void Instantiate(ref SlotCharaView slotCharaView, int id, int resourceId, Transform parent, bool run)
	{
		// 描画ターゲット用 - スロットのキャラには無い

		GameObject temp = null;

		GameObject slot = new GameObject();
		slot.transform.parent = parent;
		slot.transform.localPosition = new Vector3(0, 0, 0);
		slot.transform.localEulerAngles = Vector3.zero;
		slot.transform.localScale = Vector3.one;
		slot.name = "slot";

		// キャラ

		Util.GetResourceGameObject(ref temp, "Prefabs/View/Character/SlotCharaView", slot.transform, Vector3.zero);
		slotCharaView = temp.gameObject.GetComponent<SlotCharaView>();
		slotCharaView.transform.localScale = Vector3.one;
		slotCharaView.transform.localEulerAngles = Vector3.zero;

		// 変身後モデル

		Util.GetResourceObject(ref slotCharaView.m_charaModelView, "Prefabs/CharaModels/SlotCharaModel", slotCharaView.transform, Vector3.zero);
		slotCharaView.m_charaModelView.transform.localScale = Vector3.one;
		slotCharaView.m_charaModelView.transform.localEulerAngles = Vector3.zero;
		slotCharaView.m_charaModelView.InitAsync(resourceId, (instantiatedObj) =>
		{
			// SetRun is called on the type, so the value is shared by every slot view. It is set
			// before the animator is attached.
			SlotCharaAnimator.SetRun(run);
			instantiatedObj.SetAnimator<SlotCharaAnimator>();
		}, CharaModelView.ShaderKind.Albedo);
	}

	void Update()
	{

	}

	public void ChangeChara(int resourceId, bool run)
	{
		m_charaModelView.RefreshModelAsync(resourceId, (modelView) =>
		{
			// The refreshed model's rotation is reset before the animator is attached.
			modelView.transform.localEulerAngles = Vector3.zero;
			SlotCharaAnimator.SetRun(run);
			modelView.SetAnimator<SlotCharaAnimator>();
		}, CharaModelView.ShaderKind.Albedo);
	}
}
