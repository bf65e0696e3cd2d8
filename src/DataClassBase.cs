using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base of the data lists. A list ships as a tab-separated text file in src/Data, built into the assembly.
/// </summary>
public class DataClassBase : UnityEngine.Object
{
    /// <summary>
    /// The rows of a data file, split at tabs; empty lines and lines starting with # are skipped.
    /// </summary>
    protected static List<string[]> ReadRows(string fileName)
    {
        var rows = new List<string[]>();
        using (var stream = typeof(DataClassBase).Assembly.GetManifestResourceStream(fileName))
        {
            if (stream == null)
            {
                return rows;
            }
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    rows.Add(line.Split('\t'));
                }
            }
        }
        return rows;
    }
}
