/// <summary>
/// A line that a resort character may say: when (type and parameters), in which tone, and the key of its text.
/// </summary>
public class CharaTalk
{
    public enum Type
    {
        None = 0,
        Other,
        ResortChitChat,
        ExistsBuilding,
        NotExistsBuilding,
        FindingBuildingCategory,
        MaxGuest,
        StatusBad,
        StatusSameBad,
        StatusSharkBad,
        Rival,
    }

    public enum Tone
    {
        None = 0,
        Man,
        Woman,
    }

    public int id;
    public Type type;
    public Tone tone;
    public string textId;
    public string[] parameters = new string[0];
}
