/*
 * Moves the main camera at the end of a game and back to the menu view. activate starts or stops a
 * per-frame SmoothDamp glide toward a fixed x/z point above the camera, and moveToStartPosition
 * runs a coroutine that glides it back to the menu position, then shows the menu through
 * gameScript.
 */
using UnityEngine;
using System.Collections;

public class endGameMoving : MonoBehaviour
{
	//camera end game moving
	private bool isMoving = false;
	private bool hasArrived = false;
	private Vector3 targetPosition;
	private bool direction = false;
	private gameScript gameScriptReference;
	private Vector3 velocity = Vector3.zero;

	//Use this for initialization
	void Start () {
		gameScriptReference = GameObject.Find ("GameController").GetComponent<gameScript> ();
	}

	public void activate(bool active){
		isMoving = active;
		hasArrived = false;
		// The target height is taken once, at activation: a camera at y=100 aims for y=115.2.
		targetPosition = new Vector3 (-38.8f ,Camera.main.transform.position.y + 15.2f, -38.8f);
		// Clearing velocity keeps a new glide from inheriting speed left over from the previous
		// one.
		velocity = Vector3.zero;
	}

	void Update (){
		if (isMoving){
			// The camera moves towards lower x, so it stops within 0.5 of the target. hasArrived
			// keeps it from moving again until activate is called.
			if (Camera.main.transform.position.x < targetPosition.x + 0.5f) {
				hasArrived = true;
				isMoving = false;
			} else if (!hasArrived){
				Camera.main.transform.position = Vector3.SmoothDamp(Camera.main.transform.position, targetPosition, ref velocity,  0.75f, 18.5f);
			}
		}
	}

	void changeDirection (){
		direction = !direction;
	}

	public void moveToStartPosition () {
		StartCoroutine("moveCamera");
	}

	IEnumerator moveCamera (){

		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (false);

		Vector3 cameraInitialPosition = new Vector3 (-26.6f, 27.6f, -26.6f);
		Vector3 currentVelocity = Vector3.zero;
		// SmoothDamp only approaches 27.6, so the loop stops just above it, at 27.63.
		while (Camera.main.transform.position.y >= 27.63f  && (!gameScriptReference.inGame () && !gameScriptReference.isStartFromTheBestHeight)) {
			Camera.main.transform.position = Vector3.SmoothDamp (Camera.main.transform.position, cameraInitialPosition, ref currentVelocity, 0.5f, 475f);
			yield return null;
		}
		gameScriptReference.menuPanelShow ();
		Camera.main.transform.Find ("Plane (remove tiles and rubble)").gameObject.SetActive (true);
	}
}
