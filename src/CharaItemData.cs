/*
 * Holds names of a prefab, two animations and a joint, plus a flag.
 */
using System;
using UnityEngine;

public class CharaItemData {
	public String	m_prefabName;
	public String	m_animName;
	public String	m_nextAnimName;
	public String	m_jointName;
	public Boolean	m_actionAfterDelete;
}
