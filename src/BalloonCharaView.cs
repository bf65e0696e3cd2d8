/*
 * Spawns a balloon character that drifts back and forth. Instantiate builds an empty "balloon"
 * holder under the given parent, loads the balloon view prefab into it and a character model under
 * that view, then picks a random character id and loads that model asynchronously with a balloon
 * animator. Each frame, Update moves the view along local x and reverses at the range edge, while
 * RefreshRotation turns it to face its travel direction.
 */
using UnityEngine;

public class BalloonCharaView : MonoBehaviour
{
	[SerializeField]
	private float m_speed;

	[SerializeField]
	private float m_moveRange = 50;

	[SerializeField]
	static Vector3 m_balloonScale = new Vector3(1f, 1f, 1f);

	private CharaModelView m_charaModelView;

	private float m_halfMoveRange = 50;

	private bool m_tap;

	public static void Instantiate(ref GameObject balloonViewObj, int id, Transform parent)
	{
		balloonViewObj = null;

		GameObject parentObj = new GameObject ();
		parentObj.transform.parent = parent;
		parentObj.transform.localPosition = new Vector3 (0f, 0f, 0f);
		parentObj.transform.localEulerAngles = Vector3.zero;
		parentObj.transform.localScale = Vector3.one;
		parentObj.name = "balloon";

		Util.GetResourceGameObject(ref balloonViewObj, "Prefabs/View/Character/BalloonCharaView", parentObj.transform, Vector3.zero);

		BalloonCharaView balloonView = balloonViewObj.gameObject.GetComponent<BalloonCharaView>();
		balloonView.transform.localScale = Vector3.one;
		balloonView.transform.localEulerAngles = Vector3.zero;
		balloonView.RefreshRotation ();

		Util.GetResourceObject<CharaModelView>(ref balloonView.m_charaModelView, "Prefabs/CharaModels/BalloonCharaModel", balloonView.transform, Vector3.zero);
		balloonView.m_charaModelView.transform.localScale = m_balloonScale;
		balloonView.m_charaModelView.transform.localEulerAngles = Vector3.zero;

		// Candidates are the resort character ids plus the model id of each acquired avatar that
		// no resort entry contains as a substring; with no candidates the id falls back to
		// 1010101, and each chosen entry must parse as an int.
		var resortList = Util.GetResortCharaList();
		var allResortList = Util.GetResortCharaList();
		var avatarList = Singleton<ServerDataManager>.I.userAvatars;
		foreach (var item in avatarList) 
		{
			if(!item.isAcquired){continue;}
			int avartaModelId = Singleton<ServerDataManager>.I.GetAvatarModelId(item.avatarId);
			string modelId = avartaModelId.ToString();
			if (allResortList.Find(x => x.Contains(modelId)) == null) 
			{
				resortList.Add (modelId);
			}
		}

		//ランダムでバルーンのキャラを抽出
		int charaId = resortList.Count > 0 ? int.Parse(resortList[Random.Range(0, resortList.Count)]) : 1010101;

		balloonView.m_charaModelView.InitAsync(charaId, (CharaModelView instantiatedObj) =>
		{
			instantiatedObj.SetAnimator<BalloonCharaAnimator>();
		},
			CharaModelView.ShaderKind.Albedo,
			-1,
			PosType.TAIL,
			false);
	}

	public void RefreshRotation()
	{
		// Zero speed takes the else branch, so a stopped balloon faces 180 degrees.
		if (m_speed > 0) {
			this.transform.localRotation = Quaternion.Euler (Vector3.zero);
		} else {
			this.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
		}
	}

	private void Update()
	{
		Vector3 pos = this.transform.localPosition;
		pos.x += Time.deltaTime * m_speed;
		
		// Example: half range 50, x 49, speed 10 and a 0.2s frame give x 51, so speed becomes -10,
		// x clamps to 50 and the view turns 180 degrees.
		if (Mathf.Abs (pos.x) >= m_halfMoveRange) 
		{
			m_speed *= -1f;
			pos.x = Mathf.Min (Mathf.Max (-m_halfMoveRange, pos.x), m_halfMoveRange);
			RefreshRotation ();
		}
		
		this.transform.localPosition = pos;
	}
}
