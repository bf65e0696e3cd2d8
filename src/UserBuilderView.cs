/*
 * Refreshes a label every frame with the user's free builders over total builders.
 */
using UnityEngine;

/// <summary>
/// ユーザー持ち棟数
/// </summary>
public class UserBuilderView : MonoBehaviour
{
	[SerializeField] UILabel m_objBuilderText;
	[SerializeField] Button m_builderButton;
	[SerializeField] GameObject m_objBuilder;

	public Button builderButton 
	{
		get {
			return m_builderButton;
		}
	}

	private void Update() {
		int iNumBuilder = Singleton<ServerDataManager>.I.user.builder;
		int iNumAdditionalBuilder = Singleton<ServerDataManager>.I.GetUsingBuilderCount();
		// Free is total minus those in use, so 3 builders with 1 busy reads 2/3.
		m_objBuilderText.text = (iNumBuilder - iNumAdditionalBuilder) + "/" + iNumBuilder;
	}
}
