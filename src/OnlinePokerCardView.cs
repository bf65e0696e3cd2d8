/*
 * Shows one playing card: a face-down image, or a face built from suit and number prefabs, plus
 * hold and check overlays. SetCardImage builds the face, and ShadowImage dims it afterwards.
 */
using UnityEngine;

public class OnlinePokerCardView : MonoBehaviour
{
	[SerializeField]
	private GameObject m_imageReverse;
	[SerializeField]
	private GameObject m_imageHold;
	[SerializeField]
	private Transform m_parentSuit;
	[SerializeField]
	private Transform m_parentNumber;
	[SerializeField]
	private GameObject m_imageCheck;

    private SpriteRenderer m_spriteCard;
    private SpriteRenderer m_spriteSuit;

	public void CardInit()
	{
		m_imageReverse.SetActive(true);
		m_imageHold.SetActive(false);
		m_imageCheck.SetActive(false);
        m_spriteCard = null;
	}

	/// <summary>
	/// The first character is the suit and the second is one hex digit. For example, "XB" parses B
	/// as 11 and loads "number_11". Suit "J" loads the joker alone, and m_spriteCard stays null.
	/// </summary>
	public void SetCardImage(string trump)
	{
		var suit = trump.Substring(0, 1);
		var num = int.Parse(trump.Substring(1, 1), System.Globalization.NumberStyles.HexNumber);

		if (suit != "J")
		{
			var suitPrefab = Instantiate(Resources.Load("Prefabs/CardImage/suit_" + suit)) as GameObject;
			suitPrefab.transform.parent = m_parentSuit;
			suitPrefab.transform.localPosition = Vector3.zero;
			suitPrefab.transform.localScale = Vector3.one;
            m_spriteSuit = suitPrefab.transform.GetComponent<SpriteRenderer>();

			var numberPrefab = Instantiate(Resources.Load("Prefabs/CardImage/number_" + string.Format("{0:D2}", num))) as GameObject;
			numberPrefab.transform.parent = m_parentNumber;
			numberPrefab.transform.localPosition = Vector3.zero;
			numberPrefab.transform.localScale = Vector3.one;
            m_spriteCard = numberPrefab.transform.GetComponent<SpriteRenderer>();
		}
		else
		{
			var jokerPrefab = Instantiate(Resources.Load("Prefabs/CardImage/joker")) as GameObject;
			jokerPrefab.transform.parent = m_parentSuit;
			jokerPrefab.transform.localPosition = Vector3.zero;
			jokerPrefab.transform.localScale = Vector3.one;
		}

		m_imageReverse.SetActive(false);
	}

	public void ChangeHold()
	{
		if (m_imageHold.activeSelf)
		{
			m_imageHold.SetActive(false);
		}
		else
		{
			m_imageHold.SetActive(true);
		}
	}

	public void ClearHold()
	{
		m_imageHold.SetActive(false);
	}

	public void SetButtonName(string name)
	{
		transform.GetComponent<Button>().SetBtnName(name);
	}

	public void CheckImage()
	{
		m_imageCheck.SetActive(true);
	}

    /// <summary>
    /// Does nothing for jokers, or after CardInit until a new face is set, because m_spriteCard is
    /// null then.
    /// </summary>
    public void ShadowImage()
    {
        if (m_spriteCard != null)
        {
            m_spriteCard.color = new Color(0.7f, 0.7f, 0.7f);
            m_spriteSuit.color = new Color(0.7f, 0.7f, 0.7f);
        }
    }

	public bool isCheck()
	{
		return m_imageCheck.activeSelf;
	}
}
