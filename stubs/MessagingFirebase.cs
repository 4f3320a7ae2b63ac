// Stand-in for Firebase Cloud Messaging (the messaging service): reports once, after every Start has run, that it is set up.
using System;
using System.Collections;
using UnityEngine;

public class MessagingFirebase : MonoBehaviour
{
    public static MessagingFirebase Instance;
    public Action<bool> OnMessaginFirebaseResponse;

    void Awake()
    {
        Instance = this;
    }

    IEnumerator Start()
    {
        yield return null;
        if (OnMessaginFirebaseResponse != null) OnMessaginFirebaseResponse(true);
    }
}
