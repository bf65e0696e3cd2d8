using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ルートマップのアイコンが共有するマテリアル
/// </summary>
public class ResortMapMaterialCluster
{
}
