/// <summary>
/// ルートマップのアイコンが共有するマテリアル
/// </summary>
public class ResortMapMaterialCluster
{
}
