using System;

/// <summary>
/// BGM tags by id, set on a SoundHelper.
/// </summary>
[Serializable]
public class BgmTagList
{
}
