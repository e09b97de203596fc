/*
 * Static front for HttpHelper: every request goes to one shared instance, found in the scene or
 * created on first use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace IceEngine.Utils
{
    public sealed class HttpUtil
    {
        private HttpUtil() { }

        private static HttpHelper _http;
        public static HttpHelper http
        {
            get
            {
                // Unity's null check is also true for a destroyed component, so a lost helper is
                // looked up again or recreated.
                if (_http == null)
                {
                    _http = UnityEngine.Object.FindObjectOfType(typeof(HttpHelper)) as HttpHelper;
                    if (_http == null)
                    {
                        GameObject go = new GameObject("HttpHelper");
                        _http = go.AddComponent<HttpHelper>();
                        // Keeps the helper and its running request coroutines alive across scene
                        // loads.
                        UnityEngine.Object.DontDestroyOnLoad(go);
                    }
                }
                return _http;
            }
        }

        #region public methods

        public static void GET(string url, Action<string> onSuccess, Action<string> onError = null)
        {
            http.GET(url, onSuccess, onError);
        }

        public static void POST(string url, Dictionary<string, string> post, Action<string> onSuccess, Action<string> onError = null)
        {
            http.POST(url, post, onSuccess, onError);
        }

        #endregion
    }
}
