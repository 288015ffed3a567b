/*
 * Sends HTTP requests to a fixed API host with Unity's WWW class and hands the parsed JSON
 * response or the error text to callbacks. GET and POST start the request plus a coroutine on this
 * component that waits for it. The callbacks therefore run on a later frame, not before the public
 * method returns. For POSTs, the public methods build a JSON string and send it as a single form
 * field.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BelvanorAPIController : MonoBehaviour {
    
    private const string HOST = "http://admin.api-host.example/api/";

    /// <summary>
    /// Body of the most recent successful response, overwritten on each success.
    /// </summary>
    private string results;

    private void Awake() {
        GameController.belvanorAPIController = this;
    }
    
    /// <summary>
    /// Returns the WWW handle at once; the result arrives later through onComplete or onError.
    /// </summary>
    private WWW GET(string url, Action<JSONObject> onComplete, Action<string> onError){
        WWW www = new WWW(url);
        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }

    private WWW POST(string url, Dictionary<string,string> post, Action<JSONObject> onComplete, Action<string> onError){
        WWWForm form = new WWWForm();
        foreach(KeyValuePair<string,string> post_arg in post){
            form.AddField(post_arg.Key, post_arg.Value);
        }
        WWW www = new WWW(url, form);
        StartCoroutine(WaitForRequest(www, onComplete, onError));
        return www;
    }
    
    private IEnumerator WaitForRequest(WWW www, Action<JSONObject> onComplete, Action<string> onError)
    {
        // Suspends until the request finishes; a null error means success.
        yield return www;
        if (www.error == null)
        {
            results = www.text;
            // Both callbacks are optional, and a null callback is simply skipped.
            if(onComplete != null){
                onComplete(new JSONObject(www.text));
            }
        }
        else
        {
            if(onError != null){
                onError(www.error);
            }
            Debug.Log(www.error);
        }
    }

    public void GetDigitalLibrary(Action<JSONObject> onComplete, Action<string> onError)
    {
        this.GET(HOST + "biblio", onComplete, onError);
    }

    public void PushRegister(string registerId)
    {
        // The serialized JSON object travels as the value of one form field named json.
        Dictionary<string,string> json = new Dictionary<string, string>();

        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("app_id", GameController.APP_ID.ToString());
        jsonObj.AddField("lang", TextController.GetCurrentLanguagePrefix());
        jsonObj.AddField("reg_id", registerId);
        jsonObj.AddField("platform", "google");
        jsonObj.AddField("device_id", registerId);

        json.Add("json", jsonObj.ToString());

        this.POST(HOST + "push/register", json, null, null);
    }

    public void RegisterEmail(string email, Action<JSONObject> onComplete, Action<string> onError)
    {
        Dictionary<string, string> json = new Dictionary<string, string>();

        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("email", email);
        jsonObj.AddField("app_id", GameController.APP_ID.ToString());
        jsonObj.AddField("times", 1);

        json.Add(string.Empty, jsonObj.ToString());

        POST(HOST + "users/email", json, onComplete, onError);
    }
}
