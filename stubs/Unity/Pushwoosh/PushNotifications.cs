// Stand-in for the Pushwoosh Unity SDK's PushNotifications component: no push service here; registration is printed.
using UnityEngine;

public class PushNotifications : MonoBehaviour {
	void Start() { Debug.Log("[Pushwoosh] register for push notifications: no push service"); }
}
