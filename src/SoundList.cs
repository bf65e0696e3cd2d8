/*
 * Serializable data holding an array of sound entries, each naming a type (BGM or SE), a lookup
 * key, an asset path and a playback volume; the array comes from serialized data and is read
 * through Param.
 */
using System;
using UnityEngine;

#region //***************************************************
/// <summary>
/// サウンドマネージャの管理名リスト
/// </summary>
public class SoundList : DataClassBase
{
    #region //***************************************************
    /// <summary>サウンド種別</summary>
    public enum SOUND_TYPE
    {
        BGM,    // ＢＧＭ
        SE,     // 効果音
        MAX_NUM // リストの数
    }
    #endregion

    #region //***************************************************
    /// <summary>
    /// リスト用クラス
    /// </summary>
    [Serializable]
    public class InnerClass
    {
        [SerializeField]
        private SOUND_TYPE  m_SoundType;        // サウンド種別
        [SerializeField]
        private string      m_SoundKey  = "";   // サウンド識別キー名
        [SerializeField]
        private string      m_AssetPath = "";   // アセットパス
        [SerializeField]
        private float       m_Volume    = 1f;   // 再生時の音量(デフォルトは 1f)

        /// <summary>
        /// All four properties have setters, so entries can be changed at run time as well as in
        /// serialized data.
        /// </summary>
        public SOUND_TYPE SoundType {
            get { return m_SoundType; }
            set { m_SoundType = value; }
        }

        public string SoundKey {
            get { return m_SoundKey; }
            set { m_SoundKey = value; }
        }

        public string AssetPath {
            get { return m_AssetPath; }
            set { m_AssetPath = value; }
        }

        public float Volume {
            get { return m_Volume; }
            set { m_Volume = value; }
        }
    }
    #endregion

    #region //***************************************************
    [SerializeField]
    private InnerClass[]    m_Param;
    #endregion

    #region //***************************************************
    /// <summary>
    /// GET関数あるもの
    /// </summary>
    public InnerClass[] Param {
        // Returns the stored array itself, so changing its elements changes this object's data.
        get { return m_Param; }
    }
    #endregion
}
#endregion
