/*
 * Plays one-shot effects. A serialized list maps each Effect value to a prefab path under
 * Resources/Prefabs/Effect, and Play instantiates that prefab at a position with the prefab's own
 * rotation and destroys it after five seconds.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EffectInfo
{
    [SerializeField]
    Effect m_effect;
    public Effect effect { get { return m_effect; } }

    [SerializeField]
    string m_path;
    public string path { get { return m_path; } }
}

public class EffectManager : Singleton<EffectManager>
{
    const string ResourceFilePath = "Prefabs/Effect/";

    [SerializeField]
    List<EffectInfo> m_effectInfos = new List<EffectInfo>();

    Dictionary<Effect, EffectInfo> m_effectInfoMap = new Dictionary<Effect, EffectInfo>();

    protected override void Init()
    {
        foreach (var info in m_effectInfos)
        {
            // A later list entry for the same Effect overwrites an earlier one.
            m_effectInfoMap[info.effect] = info;
        }
    }

    public void Play(Effect effect, Vector3 pos)
    {
        // Effects missing from the map fall back to the ThrowUpChip prefab.
        var path = "ThrowUpChip";
        if (m_effectInfoMap.ContainsKey(effect))
        {
            path = m_effectInfoMap[effect].path;
        }
        var prefab = (GameObject)Resources.Load(ResourceFilePath + path);
        var obj = (GameObject)Instantiate(prefab, pos, prefab.transform.rotation);
        Destroy(obj, 5.0f);
    }
}
