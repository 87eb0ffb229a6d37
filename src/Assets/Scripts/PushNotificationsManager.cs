/*
 * Adds a PushNotifications component to this GameObject on the first Prepare call only.
 */
using UnityEngine;

public class PushNotificationsManager : Singleton<PushNotificationsManager> {
	PushNotifications notif;
	
	public void Prepare() {
		if ( notif == null ) {
			notif = gameObject.AddComponent<PushNotifications>();
		}
	}
}
