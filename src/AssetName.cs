/// <summary>
/// Sound effect ids named after their assets, for SoundManager.PlaySound.
/// </summary>
public static class AssetName
{
	public const int se_06 = 6;
	public const int se_decision_01 = 1001;
	public const int se_decision_02 = 1002;
	public const int audio_plus = 1011;
	public const int audio_minus = 1012;
}
