/*
 * Data holders for a list of named key entries and a device id, kept for JSON storage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// JSONで保存するクラス
[System.Serializable]
public class GoogleAccountsModel
{
	public List<GoogleAccountModel> googleAccounts;
	public string deviceId;
}

public class GoogleAccountModel
{
	public string name;
	public string key;
}
