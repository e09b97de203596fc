/*
 * Runs GET and POST requests with WWW inside coroutines on this MonoBehaviour and passes the
 * response text or the error message to the callbacks; HttpUtil creates or finds one instance and
 * reuses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HttpHelper : MonoBehaviour
{
    public HttpHelper() { }

    void Start() {
    }

    #region public methods

    public void GET(string url, System.Action<string> onSuccess, System.Action<string> onError)
    {
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(www, onSuccess, onError));
    }

    public void POST(string url, Dictionary<string, string> post, System.Action<string> onSuccess, System.Action<string> onError)
    {
        WWWForm form = new WWWForm();
        // Every dictionary entry becomes one form field, and passing a form makes WWW send a POST.
        foreach (KeyValuePair<string, string> pair in post)
        {
            form.AddField(pair.Key, pair.Value);
        }
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www, onSuccess, onError));
    }

    #endregion

    #region private methods

    private IEnumerator WaitForRequest(WWW www, System.Action<string> onSuccess, System.Action<string> onError)
    {
        // Resumes once the request finishes; a null error means success, and either callback may
        // be null.
        yield return www;
        // check for errors
        if (www.error == null)
        {
            if (onSuccess != null)
            {
                onSuccess(www.text);
            }
        }
        else
        {
            if (onError != null)
            {
                onError(www.error);
            }
        }
    }

    #endregion
}
