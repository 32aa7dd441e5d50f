using UnityEngine;

/*
 * A simple script to add to any GameObject that you want to have removed
 * from the scene after a period of time
 */
public class DestroyByTime : MonoBehaviour {

	// object life time in seconds
	public float lifetime;

	void Start () {
		// Destroy with a delay schedules removal after lifetime seconds; zero removes it at the
		// end of this frame.
		Destroy(gameObject, lifetime);
	}
}
