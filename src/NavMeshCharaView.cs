using UnityEngine;

/// <summary>
/// A casino character that walks the floor on the navigation mesh, as the resort's characters do,
/// with its casino skill icon beside its name and the buzz effect of a star avatar.
/// </summary>
public class NavMeshCharaView : NavMeshAgentView, CharaViewInterface
{
	private GameObject m_zawaEffect;

	public void SetZawaEffect(int charaResourceId, Transform parent, bool ui = false)
	{
		Avatar avatar = Singleton<ServerDataManager>.I.GetAvatarByModelId(charaResourceId);
		if (avatar == null || !avatar.zawa)
		{
			if (m_zawaEffect != null)
			{
				Destroy(m_zawaEffect);
				m_zawaEffect = null;
			}
			return;
		}
		Singleton<ResourceManager>.I.LoadAsync<GameObject>(AssetBundleLabel.Effects__Chara.ToString(), "ZawaEffect",
			delegate(GameObject instantiateObject) {
				if (m_zawaEffect == null && parent != null)
				{
					m_zawaEffect = (GameObject)Instantiate(instantiateObject);
					m_zawaEffect.transform.parent = parent;
					m_zawaEffect.transform.localPosition = Vector3.zero;
				}
			},
			null, null, true, PosType.TAIL, true);
	}

	public void SetSkillIcon(CasinoSkill casinoSkill, CasinoUI2DSprite skillIcon, UILabel nameText, float spriteSize)
	{
		CharaViewAbstract.ShowSkillIcon(casinoSkill, skillIcon, nameText, spriteSize);
	}
}
