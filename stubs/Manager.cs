// Stand-in for the app-store purchase check (Manager): answers unpaid; only a test's own call sets another answer.
using System;
using System.Collections;
using UnityEngine;

public class Manager : MonoBehaviour
{
    public static string Answer = "unpaid";

    public void ValidateApp(Action<string> callback)
    {
        StartCoroutine(Reply(callback));
    }

    IEnumerator Reply(Action<string> callback)
    {
        yield return null;
        callback(Answer);
    }
}
