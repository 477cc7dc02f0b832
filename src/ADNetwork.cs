/*
 * Loads remote content into UI objects. A JSON text payload fills a Text component, and an image
 * payload becomes the sprite of an Image component. Each load claims a task id from
 * UnityWebRequestAsync and then awaits its download. The optional callback runs after the UI has
 * been updated.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Privacy
{
    public string content;
}
public class ADNetwork : MonoBehaviour
{
    private UnityWebRequestAsync webRequestAsync;
    void Awake()
    {
        // The request helper lives on this same GameObject, so its Update polling runs alongside
        // this component.
        this.webRequestAsync = this.gameObject.GetOrAddComponent<UnityWebRequestAsync>();
    }

    void Start()
    {
       
    }


    public void LoadRequest(string url, RemoteType type, GameObject gameObject, Action call = null)
    {
        // RemoteType values other than Image and Text are ignored, and no callback is invoked for
        // them.
        switch (type)
        {
            case RemoteType.Image:
                GetRemoteImage(url, gameObject, call);
                break;
            case RemoteType.Text:
                GetRemoteText(url, gameObject, call);
                break;
        }
    }


    private async void GetRemoteText(string uri, GameObject gameObject, Action call = null)
    {
        // AddTaskId must come before DownloadAsync, because DownloadAsync files its request under
        // the most recently issued id.
        int id = webRequestAsync.AddTaskId();
        await webRequestAsync.DownloadAsync(uri);
        var json = webRequestAsync.requestDic[id].downloadHandler.text;

        // JsonUtility maps the JSON field named content onto Privacy.content.
        Privacy privacy = JsonUtility.FromJson<Privacy>(json);

        if (webRequestAsync.requestDic[id].isNetworkError)
        {
            Debug.LogError("Error While Sending: " + webRequestAsync.requestDic[id].error);
        }
        else
        {
            gameObject.GetComponent<Text>().text = privacy.content;
            if (call != null)
            {
                call.Invoke();
            }
        }
    }
    private async void GetRemoteImage(string uri, GameObject gameObject, Action call = null)
    {
        webRequestAsync.AddTaskId();
        // Passing true keeps the texture readable on the CPU.
        var downloadTexture = new DownloadHandlerTexture(true);
        await webRequestAsync.DownloadAsync(uri, downloadTexture);

        var texture = downloadTexture.texture;
        // The sprite covers the whole texture, with its pivot at the bottom-left corner.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        gameObject.GetComponent<Image>().sprite = sprite;
        if (call != null)
        {
            call.Invoke();
        }
    }
}
