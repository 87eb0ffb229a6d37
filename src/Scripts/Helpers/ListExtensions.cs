/*
 * Random helpers built on UnityEngine.Random: a weighted index pick and an in-place shuffle, each
 * logging a warning instead of throwing.
 */
using System.Collections.Generic;

public static class ListExtensions {
	// an index picked with a chance proportional to its weight
	public static int RandomIndex(List<int> probabilities) {
		try {
			int total = 0;
			foreach (int p in probabilities) {
				total += p > 0 ? p : 0;
			}
			// With no positive weight, every index is equally likely; an empty list gives Range(0,
			// 0), which is 0.
			if (total <= 0) {
				return UnityEngine.Random.Range(0, probabilities.Count);
			}
			// For example, weights [2, 0, 3] total 5; a roll of 3 passes index 0 (leaving 1),
			// skips the zero weight, and is below 3, so the result is index 2.
			int roll = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < probabilities.Count; i++) {
				if (probabilities[i] <= 0) {
					continue;
				}
				if (roll < probabilities[i]) {
					return i;
				}
				roll -= probabilities[i];
			}
		}
		catch {
			Logging.LogWarning("[ListExtensions] RandomIndex dropped");
		}
		return 0;
	}
	
	public static void Shuffle<T>(this IList<T> list) {
		try {
			for (int i = list.Count - 1; i > 0; i--) {
				int j = UnityEngine.Random.Range(0, i + 1);
				T item = list[i];
				list[i] = list[j];
				list[j] = item;
			}
		}
		catch {
			Logging.LogWarning("[ListExtensions] Shuffle dropped");
		}
	}
}
