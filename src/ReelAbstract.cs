/*
 * Base MonoBehaviour for one slot reel, which swaps between a static reel holding symbol views and
 * a scrolling texture animation shown while spinning. Init stores the texture symbol list, symbol
 * spacing, prefab and asset labels, sets the texture and has the subclass build symbols. SpinStart
 * eases the reel, then swaps to the animation; SetStopIndex schedules the stop symbols; SpinStop
 * swaps back and eases the reel into place. Per-column SymbolData in m_StopColumnSymbolDataList
 * carries status flags that the front, blink and effect methods set and clear. That list is
 * allocated in Start, so symbol building and lookups need Start to have run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>リール基底クラス</summary>
public abstract class ReelAbstract : MonoBehaviour
{
    /// <summary>スプライト用のAssetBundleのラベル</summary>
    protected string m_spritesAssetBundleLabel;
    /// <summary>テクスチャのAssetBundleのラベル</summary>
    protected string m_assetBundleLabel;
    
    /// <summary>リール本体</summary>
    [SerializeField]
    private GameObject m_Reel;
    /// <summary>リール背景</summary>
    [SerializeField]
    private UISprite m_ReelMask;
    
    /// <summary>リールアニメーション</summary>
    [SerializeField]
    protected UVAnimation m_ReelAnimation;
    
    /// <summary>
    /// Its GameObject is hidden in Start, and its collider is switched together with the Show/Hide
    /// triggers, so the button only takes clicks while shown.
    /// </summary>
    [SerializeField]
    private Animator m_StopButtonAnimator = null;
    
    /// <summary>回転方向</summary>
    private Spin currentSpin = Spin.Normal;
    /// <summary>回転速度</summary>
    private Speed currentSpeed = Speed.Normal;
    
    // テクスチャ上のシンボルのIndex
    private List<int> m_TextureSymbolIndexList;
    /// <summary>停止時のシンボルデータ</summary>
    protected List<SymbolData> m_StopColumnSymbolDataList;
    /// <summary>縦方向のシンボル間隔</summary>
    protected float m_SymbolOffsetY;
    /// <summary>シンボルの画像パス</summary>
    protected string m_BaseImagePath;
    /// <summary>シンボルのPrefab</summary>
    protected SlotSymbolView m_Prefab;
    
    /// <summary>
    /// シンボルの最小値
    /// ※継承してオーバーライド
    /// </summary>
    protected abstract int SymbolIdMin { get; }
    /// <summary>
    /// シンボルの最大値
    /// ※継承してオーバーライド
    /// </summary>
    protected abstract int SymbolIdMax { get; }
    /// <summary>
    /// シンボルを指定して生成
    /// </summary>
    /// <param name="stopIndex"></param>
    protected abstract void CreateSymbols(int stopIndex);
    /// <summary>
    ///  生動画用のシンボル生成
    /// </summary>
    protected abstract void CreateSymbols();
    
    /// <summary>リールの数</summary>
    [SerializeField]
    private int m_columns = 3;
    /// <summary>インスペクタで設定したリールの数</summary>
    public int Columns {
        get { return m_columns; }
    }
    
    /// <summary>リール自体のTransform</summary>
    protected Transform ReelTrans {
        // Symbol views are parented under this transform, and ClearReelChildren destroys
        // everything under it.
        get { return m_Reel.transform; }
    }
    
    /// <summary>リールのマスク</summary>
    protected UISprite ReelMask {
        get { return m_ReelMask; }
    }
    
    /// <summary>テクスチャ上のシンボル数</summary>
    protected int TextureSymbolIndexCount {
        // SetReelTexture multiplies this count by m_SymbolOffsetY to size the texture, so one full
        // texture height spans that many symbol steps.
        get { return m_TextureSymbolIndexList.Count; }
    }
    /// <summary>TextureSymbolIndexからシンボルIdを取得</summary>
    /// <returns>シンボルId</returns>
    protected int GetTextureSymbolId(int textureSymbolIndex)
    {
        // Maps a position on the reel texture to a symbol ID; the index must lie within the list
        // passed to Init.
        return m_TextureSymbolIndexList[textureSymbolIndex];
    }
    
    /// <summary>現在の状態</summary>
    public State CurrentState { get; private set; }
    /// <summary>JACKPOTチャンスシンボルが発生しているかどうか</summary>
    public bool IsJackpotChance  { get; private set; }
    /// <summary>Transformをキャッシュ(インスタンス生成処理などで使用)</summary>
    public Transform CachedTrans { get; private set; }
    
    /// <summary>シンボル情報クラス</summary>
    public class SymbolData
    {
        /// <summary>シンボルId</summary>
        public int symbolId;
        /// <summary>シンボルのビュークラス</summary>
        public SlotSymbolView symbolView;
        /// <summary>状態</summary>
        public StatusType status;
        /// <summary>当たったシンボルのエフェクトタイプ</summary>
        public EffectType effect;
        /// <summary>シンボルとして状態を持つクラス</summary>
        public SymbolData()
        {
            
        }
        /// <summary>
        /// シンボルとして状態を持つ列挙型
        /// 複数持つ存在
        /// </summary>
        [Flags]
        public enum StatusType {
            /// <summary>
            /// These are flags, so a symbol can be Front and Blink at once; the setters add bits
            /// with |= and the reset methods clear only their own bit.
            /// </summary>
            None    = 0,
            Front   = (1 << 0),
            Blink   = (1 << 1),
            Jackpot = (1 << 2),
        }
        /// <summary>シンボルの当たりエフェクトの列挙型</summary>
        [Flags]
        public enum EffectType {
            /// <summary>
            /// Used as the key into effectPrefabMap in InstantiateSymbolEffect; CreateSymbolData
            /// starts every symbol at None.
            /// </summary>
            None    = 0,
            Small   = (1 << 0),
            Middle  = (1 << 1),
            Big     = (1 << 2),
            Special = (1 << 3),
        };
    }
    
    /// <summary>シンボルエフェクト情報</summary>
    [Serializable]
    public class SymbolEffectPrefab : GameObjectPrefab<SymbolData.EffectType> {}
    /// <summary>回転方向の列挙型</summary>
    public enum Spin {
        /// <summary>通常</summary>
        Normal,
        /// <summary>逆回転</summary>
        Back
    }
    /// <summary>回転速度の列挙型</summary>
    public enum Speed {
        /// <summary>通常</summary>
        Normal,
        /// <summary>高速</summary>
        High
    }
    /// <summary>状態の列挙型</summary>
    public enum State {
        /// <summary>停止状態</summary>
        Stop,
        /// <summary>回転開始状態</summary>
        PreSpining,
        /// <summary>回転状態</summary>
        Spining,
        /// <summary>回転停止状態</summary>
        Stoping
    }
    
    /// <summary>Start時の初期化処理</summary>
    protected virtual void Start() {
        // Capacity is Columns, but the list starts empty; GetSymbolData fails for any column until
        // CreateSymbols has added its entries.
        m_StopColumnSymbolDataList = new List<SymbolData>(Columns);
        CurrentState = State.Stop;
        CachedTrans = transform;
        IsJackpotChance = false;
        // The stop button stays hidden until ShowStopButton activates it.
        m_StopButtonAnimator.gameObject.SetActive(false);
    }
    
    /// <summary>初期化処理</summary>
    public void Init(List<int> textureSymbolIndexList, float symbolOffsetY,
                     SlotSymbolView prefab, string baseImagePath, int index, string spritesAssetBundleLabel, string texturesAssetBundleLabel)
    {
        m_TextureSymbolIndexList = textureSymbolIndexList;
        m_SymbolOffsetY = symbolOffsetY;
        m_Prefab = prefab;
        m_BaseImagePath = baseImagePath;
        
        // The asset bundle labels are stored only when baseImagePath is empty; otherwise both keep
        // their previous values, which SetReelTexture and CreateSymbolData then use.
        if (baseImagePath.Length == 0) {
            m_spritesAssetBundleLabel = spritesAssetBundleLabel;
            m_assetBundleLabel        = texturesAssetBundleLabel;
        }
        
        // This runs after m_SymbolOffsetY and the index list are stored, because the texture is
        // sized from both.
        SetReelTexture(index);
        
        // The scrolling animation stays hidden until SpinStart's tween completes.
        m_ReelAnimation.gameObject.SetActive(false);
        
        HideMask();
        
        CreateSymbols();
    }
    
    /// <summary>リールのテクスチャを設定</summary>
    public virtual void SetReelTexture(int index, bool isJackPot = false) {
        IsJackpotChance = isJackPot;
        
        Texture2D texture = null;
        
        // A shared texture for the jackpot state is tried first; if the bundle lacks it, a
        // per-reel texture is loaded using index + 1, so index 0 loads "Slot2_Reel_1" or
        // "Slot2_Reel_1B".
        string key = !isJackPot ? "Slot2_Reel" : "Slot2_Reel_B";
        if( Singleton<AssetBundleManager>.I.TryGetValue<Texture2D>(m_assetBundleLabel, key, out texture) == false ) {
            key = !isJackPot ? "Slot2_Reel_{0}" : "Slot2_Reel_{0}B";
            texture  = Singleton<AssetBundleManager>.I.Get<Texture2D>(m_assetBundleLabel, string.Format(key, index + 1));
        }
        
        // Repeat wrapping lets the shader scroll the UVs past the texture edge so the reel loops.
        texture.wrapMode = TextureWrapMode.Repeat;
        
        var animation = m_ReelAnimation.gameObject.GetOrAddComponent<UITexture>();
        // A new material is created on each call, so switching between the normal and jackpot
        // textures replaces the previous material.
        animation.material = new Material(Shader.Find("Custom/Casino/SlotReel"));
        animation.material.mainTexture = texture;
        // One below the mask depth, the animation draws behind the mask.
        animation.depth = ReelMask.depth - 1;
        
        // Scales the texture so its height equals spacing times symbol count: spacing 100, 10
        // symbols and a 512-pixel-high texture give scale 1000/512, a height of 1000, and a width
        // that keeps the aspect ratio, truncated to int.
        var scale = m_SymbolOffsetY * TextureSymbolIndexCount / texture.height;
        animation.width = (int)(texture.width * scale);
        animation.height = (int)(texture.height * scale);
    }
    
    /// <summary>スピン開始確認&スピン開始フラグ設定</summary>
    public void SpinStart(Spin spinOption = Spin.Normal, Speed speedOption = Speed.Normal)
    {
        currentSpin = spinOption;
        currentSpeed = speedOption;
        
        Vector3 moveDirection = Vector3.up;
        // The base scroll speed is negated for back spin and doubled for high speed, so a
        // high-speed back spin passes -0.04 to SetVAnime.
        float speed = 0.02f;
        if (currentSpin == Spin.Back) {
            moveDirection = Vector3.down;
            speed *= -1.0f;
        }
        if (currentSpeed == Speed.High) {
            speed *= 2.0f;
        }

        var reelTrans = ReelTrans;
        
        var fromPosition = this.ReelTrans.transform.localPosition;
        // Before the animation starts, the reel is eased 30% of one symbol step in the spin
        // direction over 0.2 seconds.
        var toPosition = fromPosition + moveDirection * (m_SymbolOffsetY * 0.3f);
        
        Action<float> updateAction = value => {
            reelTrans.localPosition = Vector3.Lerp(fromPosition, toPosition, value);
        };
        // When the tween completes, the static reel is hidden and the scrolling texture is shown
        // in its place.
        Util.TweenValueToWithParam(m_Reel, 0.0f, 1.0f, 0.2f, updateAction, delegate {
            m_Reel.SetActive(false);
            
            m_ReelAnimation.gameObject.SetActive(true);
            m_ReelAnimation.SetVAnime(speed);
        }, iTween.Hash("easetype", iTween.EaseType.easeOutQuad));

        // The state becomes PreSpining at once rather than when the tween ends; SetStopIndex later
        // moves it to Spining.
        ChangeState(State.PreSpining);
    }
    
    /// <summary>スピン停止処理</summary>
    public void SpinStop(int stopSoundId, bool stopBGM)
    {
        ChangeState(State.Stoping);
        
        m_ReelAnimation.gameObject.SetActive(false);
        m_Reel.SetActive(true);
        
        // The static reel is placed 70% of a symbol step opposite the spin direction, then eased
        // back to the origin over 0.2 seconds, so it appears to settle into place.
        Vector3 moveDirection = Vector3.down;
        if (currentSpin == Spin.Back) {
            moveDirection = Vector3.up;
        }

        var reelTrans = ReelTrans;
        
        var fromPosition = moveDirection * (m_SymbolOffsetY * 0.7f);
        reelTrans.localPosition = fromPosition;
        
        Action<float> updateAction = value => {
            reelTrans.localPosition = Vector3.Lerp(fromPosition, Vector3.zero, value);
        };
        Util.TweenValueToWithParam(m_Reel, 0.0f, 1.0f, 0.2f, updateAction, delegate {
            // Stop is reached only when the tween completes, so CurrentState reads Stoping while
            // the reel eases.
            ChangeState(State.Stop);
        }, iTween.Hash("easetype", iTween.EaseType.easeOutQuad));
        // 効果音再生
        Singleton<SoundManager>.I.PlaySound(315); // STOP
        // The caller's stop sound plays on top of the fixed one, and the BGM stops with no fade
        // only when stopBGM is true.
        Singleton<SoundManager>.I.PlaySound(stopSoundId);
        if (stopBGM) {
            Singleton<SoundManager>.I.StopBgm(0.0f);
        }
    }
    
    /// <summary>状態変化</summary>
    public void ChangeState(State nextState) {
        // There is no transition check, so any state may follow any other; setting the current
        // state again changes nothing.
        if (CurrentState != nextState) {
            CurrentState = nextState;
        }
    }

    /// <summary>停止位置を設定</summary>
    public virtual void SetStopIndex(int stopIndex) {
        // The stop symbols are rebuilt 0.35 seconds after this call, while the static reel is
        // hidden behind the animation, so the views and SymbolData for the new stop exist only
        // after that delay.
        Util.SetTimeOut(this, 0.35f, delegate {
            CreateSymbols(stopIndex);
        });
        
        ChangeState(State.Spining);
    }

    /// <summary>ワイルドシンボルがどうかを返す</summary>
    public virtual bool IsWildSymbol(int symbolId) { return false; }
    /// <summary>指定したシンボルIdのリストのうちにワイルドシンボルがいるかを返す</summary>
    public bool IsWildSymbol(List<int> symbolIdList) { return symbolIdList.Exists(symbolId => IsWildSymbol(symbolId)); }

    /// <summary>ボーナスチャンスシンボルかどうかを返す</summary>
    public virtual bool IsBonusChanceSymbol(int symbolId) { return false; }
    /// <summary>指定したシンボルIdのリストのうちにボーナスチャンスシンボルかどうかを返す</summary>
    public bool IsBonusChanceSymbol(List<int> symbolIdList) { return symbolIdList.Exists(symbolId => IsBonusChanceSymbol(symbolId)); }

    /// <summary>JACKPOT チャンスシンボルかどうかを返す</summary>
    public virtual bool IsJackpotChanceSymbol(int symbolId) { return false; }
    /// <summary>指定したシンボルIdのリストのうちにJACKPOT チャンスシンボルかどうか</summary>
    public bool IsJackpotChanceSymbol(List<int> symbolIdList) { return symbolIdList.Exists(symbolId => IsJackpotChanceSymbol(symbolId)); }

    /// <summary>スキャッタ チャンスシンボルかどうかを返す</summary>
    public virtual bool IsScatterChanceSymbol(int symbolId) { return false; }
    /// <summary>指定したシンボルIdのリストのうちにスキャッタ チャンスシンボルかどうかを返す</summary>
    public bool IsScatterChanceSymbol(List<int> symbolIdList) { return symbolIdList.Exists(symbolId => IsScatterChanceSymbol(symbolId)); }

    /// <summary>通常シンボルかどうかを返す</summary>
    public virtual bool IsNormalSymbol(int symbolId) { return false; }
    /// <summary>指定したシンボルIdのリストのうちに通常シンボルかどうかを返す</summary>
    public bool IsNormalSymbol(List<int> symbolIdList) { return symbolIdList.Exists(symbolId => IsNormalSymbol(symbolId)); }

    /// <summary>シンボルを一番前に持ってくる</summary>
    public virtual void SymbolBringToFront(List<int> columnIndexList) {
        // Applies the single-column overload to each index; a repeated index just sets the same
        // depth and flag again.
        foreach (int columnIndex in columnIndexList) {
            SymbolBringToFront(columnIndex);
        }
    }
    
    /// <summary>シンボルを一番前に持ってくる</summary>
    public virtual void SymbolBringToFront(int columnIndex) {
        var data = GetSymbolData(columnIndex);
        // One depth above the mask draws the symbol over it, and the Front flag lets
        // SymbolPushToBack find it later.
        data.symbolView.Image.depth = ReelMask.depth + 1;
        data.status |= SymbolData.StatusType.Front;
    }

    /// <summary>一番前にいるシンボルを一番後ろに持ってくる</summary>
    public virtual void SymbolPushToBack() {
        // Only symbols with Front set are selected, so XOR always clears that bit; depth returns
        // to one below the mask, the same layer as the reel animation.
        foreach (var data in m_StopColumnSymbolDataList.Where(x => (x.status & SymbolData.StatusType.Front) == SymbolData.StatusType.Front)) {
            data.symbolView.Image.depth = ReelMask.depth - 1;
            data.status ^= SymbolData.StatusType.Front;
        }
    }
    
    /// <summary>シンボルを点滅させる</summary>
    public virtual void PlaySymbolBlink(List<int> columnIndexList) {
        // Applies the single-column overload to each index in turn.
        foreach (int columnIndex in columnIndexList) {
            PlaySymbolBlink(columnIndex);
        }
    }
    
    /// <summary>シンボルを点滅させる</summary>
    public virtual void PlaySymbolBlink(int columnIndex) {
        var data = GetSymbolData(columnIndex);
        // The Blink flag records which views ResetSymbolBlink must later stop.
        data.symbolView.PlayBlink();
        data.status |= SymbolData.StatusType.Blink;
    }
    
    /// <summary>Blink中のSymbolを全て停止状態に戻す</summary>
    public virtual void ResetSymbolBlink() {
        // Because the filter selects only symbols with Blink set, XOR here always clears it.
        foreach (var data in m_StopColumnSymbolDataList.Where(x => (x.status & SymbolData.StatusType.Blink) == SymbolData.StatusType.Blink)) {
            data.symbolView.StopBlink();
            data.status ^= SymbolData.StatusType.Blink;
        }
    }
    
    /// <summary>指定したインデックスのSymbolDataを取得</summary>
    protected virtual SymbolData GetSymbolData(int columnIndex) {
        // Every getter and effect method goes through here, and the list indexer throws when
        // columnIndex is outside the entries CreateSymbols has built.
        return m_StopColumnSymbolDataList[columnIndex];
    }
    
    /// <summary>指定したインデックスのシンボルを取得</summary>
    /// <returns>シンボル</returns>
    public virtual int GetSymbolId(int columnIndex) { return GetSymbolData(columnIndex).symbolId; }

    /// <summary>指定したインデックスのシンボルを取得</summary>
    /// <returns>シンボルビュー</returns>
    public virtual SlotSymbolView GetSymbolView(int columnIndex) { return GetSymbolData(columnIndex).symbolView; }

    /// <summary>指定したインデックスのシンボルを取得</summary>
    /// <returns>シンボルエフェクト</returns>
    public virtual SymbolData.EffectType GetSymbolEffect(int columnIndex) { return GetSymbolData(columnIndex).effect; }
    
    /// <summary>指定した位置にSymbolを生成する</summary>
    /// <returns>生成したSymbol情報</returns>
    protected virtual SymbolData CreateSymbolData(int symbolId, Vector3 position) {
        // Each view is instantiated under the reel transform, so ClearReelChildren removes it on
        // the next rebuild.
        var symbolData = new SymbolData {
            symbolId = symbolId,
            effect = SymbolData.EffectType.None,
            symbolView = Util.GetInstantiateObject(m_Prefab, ReelTrans, null),
        };
        // The image path joins the base path and ID, so base "Symbols" and ID 3 give "Symbols/3".
        symbolData.symbolView.Init(string.Format("{0}/{1}", m_BaseImagePath, symbolId),
                                   position,
                                   m_spritesAssetBundleLabel,
                                   symbolId);
        
        return symbolData;
    }
    
    /// <summary>シンボルエフェクト</summary>
    public virtual void InstantiateSymbolEffect(List<int> effectColumnIdList,
                                                GameObjectMapping<SymbolData.EffectType, SymbolEffectPrefab> effectPrefabMap,
                                                Camera camNgui, Camera cam2d,
                                                Action<ReelAbstract, List<int>> callback = null
                                               ) {
        // The two lists are filled in step, so index i pairs each effect with the symbol view it
        // hides.
        var effects = new List<GameObject>();
        var views = new List<GameObject>();
        foreach (int effectColumnId in effectColumnIdList) {

            GameObject obj = null;

            SymbolData data = GetSymbolData(effectColumnId);

            // Moves the symbol's position from the NGUI camera's world to the 2D camera's world:
            // the screen point, with the NGUI camera's distance to the symbol as depth, goes
            // through ScreenToWorldPoint.
            Vector3 pos = camNgui.WorldToScreenPoint(data.symbolView.transform.position);
            float distance = (camNgui.transform.position - data.symbolView.transform.position).magnitude;
            Vector3 screenPos = new Vector3(pos.x, pos.y, distance);
            pos = cam2d.ScreenToWorldPoint(screenPos);
            
            // The symbol view is hidden while its effect plays and shown again when the effect is
            // destroyed.
            data.symbolView.gameObject.SetActive(false);

            var prefab = effectPrefabMap.GetPrefab(data.effect);
            
            Util.InstantiateGameObject(ref obj, prefab, cam2d.transform.parent);
            
            // The effect prefab needs a child named "moji" whose first child has a SpriteRenderer;
            // it receives the symbol's sprite.
            obj.transform.FindChild("moji").GetChild(0).GetComponent<SpriteRenderer>().sprite = data.symbolView.Image.sprite2D;
            obj.transform.position = pos;
            // After the world position is set, local z is zeroed so the effect sits on its
            // parent's plane.
            pos = obj.transform.localPosition;
            pos.z = 0.0f;
            obj.transform.localPosition = pos;
            
            effects.Add(obj.gameObject);
            views.Add(data.symbolView.gameObject);
        }
        
        var reel = this;
        // After 2 seconds every effect is destroyed, its symbol view is shown again, and callback
        // receives this reel and the same column list.
        Util.SetTimeOut(this, 2.0f, delegate {
            for (var i = 0; i < effects.Count; i++) {
                UnityEngine.Object.Destroy(effects[i]);
                views[i].SetActive(true);
            }
            
            if (callback != null) {
                callback(reel, effectColumnIdList);
            }
        });
    }
    
    /// <summary>シンボルエフェクト</summary>
    public virtual void InstantiateSymbolEffect(int effectColumnId,
                                                GameObjectMapping<SymbolData.EffectType, SymbolEffectPrefab> effectPrefabMap,
                                                Camera camNgui, Camera cam2d,
                                                Action<ReelAbstract, List<int>> callback = null
                                               ) {
        // Wraps the single column in a list so both overloads share one path.
        InstantiateSymbolEffect(new List<int> { effectColumnId }, effectPrefabMap, camNgui, cam2d, callback);
    }
    
    /// <summary>リール背景を表示</summary>
    public void ShowMask()
    {
        m_ReelMask.gameObject.SetActive(true);
    }
    
    /// <summary>リール背景を非表示</summary>
    public void HideMask()
    {
        m_ReelMask.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resetting Hide before setting Show keeps a pending Hide trigger from firing after Show.
    /// </summary>
    public void ShowStopButton()
    {
        if (!m_StopButtonAnimator.gameObject.activeSelf) {
            m_StopButtonAnimator.gameObject.SetActive(true);
        }
        m_StopButtonAnimator.ResetTrigger("Hide");
        m_StopButtonAnimator.SetTrigger("Show");
        m_StopButtonAnimator.collider.enabled = true;
    }

    /// <summary>
    /// The GameObject stays active so the Hide animation can play; only the collider is disabled to
    /// stop clicks.
    /// </summary>
    public void HideStopButton()
    {
        m_StopButtonAnimator.ResetTrigger("Show");
        m_StopButtonAnimator.SetTrigger("Hide");
        m_StopButtonAnimator.collider.enabled = false;
    }
    
    /// <summary>子要素のGameObjectを全て破棄する</summary>
    protected void ClearReelChildren()
    {
        // Destroy takes effect at the end of the frame, so childCount and GetChild stay stable
        // while this loop runs.
        for (int i = 0; i < ReelTrans.childCount; i++) {
            Destroy(ReelTrans.GetChild(i).gameObject);
        }
    }
}
