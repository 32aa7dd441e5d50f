using UnityEngine;

public class RubbleScriptForSaturn : ManagerBase {

	private Vector3 initialPosition;
	private Vector3 initialScale;
	private float distance;

	private Vector3 gravityVector = Vector3.zero;

	// Use this for initialization
	void Start () {
		// Pull towards Saturn, the planet shown in this height band, with its sound playing.
		Vector3 saturnPosition = Camera.main.GetComponent<AltitudeEvents>().saturn.transform.position;
		gravityVector = saturnPosition - this.transform.position;
		gravityVector = gravityVector.normalized;
		initialPosition = this.transform.position;
		initialScale = transform.localScale;
		distance = Vector3.Distance(saturnPosition, initialPosition);
		soundManager.PlaySaturnSound();
	}

	void FixedUpdate () {

		// Pull at a constant acceleration, whatever the mass, along the direction fixed in Start.
		transform.GetComponent<Rigidbody> ().AddForce (gravityVector * 30f, ForceMode.Acceleration);

		// The piece shrinks with the distance travelled, and its sound fades with it.
		float scaleFactor = Mathf.Lerp(1, 0, Mathf.InverseLerp(0, distance, Mathf.Clamp(Vector3.Distance(transform.position, initialPosition), 0, distance)));
		transform.localScale = initialScale * scaleFactor;
		soundManager.changeSaturnSoundVolume(scaleFactor);

		if (scaleFactor < 0.05f)
		{
			soundManager.stopSaturnSound();
			Destroy(gameObject);
		}
	}

}
