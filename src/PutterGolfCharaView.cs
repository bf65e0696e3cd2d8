using UnityEngine;

/// <summary>
/// A putter golf player's character, playing the motion of each stage of a shot.
/// </summary>
public class PutterGolfCharaView : MonoBehaviour
{
	CharaModelView m_charaModelView;

	/// <summary>
	/// The view sits under a new object named "chara" under parent, which is returned; the view
	/// goes out through the ref parameter.
	/// </summary>
	public static GameObject Instantiate(ref PutterGolfCharaView charaView, Transform parent, Vector3 localPosition)
	{
		GameObject temp = null;

		GameObject chara = new GameObject();
		chara.transform.parent = parent;
		chara.transform.localPosition = localPosition;
		chara.transform.localEulerAngles = Vector3.zero;
		chara.transform.localScale = Vector3.one;
		chara.name = "chara";

		Util.GetResourceGameObject(ref temp, "Prefabs/View/Character/PutterGolfCharaView", chara.transform, Vector3.zero);
		charaView = temp.GetComponent<PutterGolfCharaView>();
		charaView.transform.localScale = Vector3.one;
		charaView.transform.localEulerAngles = Vector3.zero;
		return chara;
	}

	public void Init(int avatarId)
	{
		Util.GetResourceObject(ref m_charaModelView, "Prefabs/CharaModels/CasinoCharaModel", transform, Vector3.zero);
		m_charaModelView.transform.localScale = Vector3.one;
		m_charaModelView.transform.localEulerAngles = Vector3.zero;
		m_charaModelView.InitAsync(avatarId, (instantiatedObj) =>
		{
			instantiatedObj.SetAnimator<PutterGolfCharaAnimator>();
			Wait();
		}, CharaModelView.ShaderKind.Albedo);
	}

	private PutterGolfCharaAnimator animator
	{
		get { return m_charaModelView != null ? m_charaModelView.GetAnimator<PutterGolfCharaAnimator>() : null; }
	}

	public void Wait()
	{
		if (animator != null) animator.Wait();
	}

	public void Move()
	{
		if (animator != null) animator.Move();
	}

	public void Swing()
	{
		if (animator != null) animator.Swing();
	}

	public void Success()
	{
		if (animator != null) animator.Success();
	}

	public void Failure()
	{
		if (animator != null) animator.Failure();
	}

	public void Failure2()
	{
		if (animator != null) animator.Failure2();
	}
}
