using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A large, real-looking card whose peel is played by one animator per direction.
/// </summary>
public class RealTrump : MonoBehaviour
{
	/// <summary>The way the card is peeled; the server sends it as an integer.</summary>
	public enum Direction
	{
		Tate,
		Yoko,
		Naname,
	}

	/// <summary>The suits of Trump.Suit, under the same values, so a Trump.Suit casts to this.</summary>
	public enum SUIT
	{
		Spade = (int)Trump.Suit.Spade,
		Heart = (int)Trump.Suit.Heart,
		Diamond = (int)Trump.Suit.Diamond,
		Club = (int)Trump.Suit.Club,
	}

	[Serializable]
	public class TrumpSetting
	{
		public Direction direction;
		public Animator animator;
	}

	[SerializeField]
	protected List<TrumpSetting> m_TrumpSettings = new List<TrumpSetting>();

	/// <summary>The card's number drawn over the peeled face.</summary>
	[SerializeField]
	protected GameObject m_numberObject;

	protected SUIT m_suit;
	protected int m_number;

	/// <summary>Face texture of a card: one bundle a suit, the number as the asset name.</summary>
	public static Texture2D GetFaceTexture(SUIT suit, int number)
	{
		AssetBundleLabel label = AssetBundleLabel.Textures__BakaraTrump__Spade;
		switch (suit)
		{
		case SUIT.Heart:
			label = AssetBundleLabel.Textures__BakaraTrump__Heart;
			break;
		case SUIT.Diamond:
			label = AssetBundleLabel.Textures__BakaraTrump__Diamond;
			break;
		case SUIT.Club:
			label = AssetBundleLabel.Textures__BakaraTrump__Clover;
			break;
		}
		return Singleton<AssetBundleManager>.I.Get<Texture2D>(label, number.ToString());
	}

	protected void SetAnimatorSpeed(float speed)
	{
		foreach (var trumpSetting in m_TrumpSettings)
		{
			trumpSetting.animator.speed = speed;
		}
	}

	/// <summary>Puts the card's face on every direction; the back comes from otherLabel.</summary>
	public void SetParam(SUIT suit, int number, string otherLabel, bool isHideNumber)
	{
		m_suit = suit;
		m_number = number;

		var face = GetFaceTexture(suit, number);
		var back = Singleton<AssetBundleManager>.I.Get<Texture2D>(otherLabel, "back");
		foreach (var trumpSetting in m_TrumpSettings)
		{
			var renderers = trumpSetting.animator.GetComponentsInChildren<Renderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].material.mainTexture = renderers[i].name.Contains("back") ? back : face;
			}
		}

		if (m_numberObject != null)
		{
			m_numberObject.SetActive(!isHideNumber);
		}
	}

	public void ShowNumber()
	{
		if (m_numberObject != null)
		{
			m_numberObject.SetActive(true);
		}
	}
}
