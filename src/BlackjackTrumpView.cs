/*
 * Displays one playing card as two planes, a front and a back, each taking its picture from a cell
 * of a shared sprite sheet through SimplePlane UVs. Init stores the card, faces it front, then
 * sets both images. Facing is done only by rotating the transform 180° about Y. A card whose suit
 * is None is turned to its back.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BlackjackTrumpView : MonoBehaviour {

	[SerializeField] Trump m_trump = null;
	public Trump trump
	{
		get { return m_trump; }
	}

	public enum Direction
	{
		Front = 0,
		Back = 1,
		Default = 0,//新規に配るカードの姿勢
	}
	[SerializeField] Direction m_direction = Direction.Default;
	public Direction direction
	{
		get { return m_direction; }
		set
		{
			m_direction = value;

			if (m_direction == Direction.Back)
			{
				// Back means a 180° turn about Y, which brings the back plane toward the viewer.
				transform.localRotation = Quaternion.Euler(0, 180, 0);
			}
			else
			{
				transform.localRotation = Quaternion.Euler(0, 0, 0);
			}
		}
	}
	
	[SerializeField] Transform m_objFront = null;
	[SerializeField] Transform m_objBack = null;

	public void Init (Trump trump) {
		m_trump = trump;

		direction = Direction.Front;
		SetFrontImage(trump);
		SetBackImage();
	}

	public void SetFrontImage(Trump trump)
	{
		m_trump = trump;
		SetImage(m_objFront, trump.suit, trump.number);

		// 新規に配るカードはJokerの姿勢
		if (trump.suit == Trump.Suit.None)
		{
			direction = Direction.Back;
		}
	}

	private void SetBackImage()
	{
		// Suit None with number 1 maps to sheet cell 52 (column 2, row 5), the back design.
		SetImage(m_objBack, Trump.Suit.None, 1);
	}
	
	public void SetImage(Transform obj, Trump.Suit suit, int number)
	{
		int s = 0;
		switch (suit)
		{
		case Trump.Suit.Club:
			s = 0;
			break;
		case Trump.Suit.Diamond:
			s = 1;
			break;
		case Trump.Suit.Heart:
			s = 2;
			break;
		case Trump.Suit.Spade:
			s = 3;
			break;
		default:
			s = 4;
			break;
		}
		
		// Cells run 13 per suit in suit order, then wrap 10 per row. Heart 5 gives s=2, n=30, h=0,
		// v=3, so u=0, vv=1-3·151/1024=571/1024, u_2=100/1024, vv_2=421/1024.
		int n = s * 13 + (number - 1);
		
		int h = n - 10 * (n / 10);
		int v = n / 10;

		// Each cell is 100×150 px on a 1024 px sheet, with a 1 px gap added per step.
		float offsetX = 1f/1024;

		float width = 100f/1024;
		float height = 150f/1024;

		float u = (width + offsetX) * h;
		float vv = 1f - (height + offsetX) * v;
        
		float u_2 = u + width;
		float vv_2 = vv - height;

		SimplePlane plane = obj.GetComponent<SimplePlane>();
		plane.SetUV(u, vv_2, u_2, vv);
	}
}
