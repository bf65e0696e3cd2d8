using System.Collections.Generic;

//シングル認証成功時のコールバック
public delegate void HttpAuthSuccessCallback(Dictionary<string, object> obj);
