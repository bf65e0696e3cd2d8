/*
 * Delegate types for HTTP connection state, failure, success with the finished WWW, and progress,
 * plus asset bundle load success and progress.
 */
using UnityEngine;
using System;

public delegate void HTTPConnectingCallback(bool connecting);       //通信接続状態のコールバック
public delegate void HTTPFailedCallback(HTTP.ErrorType errorType, string errorMessage);       //通信結果が失敗のコールバック
public delegate void HTTPSuccessCallback(WWW www);          //通信結果が成功のコールバック
public delegate void HTTPProgressCallback(float progress);  //通信の進捗のコールバック

/// <summary>
/// The constraint limits T to UnityEngine.Object subtypes, so the loaded asset arrives already
/// typed.
/// </summary>
public delegate void AssetBundleLoadedSuccessCallback<T> (T assetObject) where T : UnityEngine.Object;          // アセットバンドルの取得結果が成功したときのコールバック
public delegate void AssetBundleLoadProgressCallback (float progress);   //パーシャルバンドルのインストールの進捗のコールバック

public delegate  void AssetBundleProgressCallback (AssetBundleProgressKind kind, float progress);   //パーシャルバンドルのインストールの進捗のコールバック
