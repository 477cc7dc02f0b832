/*
 * Turns UnityWebRequest downloads into awaitable Tasks. A caller reserves an id with AddTaskId and
 * then calls DownloadAsync, which stores a completion source and a started request under that id.
 * Update polls the pending ids each frame and completes or faults the matching Task when its
 * request is done.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class UnityWebRequestAsync : MonoBehaviour
{
    private Dictionary<int, TaskCompletionSource<bool>> tcsDic = new Dictionary<int, TaskCompletionSource<bool>>();
    public Dictionary<int, UnityWebRequest> requestDic = new Dictionary<int, UnityWebRequest>();
    /// <summary>
    /// The last id issued. Both addTask and DownloadAsync key their entries by this value, so they
    /// rely on AddTaskId having just run.
    /// </summary>
    private int currTaskId;

    /// <summary>
    /// Created on the first AddTaskId. Until then Update and Destory do nothing.
    /// </summary>
    private List<int> keyList;

    public void Destory()
    {
        if (keyList == null)
            return;
        for (int i = 0; i < keyList.Count; i++)
        {
            requestDic[keyList[i]]?.Dispose();
        }
    }

    public void Update()
    {
        if (keyList == null)
            return;
        // Every branch either returns or ends the pass, so each frame settles at most one task.
        for (int i = 0; i < keyList.Count; i++)
        {
            int key = keyList[i];
            var tcs = this.tcsDic[key];
            var request = requestDic[key];

            if (tcs.Task.IsCompleted)
            {
                removeTask(key);
                return;
            }

            if (tcs.Task.IsCanceled)
            {
                removeTask(key);
                return;
            }

            if (!request.isDone)
            {
                return;
            }

            // A finished request with an error text faults the Task. Awaiting callers then see
            // that exception.
            if (!string.IsNullOrEmpty(request.error))
            {
                removeTask(key);
                tcs.SetException(new Exception($"request error: {request.error}"));
                
                return;
            }
            // Success completes the Task with true, and the entries are removed afterwards.
            tcs.SetResult(true);
            removeTask(key);
        }
    }

    public int AddTaskId()
    {
        currTaskId++;
        if (keyList == null)
        {
            keyList = new List<int>();
        }
        keyList.Add(currTaskId);
        return currTaskId;
    }

    private TaskCompletionSource<bool> addTask()
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        tcsDic.Add(currTaskId, tcs);
        return tcs;
    }

    private void removeTask(int id)
    {
        if (tcsDic.ContainsKey(id))
        {
            tcsDic.Remove(id);
        }

        if (requestDic.ContainsKey(id))
        {
            requestDic[id].Dispose();
            requestDic.Remove(id);
        }

        keyList.Remove(id);
    }

    public Task<bool> DownloadAsync(string url)
    {
        TaskCompletionSource<bool> tcs = addTask();

        // Only spaces are escaped. Other characters pass through unchanged.
        url = url.Replace(" ", "%20");

        UnityWebRequest request = UnityWebRequest.Get(url);



        // Starts the transfer right away. Completion is detected by polling isDone in Update, not
        // through the returned operation.
        request.SendWebRequest();

        requestDic.Add(currTaskId, request);


        return tcs.Task;
    }
    public Task<bool> DownloadAsync(string url, DownloadHandler handler)
    {
        TaskCompletionSource<bool> tcs = addTask();

        url = url.Replace(" ", "%20");

        UnityWebRequest request = UnityWebRequest.Get(url);
        // A custom handler such as DownloadHandlerTexture replaces the default buffer, so the
        // result is read from the handler.
        request.downloadHandler = handler;
        request.SendWebRequest();

        requestDic.Add(currTaskId, request);


        return tcs.Task;
    }
}
