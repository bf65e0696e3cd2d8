/*
 * Reel variant that loads one texture per jackpot state and packs the symbols of all columns into
 * one integer in base SymbolIdMax + 1. The parameterless CreateSymbols picks random symbols and
 * packs them; the other overload unpacks the integer and rebuilds the views and SymbolData list
 * from column 0 upward.
 */
using System;
using UnityEngine;

public abstract class VideoReel : ReelAbstract
{
    /// <summary>リールのテクスチャを設定</summary>
    public override void SetReelTexture(int index, bool isJackPot = false) {
        
        // Unlike the base method, there is no per-reel fallback texture, and index is not used.
        string key = !isJackPot ? "Reel" : "Reel_Jackpot";
        Texture2D texture = Singleton<AssetBundleManager>.I.Get<Texture2D>(m_assetBundleLabel, key);
        
        texture.wrapMode = TextureWrapMode.Repeat;
        
        var animation = m_ReelAnimation.gameObject.GetOrAddComponent<UITexture>();
        animation.material = new Material(Shader.Find("Custom/Casino/SlotReel"));
        animation.material.mainTexture = texture;
        animation.depth = ReelMask.depth - 1;
        
        var scale = m_SymbolOffsetY * TextureSymbolIndexCount / texture.height;
        animation.width = (int)(texture.width * scale);
        animation.height = (int)(texture.height * scale);
    }

    #region implemented abstract members of ReelAbstract
    
    /// <summary>生動画用のシンボル生成</summary>
    protected override void CreateSymbols()
    {
        int value = 0;
        for (int i = 0; i < Columns; ++i) {
            // The int Random.Range excludes its upper bound, hence SymbolIdMax + 1 to include
            // SymbolIdMax.
            int symbol = UnityEngine.Random.Range(SymbolIdMin, SymbolIdMax + 1);
            // Column i contributes symbol times base^i; with SymbolIdMax 9 and symbols 2, 5, 7,
            // the value is 2 + 50 + 700 = 752.
            int bitValue = (int)Math.Pow(SymbolIdMax + 1, i) * symbol;
            value += bitValue;
        }
        CreateSymbols(value);
    }

    /// <summary>
    /// シンボルを指定して生成
    /// </summary>
    /// <param name="columnSymbolIdListDecimal">シンボル10進数</param>
    protected override void CreateSymbols(int columnSymbolIdListDecimal)
    {
        ClearReelChildren();
        m_StopColumnSymbolDataList.Clear();

        int value = columnSymbolIdListDecimal;
        for (var i = 0; i < Columns; ++i) {
            // Takes the lowest digit for column i: 752 gives 2, then 75 gives 5, then 7 gives 7.
            int symbolId   = value % (SymbolIdMax + 1);
            value = (value - symbolId) / (SymbolIdMax + 1);
            
            // Columns 0, 1 and 2 sit at -m_SymbolOffsetY, 0 and +m_SymbolOffsetY.
            var pos = new Vector3(0.0f, m_SymbolOffsetY * (i - 1), 0.0f);
            var symbolData = CreateSymbolData((int)symbolId, pos);
            
            m_StopColumnSymbolDataList.Add(symbolData);
        }
    }
    #endregion

}
