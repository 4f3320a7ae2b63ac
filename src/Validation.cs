/*
 * Waits for the first messaging response, then adds a Manager component to validate the app and
 * reports a store label through OnValidationResponse. Instance is set in Awake, and the object
 * survives scene loads.
 */
using UnityEngine;

public class Validation : MonoBehaviour
{
	public static Validation Instance;
	private Manager m_manager;

	public System.Action<string> OnValidationResponse;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		MessagingFirebase.Instance.OnMessaginFirebaseResponse += HandleMessagingFirebaseResponse;
	}

	void HandleMessagingFirebaseResponse(bool state)
	{
		// Unsubscribing first means validation starts only once, whatever the response state.
		MessagingFirebase.Instance.OnMessaginFirebaseResponse -= HandleMessagingFirebaseResponse;
		Debug.Log("### VALIDATION - START");
		m_manager = gameObject.AddComponent<Manager>();
		System.Action<string> callback = ValidateCallback;
		m_manager.ValidateApp(callback);
	}

	void ValidateCallback(string result){
		// A null result becomes "fail", which matches no check and yields "not_recognized".
		if (result == null) {
			result = "fail";
		}
		string store = null;

		// The first match wins, so a result containing both "valid" and "android" maps to
		// "appstore".
		if (result.Contains("valid")) {
			store = "appstore";
		}else if(result.Contains("android")) {
			store = "google";
		}else if(result.Contains("amazon")){
			store = "amazon";
		}else{
			store = "not_recognized";
		}

		print ("### VALIDATION - CALLBACK SOURCE STORE: " + store);
		if (OnValidationResponse != null) {
			OnValidationResponse (store);
		}
	}
}
