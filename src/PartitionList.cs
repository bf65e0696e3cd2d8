using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// The route points that outline each area on the map (PartitionList.tsv: partition id, then its
/// route point ids).
/// </summary>
public class PartitionList : DataClassBase
{
	private Dictionary<int, ReadOnlyCollection<int>> m_map = new Dictionary<int, ReadOnlyCollection<int>>();

	public PartitionList(string fileName)
	{
		foreach (var row in ReadRows(fileName))
		{
			var routes = new List<int>();
			for (int i = 1; i < row.Length; i++)
			{
				routes.Add(int.Parse(row[i]));
			}
			m_map[int.Parse(row[0])] = routes.AsReadOnly();
		}
	}

	public Dictionary<int, ReadOnlyCollection<int>> map { get { return m_map; } }
}
