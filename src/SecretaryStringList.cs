using System;
using System.Collections.Generic;

/// <summary>
/// Texts the secretary says, with her pose, by key (key, animation kind, text). The tutorial texts (TutorialStringList.tsv) are a list of the same kind.
/// </summary>
public class SecretaryStringList : DataClassBase
{
    public class SecretaryString
    {
        public string text;
        public SecretaryCharaView.AnimationKind animationKind;
    }

    private Dictionary<string, SecretaryString> m_map = new Dictionary<string, SecretaryString>();

    public SecretaryStringList(string fileName)
    {
        foreach (var row in ReadRows(fileName))
        {
            var item = new SecretaryString();
            item.animationKind = (SecretaryCharaView.AnimationKind)Enum.Parse(typeof(SecretaryCharaView.AnimationKind), row[1]);
            item.text = row.Length > 2 ? row[2] : string.Empty;
            m_map[row[0]] = item;
        }
    }

    public Dictionary<string, SecretaryString> map { get { return m_map; } }
}
