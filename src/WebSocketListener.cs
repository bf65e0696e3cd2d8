using System;
using BestHTTP.WebSocket;
using System.Collections.Generic;

/// <summary>
/// OnMessage returns bool, so the caller can use the result to tell whether a message was handled.
/// </summary>
public interface WebSocketListener
{
  /// <summary>
  /// イベント発生時
  /// </summary>
  /// <param name="web"></param>
  /// <param name="json"></param>
  /// <returns></returns>
  bool OnMessage(WebSocket web, Dictionary<string, object> json);

  /// <summary>
  /// クローズ時
  /// </summary>
  /// <param name="web"></param>
  /// <param name="code"></param>
  /// <param name="msg"></param>
  void OnClosed(WebSocket web, UInt16 code, string msg);

  /// <summary>
  /// ブリッジからdisconnectが呼ばれた時
  /// </summary>
  void OnDisconnected();

  /// <summary>
  /// ポーズ時
  /// </summary>
  /// <param name="isPause"></param>
  void OnPause(bool isPause);

  /// <summary>
  /// エラー発生時
  /// </summary>
  /// <param name="ex">例外</param>
  void OnErrorOccured(Exception ex);

  /// <summary>
  /// 接続失敗時
  /// </summary>
  void OnConnectionFailure();
}
