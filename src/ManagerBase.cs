/*
 * Caches the scene's SoundManager, searching the scene again whenever the cached reference is
 * null.
 */
using UnityEngine;

public class ManagerBase : MonoBehaviour {

	private SoundManager _soundManager;

	public SoundManager soundManager {
		get {
			if ( _soundManager == null ) { _soundManager = Object.FindObjectOfType<SoundManager> (); }
			return _soundManager;
		}
	}
}
