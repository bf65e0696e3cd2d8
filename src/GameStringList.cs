using System.Collections.Generic;

/// <summary>
/// Texts by key (GameStringList.tsv: key, text). The chara talk texts (CharaTalkStringList.tsv) are a list of the same kind.
/// </summary>
public class GameStringList : DataClassBase
{
    private Dictionary<string, string> m_map = new Dictionary<string, string>();

    public GameStringList(string fileName)
    {
        foreach (var row in ReadRows(fileName))
        {
            m_map[row[0]] = row.Length > 1 ? row[1] : string.Empty;
        }
    }

    public Dictionary<string, string> map { get { return m_map; } }
}
