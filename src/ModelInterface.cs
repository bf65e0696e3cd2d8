/*
 * Model contract: expose a primary key of type P and parse it from dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;


public interface ModelInterface<T,P>
{
  P primaryKey
  {
    get;
  }

  P ParsePrimaryKey(Dictionary<string, object> dic);
  void Parse(Dictionary<string, object> dic);
}
