/*
 * Places its object at an offset from an edge or the centre of the screen area measured by
 * FlexibleScreen, whose Refresh calls this component's Refresh. The offset is given in that
 * screen's 100-unit-high space. It is converted to local units by multiplying by the screen's
 * unit.
 */
using UnityEngine;
[ExecuteInEditMode]
public class FlexibleOrigin : MonoBehaviour {

    public enum OriginX {
	    Left,
		Center,
		Right,
	}

    public enum OriginY {
	    Top,
		Center,
		Bottom,
	}

    [System.Serializable]
    public class Origin {
		public OriginX x = OriginX.Center;
		public OriginY y = OriginY.Center;
    }

    [SerializeField] public Vector2 position = Vector2.zero;
    [SerializeField] public Origin origin = new Origin();

    public void Refresh(FlexibleScreen flexibleScreen)
    {
	    AdjustPosition (flexibleScreen);
    }

    private void AdjustPosition(FlexibleScreen flexibleScreen)
    {
	    Vector3 pos = Vector3.zero;
		switch(origin.x) {
		case OriginX.Left:
			// For the Left, Right, Top and Bottom edges, a positive offset moves inward. For
			// example, with a screen x of 160, Left and position.x 10 give -70 before scaling.
			pos.x = -flexibleScreen.x / 2 + position.x;
			break;
		case OriginX.Center:
			pos.x = position.x;
			break;
		case OriginX.Right:
			pos.x = flexibleScreen.x / 2 - position.x;
			break;
		}

		switch(origin.y) {
		case OriginY.Top:
			pos.y = flexibleScreen.y / 2 - position.y;
			break;
		case OriginY.Center:
			pos.y = position.y;
			break;
		case OriginY.Bottom:
			pos.y = -flexibleScreen.y / 2 + position.y;
			break;
		}
		pos *= flexibleScreen.unit;
		// Keeps the existing depth.
		pos.z = transform.localPosition.z;
		transform.localPosition = pos;
    }
}
