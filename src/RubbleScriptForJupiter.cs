using UnityEngine;

public class RubbleScriptForJupiter : MonoBehaviour {

	private Vector3 initialPosition;
	private Vector3 initialScale;
	private float distance;

	private Vector3 gravityVector = Vector3.zero;

	// Use this for initialization
	void Start () {
		// Pull towards Jupiter, the planet shown in this height band.
		Vector3 jupiterPosition = Camera.main.GetComponent<AltitudeEvents>().jupiter.transform.position;
		gravityVector = jupiterPosition - this.transform.position;
		gravityVector = gravityVector.normalized;
		initialPosition = this.transform.position;
		initialScale = transform.localScale;
		distance = Vector3.Distance(jupiterPosition, initialPosition);
	}

	void FixedUpdate () {

		// Pull at a constant acceleration, whatever the mass, along the direction fixed in Start.
		transform.GetComponent<Rigidbody> ().AddForce (gravityVector * 30f, ForceMode.Acceleration);

		// The piece shrinks with the distance travelled and vanishes before it reaches the planet.
		float scaleFactor = Mathf.Lerp(1, 0, Mathf.InverseLerp(0, distance, Mathf.Clamp(Vector3.Distance(transform.position, initialPosition), 0, distance)));
		transform.localScale = initialScale * scaleFactor;

		if (scaleFactor < 0.05f)
		{
			Destroy(gameObject);
		}
	}

}
