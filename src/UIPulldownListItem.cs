/*
 * One row of a pulldown list: it shows a string and names its Button so that UIPulldownList can
 * map a click back to the row's index.
 */
using UnityEngine;

public class UIPulldownListItem : MonoBehaviour
{
	/// <summary> プルダウン子アイテムが表示するテキスト </summary>
	[SerializeField]
	private UILabel m_text;
	[SerializeField]
	private Camera m_cam;
	
	public void Init(Camera camera) {
		m_cam = camera;
	}

	/// <summary> 子アイテムテキスト配布メソッド </summary>
    public void SetTextData(int id, string text)
	{
		m_text.text = text;
		var button = GetComponent<Button>();
		if (button != null) {
            button.SetBtnName(string.Format("Pulldown_{0}", id));
		}
	}

	/// <summary> プルダウン子アイテム取得メソッド</summary>
	/// <remarks>
	/// 子アイテムのサイズと間隔を計算して返す。Labelプロパティのサイズを取得し間隔を＋して返す。
	/// </remarks>
    public float GetHeight()
    {
        // Adds 22 units of spacing to the label height, so a 20-high label yields 42.
        float height = m_text.height + 22;
        return height;
    }
}
