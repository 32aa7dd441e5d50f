using UnityEngine;

public class RemoveRubble : MonoBehaviour {

	// remove objects on collision
	void OnCollisionEnter(Collision col){
		// Removes whatever collides with this object, not this object itself, with no check on tag
		// or type.
		Destroy(col.gameObject);
	}
}
