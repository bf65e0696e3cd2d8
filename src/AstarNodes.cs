/*
 * Exposes the serialized marker object through a read-only property.
 */
using UnityEngine;

public class AstarNodes : MonoBehaviour 
{
    [SerializeField]
    public GameObject m_objMarker;

    public GameObject objMaker
    {
        get
        {
            return m_objMarker;
        }
    }

}
