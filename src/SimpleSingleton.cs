using UnityEngine;
using System;

/// <summary>
/// シングルトンクラスの雛形
/// </summary>
public class SimpleSingleton<T> where T : class, new()
{
	private static T instance = null;
	protected SimpleSingleton() { }
	
	public static bool HasInstance() {
		return instance != null;
	}
	
	public static T GetInstance() {
		if (instance != null)
		{
			return instance;
		}
		
		return createInstance();
	}

	public static T I {
		get { return GetInstance(); }
	}
	
	/// <summary>
	/// Each call replaces the stored instance; GetInstance calls it only while the instance is
	/// null.
	/// </summary>
	private static T createInstance() {
		instance = Activator.CreateInstance<T>();

		return instance;
	}
}
