using System;
using System.Collections.Generic;

/// <summary>
/// The resort characters' lines (CharaTalkList.tsv: id, type, tone, text key, parameters...); list[id] is the line of that id.
/// </summary>
public class CharaTalkList : DataClassBase
{
    private List<CharaTalk> m_list = new List<CharaTalk>();

    public CharaTalkList(string fileName)
    {
        foreach (var row in ReadRows(fileName))
        {
            var talk = new CharaTalk();
            talk.id = int.Parse(row[0]);
            talk.type = (CharaTalk.Type)Enum.Parse(typeof(CharaTalk.Type), row[1]);
            talk.tone = (CharaTalk.Tone)Enum.Parse(typeof(CharaTalk.Tone), row[2]);
            talk.textId = row[3];
            talk.parameters = new string[row.Length - 4];
            Array.Copy(row, 4, talk.parameters, 0, talk.parameters.Length);
            while (m_list.Count <= talk.id)
            {
                m_list.Add(new CharaTalk { id = m_list.Count });
            }
            m_list[talk.id] = talk;
        }
    }

    public List<CharaTalk> list { get { return m_list; } }

    /// <summary>
    /// The lines of a type in a tone; lines without a tone suit both.
    /// </summary>
    public List<CharaTalk> GetCharaTalksByTypeAndTone(CharaTalk.Type type, CharaTalk.Tone tone)
    {
        return m_list.FindAll(x => x.type == type && (x.tone == tone || x.tone == CharaTalk.Tone.None));
    }
}
