using UnityEngine;

public class TileScriptForBlackHole : MonoBehaviour {

	private Vector3 blackHoleTargetPosition;
	private Vector3 initialPosition;
	private Vector3 initialScale;
	public float index;
	private float distance;

	private Vector3 gravityVector = Vector3.zero;

	// Use this for initialization
	void Start () {
		// Aim 45% of the way from the tile towards a point 30 units along x and index units up
		// from the black hole.
		blackHoleTargetPosition = Vector3.Lerp(this.transform.position, Camera.main.GetComponent<AltitudeEvents>().blackHole.transform.position + new Vector3(30,index,0),0.45f);
		gravityVector = blackHoleTargetPosition - this.transform.position;
		gravityVector = gravityVector.normalized;
		initialPosition = this.transform.position;
		initialScale = transform.localScale;
		distance = Vector3.Distance(blackHoleTargetPosition, initialPosition);
	}
	
	void FixedUpdate () {

		// Pull at a constant acceleration, whatever the mass, along the direction fixed in Start.
		transform.GetComponent<Rigidbody> ().AddForce (gravityVector * 1.5f, ForceMode.Acceleration);


		// Calculate scale factor based on the distance travelled from the initial position
		float scaleFactor = Mathf.Lerp(1, 0, Mathf.InverseLerp(0, distance, Mathf.Clamp(Vector3.Distance(transform.position, initialPosition), 0, distance)));
		// Scale falls linearly to zero over the start distance, so the tile is destroyed after
		// about 95% of it.
		transform.localScale = initialScale * scaleFactor;

		// Check if the object is near the black hole
		if (scaleFactor < 0.05f)
		{
			// Destroy the object
			Destroy(gameObject);
		}
	}

}
