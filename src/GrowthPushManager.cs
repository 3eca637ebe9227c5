/*
 * Keeps one persistent component that sets up the GrowthPush push client and forwards tags and
 * tracked events to it under a shared "HERO2_" prefix. Awake allows only a single instance across
 * scene loads. Start initialises the client, requests a device token, and then records the build
 * environment and operating system as tags through SetTag. SetTag and TrackEvent are the public
 * entry points, reached through SharedInstance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GrowthPushManager : MonoBehaviour
{
    public static GrowthPushManager SharedInstance = null;


    public enum Tag
    {
        BuildEnv,
        OS,
    }

    public enum Event
    {
        Login,
        PlayEvent,
        PlayGasha,
        Purchase,
        RankingCN,
    }

    void Awake()
    {
        // A second copy destroys its own object and returns, so the first instance stays in
        // SharedInstance.
        if (SharedInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        SharedInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    // 通知など
    void Start()
    {
        // GrowthPush初期化
        Debug.Log(string.Format("GrowthPushManager start\nEnv:{0}\nGrowthPushApplicationID:{1}\nGrowthPushCredentialID:{2}\nFirebaseSenderID:{3}",
                                ClientDefine.GrowthPushEnvironment.ToString(),
                                ClientDefine.GrowthbeatAppID,
                                "****",
                                ClientDefine.FirebaseSenderID));
        // Initialize is called first; the token request and the tags below then go through the
        // same GetInstance() client.
        GrowthPush.GetInstance().Initialize(
                                ClientDefine.GrowthbeatAppID,
                                ClientDefine.GrowthbeatCredentialID,
                                ClientDefine.GrowthPushEnvironment);

        // device token送信
        GrowthPush.GetInstance().RequestDeviceToken(
                                ClientDefine.FirebaseSenderID);

        // GrowthPushタグにビルド環境記載
        string buildEnv = "Unknown";
        // Any environment other than these two leaves the tag as "Unknown".
        switch (ClientDefine.GrowthPushEnvironment)
        {
            case GrowthPush.Environment.Development: buildEnv = "Development"; break;
            case GrowthPush.Environment.Production: buildEnv = "Release"; break;
        }
        SetTag(Tag.BuildEnv, buildEnv);

        SetTag(Tag.OS, SystemInfo.operatingSystem);

        StartCoroutine(SendDeviceToken());
    }

    IEnumerator SendDeviceToken()
    {
        yield break;
    }

    public void SetTag(Tag key, string value)
    {
        // Tag keys get a "HERO2_" prefix; for example, Tag.OS becomes "HERO2_OS".
        string keystr = "HERO2_" + key.ToString();

        Debug.Log(string.Format("Setting GrowthBeat Tag : {0}=>{1}", keystr, value));

        // A null or empty value sends the key alone, with no value.
        if (string.IsNullOrEmpty(value))
        {
            GrowthPush.GetInstance().SetTag(keystr);
        }
        else
        {
            GrowthPush.GetInstance().SetTag(keystr, value);
        }
    }

    public void TrackEvent(Event evt, string param = null)
    {
        string evtstr = "HERO2_" + evt.ToString();
        // An optional parameter is appended after an underscore: Event.Purchase with "gem" becomes
        // "HERO2_Purchase_gem". A null or empty parameter adds nothing.
        if (!string.IsNullOrEmpty(param))
        {
            evtstr += "_" + param;
        }

        Debug.Log(string.Format("Setting GrowthBeat Event Track : {0}", evtstr));
        GrowthPush.GetInstance().TrackEvent(evtstr);
    }
}
