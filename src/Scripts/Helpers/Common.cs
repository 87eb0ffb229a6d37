using UnityEngine;

public static class Common {
	// makes one copy of a template and drops it, so that later copies are made from a warmed-up template
	public static void PrepareInstanciate(Object prefab) {
		try {
			if (prefab == null) {
				return;
			}
			Object copy = Object.Instantiate(prefab);
			Component component = copy as Component;
			Object.Destroy(component != null ? component.gameObject : copy);
		}
		catch {
			Logging.LogWarning("[Common] PrepareInstanciate dropped");
		}
	}
}
