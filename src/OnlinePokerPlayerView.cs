using System;
using UnityEngine;

/// <summary>
/// Another player's seat at a poker table: their avatar and chips, and the bet in front of them.
/// </summary>
public class OnlinePokerPlayerView : MonoBehaviour
{
	[SerializeField]
	private Transform m_otherPlayerParent;

	[SerializeField]
	private Transform m_transFukidashi;

	[SerializeField]
	private GameObject m_objBet;

	[SerializeField]
	private UILabel m_betLabel;

	private NGUIOtherPlayer m_otherPlayer;

	public NGUIOtherPlayer otherPlayer
	{
		get { return m_otherPlayer; }
	}

	public ModelThumbnailView Avatar
	{
		get { return m_otherPlayer.avatar; }
	}

	public Transform transFukidashi
	{
		get { return m_transFukidashi; }
	}

	public GameObject objBet
	{
		get { return m_objBet; }
	}

	/// <summary>Name of the seat's button, "BtnPlayer_" and the seated user's id.</summary>
	public string btnName { get; private set; }

	/// <summary>True from the seat's first bet in a hand until the table is cleared.</summary>
	public bool isPlaying { get; private set; }

	public void Init(Camera uiCamera, Transform effectParent, Func<OnlinePokerEffectType, GameObject> instantiateEffect)
	{
		Util.GetResourceObject(ref m_otherPlayer, "prefabs/casino/OtherPlayer", m_otherPlayerParent, Vector3.zero);
		m_otherPlayer.SetUiCamera(uiCamera);
	}

	public void SetPlayer(OnlinePlayer player)
	{
		m_otherPlayer.SetPlayer(player);
		SetBtnName("BtnPlayer_" + player.UserId);
	}

	private void SetBtnName(string name)
	{
		btnName = name;
		m_otherPlayer.SetButtonName(name);
	}

	public bool IsEmpty()
	{
		return m_otherPlayer.IsEmpty();
	}

	public void SetEmpty()
	{
		m_otherPlayer.SetEmpty();
		SetBtnName("BtnPlayer_0");
		Clear();
	}

	public void SetChip(long chip)
	{
		m_otherPlayer.SetChip(chip);
	}

	public void SetBet(long bet)
	{
		m_betLabel.text = Util.FormatNumber(bet);
		m_objBet.SetActive(0 < bet);
		if (0 < bet)
		{
			isPlaying = true;
		}
	}

	public void HideChipIcon()
	{
		m_objBet.SetActive(false);
	}

	public void Clear()
	{
		isPlaying = false;
		m_betLabel.text = "0";
		m_objBet.SetActive(false);
	}
}
