using UnityEngine;

/// <summary>
/// A baccarat card on the table, dealt face down and turned over.
/// </summary>
public class BaccaratTrump : TrumpViewBase
{
	[SerializeField]
	private Renderer m_front;

	[SerializeField]
	private Renderer m_back;

	public static BaccaratTrump CreateTrump(Trump trump, string otherLabel)
	{
		BaccaratTrump trumpView = null;
		Util.GetResourceObject(ref trumpView, "Prefabs/Casino/BaccaratTrump");
		trumpView.m_back.material.mainTexture = Singleton<AssetBundleManager>.I.Get<Texture2D>(otherLabel, "back");
		trumpView.SetTrump(trump);
		return trumpView;
	}

	public override void SetTrump(Trump trump)
	{
		m_Trump = trump;
		m_front.material.mainTexture = RealTrump.GetFaceTexture((RealTrump.SUIT)trump.suit, trump.number);
	}

	/// <summary>Slides the card down from above into its place under the parent.</summary>
	public void InTrump(float time, bool isImmediate)
	{
		if (isImmediate)
		{
			transform.localPosition = Vector3.zero;
			return;
		}
		transform.localPosition = Vector3.up * 1000f;
		iTweenMoveTo(Vector3.zero, time);
	}

	public void TurnTrump(Side side, bool isImmediate)
	{
		if (isImmediate)
		{
			SetSide(side);
		}
		else
		{
			Turn(side);
		}
	}
}
