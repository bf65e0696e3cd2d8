/*
 * Reads rows from the named file, groups them by the first column, and appends each row's action
 * to its key's list. The second column must name a TutorialActionId, or Enum.Parse throws. The
 * remaining columns are copied as string parameters.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The actions each tutorial runs, by key (TutorialList.tsv: key, action id, parameters...), in file order.
/// </summary>
public class TutorialList : DataClassBase
{
    public class TutorialAction
    {
        public TutorialActionId actionId;
        public string[] parameters;
    }

    private Dictionary<string, List<TutorialAction>> m_map = new Dictionary<string, List<TutorialAction>>();

    public TutorialList(string fileName)
    {
        foreach (var row in ReadRows(fileName))
        {
            List<TutorialAction> actions;
            if (!m_map.TryGetValue(row[0], out actions))
            {
                actions = new List<TutorialAction>();
                m_map.Add(row[0], actions);
            }
            var action = new TutorialAction();
            action.actionId = (TutorialActionId)Enum.Parse(typeof(TutorialActionId), row[1]);
            // A row of four columns yields its last two as parameters, and a row with only key and
            // action yields an empty array.
            action.parameters = new string[row.Length - 2];
            Array.Copy(row, 2, action.parameters, 0, action.parameters.Length);
            actions.Add(action);
        }
    }

    public Dictionary<string, List<TutorialAction>> map { get { return m_map; } }
}
