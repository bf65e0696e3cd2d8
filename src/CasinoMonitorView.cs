/*
 * Drives an in-world casino monitor that cycles a set of textures once a second and also acts as a
 * button. Create loads the view prefab and calls Init. Init instantiates the monitor model from
 * the asset bundle, loads set 0, picks a random starting frame, starts the cycle and hides the
 * monitor. Show toggles visibility and the collider, reloads textures when the set number or
 * ranking mode changes, and renames the button. textureChange reads m_textureList and m_idx, which
 * setTextureList and Show replace.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CasinoMonitorView : MonoBehaviour {
    public GameObject m_monitor;

    /// <summary>
    /// Frame textures are keyed from 1. Because entries are added with Add, the dictionary must be
    /// empty before each load; Show ensures this by clearing it, and Init runs on a new one.
    /// </summary>
    public Dictionary<int, Texture> m_textureList = new Dictionary<int, Texture>();
    int m_idx = 0;
    /// <summary>
    /// Holds the running cycle coroutine, since each step stores its successor here, so Show can
    /// stop the current one.
    /// </summary>
    IEnumerator m_textureChange = null;
    int m_no = 0;
    bool m_winRanking = false;
    /// <summary>
    /// Frame counts per set number; set numbers outside this table load nothing.
    /// </summary>
    private int[] textureTableNum = { 3, 4, 4, 4 };
    private string[] m_btnTable = { "BtnMachineRoulette", "BtnMachinePoker", "BtnMachineSlot", "BtnMachineBakara", "BtnMachineReversi", "BtnMachineGolf", "BtnMachineBlackjack", "BtnMachineTexasHoldEm", "BtnMachineFiveReels", "BtnMachineDaifugo" };

    // Use this for initialization
    void Start() {
        gameObject.layer = GameObjectLayer.UI3D;
    }

    // Update is called once per frame
    void Update() {
    }

    public static void Create(ref GameObject obj, Transform parent) {
        Util.GetResourceGameObject(ref obj, "Prefabs/View/Casino/CasinoMonitorView", parent);

        CasinoMonitorView casinoMonitorView = obj.GetComponent<CasinoMonitorView>();
        if (casinoMonitorView != null) {
            casinoMonitorView.Init();
        }
    }

    public void Init() {
        GameObject prefab = Singleton<AssetBundleManager>.I.Get<GameObject>(AssetBundleLabel.CasinoModels__MonitorV2, "Monitor");
        // Without the monitor prefab Init stops, leaving no monitor, no textures and no cycle.
        if (prefab == null) {
            return;
        }
        Util.InstantiateGameObject(ref m_monitor, prefab, transform, Vector3.zero, false);
        Util.RefreshShader(m_monitor);
        m_monitor.transform.localEulerAngles = Vector3.zero;
        setTextureList(0, false);
        m_idx = UnityEngine.Random.Range(0, m_textureList.Count);
        m_textureChange = textureChange();
        StartCoroutine(m_textureChange);

        // Set 0 without ranking is already loaded, so this call only hides the monitor and names
        // the button.
        Show(false, OnlineGame.Type.Roulette, 0, false);
    }

    void setTextureList(int no, bool winRanking) {
        m_no = no;
        m_winRanking = winRanking;
        // For a set number at or past the table length, the list stays empty and the cycle shows
        // no frames.
        if (no < textureTableNum.Length) {
            if (winRanking == false) {
                //ナンバー
                for (int i = 1; i <= textureTableNum[no]; i++) {
                    // Frame names join the set number, "00" and the frame index, so set 2 frame 3
                    // is moni_2003; frames not yet loaded are skipped, leaving gaps in the keys.
                    string name = "moni_" + m_no.ToString() + "00" + i.ToString();
                    if (Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__MonitorV2.ToString(), name)) {
                        Texture tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__MonitorV2, name);
                        // A null texture ends the whole load early and skips the base texture as
                        // well.
                        if (tex == null) {
                            return;
                        }
                        m_textureList.Add(i, tex);
                    }
                }
                //ベース
                int m_no2 = m_no;
                // Set 0 uses the base texture of set 1.
                if (m_no2 == 0) {
                    m_no2 = 1;
                }
                string name2 = "casino_monitor_" + m_no2.ToString();
                if (Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__MonitorV2.ToString(), name2)) {
                    Texture tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__MonitorV2, name2);
                    if (tex == null) {
                        return;
                    }
                    foreach (Renderer r in m_monitor.GetComponentsInChildren<Renderer>(true)) {
                        // Base renderers are found by the name of their current texture, which is
                        // still a casino_monitor_ name after a swap, so later set changes match
                        // them again.
                        if (r.material.mainTexture.name.Contains("casino_monitor_")) {
                            r.material.mainTexture = tex;
                        }
                    }
                }
            } else {
                //ランキング
                for (int i = 1; i <= 4; i++) {
                    // Ranking mode always uses four frames and base texture 2, whatever the set
                    // number.
                    string name = "casino_gp_moni_00" + i.ToString();
                    if (Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__MonitorV2.ToString(), name)) {
                        Texture tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__MonitorV2, name);
                        if (tex == null) {
                            return;
                        }
                        m_textureList.Add(i, tex);
                    }
                }
                //ベース
                int rankingNo = 2;
                string name2 = "casino_monitor_" + rankingNo.ToString();
                if (Singleton<AssetBundleManager>.I.IsLoaded<Texture>(AssetBundleLabel.CasinoModels__MonitorV2.ToString(), name2)) {
                    Texture tex = Singleton<AssetBundleManager>.I.Get<Texture>(AssetBundleLabel.CasinoModels__MonitorV2, name2);
                    if (tex == null) {
                        return;
                    }
                    foreach (Renderer r in m_monitor.GetComponentsInChildren<Renderer>(true)) {
                        if (r.material.mainTexture.name.Contains("casino_monitor_")) {
                            r.material.mainTexture = tex;
                        }
                    }
                }
            }
        }
    }

    public void Show(bool show, OnlineGame.Type type, int no, bool winRanking) {
        m_monitor.gameObject.SetActive(show);
        collider.enabled = show;
        // Textures reload only when the set or ranking mode changes and a cycle is running.
        if (no != m_no || winRanking != m_winRanking) {
            if (m_textureChange != null) {
                StopCoroutine(m_textureChange);
                m_textureChange = null;
                m_textureList.Clear();
                setTextureList(no, winRanking);
                // Picks a new random starting frame, e.g. 0 to 3 for four textures.
                m_idx = UnityEngine.Random.Range(0, m_textureList.Count);
                m_textureChange = textureChange();
                StartCoroutine(m_textureChange);
            }
        }

        Button b = m_monitor.GetOrAddComponent<Button>();
        // The button name is the table entry at the type's value minus one, plus the set number,
        // so a type valued 3 with set 1 gives BtnMachineSlot_1.
        b.SetBtnName(m_btnTable[(int)type - 1] + "_" + no.ToString());
        m_monitor.gameObject.layer = GameObjectLayer.UI3D;
    }

    IEnumerator textureChange() {
        if (m_textureList.Count > 0) {
            // m_idx is a zero-based position among the keys in ascending order; the keys start at 1
            // and may have gaps.
            Texture texture = m_textureList.OrderBy(kv => kv.Key).ElementAt(m_idx).Value;
            foreach (Renderer r in m_monitor.GetComponentsInChildren<Renderer>(true)) {
                // Frame renderers are matched by a texture name containing moni_, which every
                // frame name keeps and the casino_monitor_ base names lack.
                if (r != null && r.material != null && r.material.mainTexture != null && r.material.mainTexture.name.Contains("moni_")) {
                    r.material.mainTexture = texture;
                }
            }
            // The index wraps, so with three textures it runs 0, 1, 2, 0.
            m_idx++;
            m_idx = m_idx % m_textureList.Count;
        }
        // After one second the coroutine starts a new instance of itself and stores it, so Show
        // can stop the next step.
        yield return new WaitForSeconds(1.0f);
        m_textureChange = textureChange();
        StartCoroutine(m_textureChange);
    }
}
