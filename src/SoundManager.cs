/*
 * Plays the game's audio through several AudioSources: musicSource holds one looping track (game
 * music or the cosmic sound), blackHoleAudioSource holds one looping clip shared by the Saturn and
 * black-hole sounds, and the player, button and rubble sources play one-shot effects. A rubble
 * sound sets a flag that makes the next tile-sound call play nothing. Tile pitch climbs over
 * consecutive combos and falls back to 1 when the combo drops to one.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {

	public AudioClip tileSound;
	public AudioClip buttonClickSound;
	public AudioClip rubbleSound1;
	public AudioClip rubbleSound2;
    public AudioClip blockIncreaseSound;
    public AudioSource audioSource;
	public AudioSource playerAudioSource;
    public AudioSource musicSource;
    public AudioSource blackHoleAudioSource;
    public AudioSource buttonAudioSource;
	public AudioSource rubbleAudioSource;

    public AudioClip gameMusic;
    public AudioClip cosmicSound;
    public AudioClip blackHoleSound;
    public AudioClip saturnSound;
    public AudioClip lastTileSound;

	/// <summary>
	/// Set by playRubbleSound; cleared by the next playTileSound, which then returns silently, or
	/// by playLastTileSound.
	/// </summary>
	private bool playingRubbleSound = false;
 	/// <summary>
 	/// Kept between playTileSound calls so the pitch can climb across a run of combos.
 	/// </summary>
 	private float pitch = 1;

    public void PlayMusicGame() {
        PlayMusic(gameMusic, true, 0.75f);
    }

    public void PlayCosmicSound() {
        PlayMusic(cosmicSound, true, 1);
    }
    /// <summary>
    /// Stopping the previous clip before swapping keeps just one track on musicSource; the new clip
    /// starts from its beginning.
    /// </summary>
    void PlayMusic(AudioClip a, bool isLooping, float volume) {
        if (musicSource != null && musicSource.clip != null) {
            musicSource.Stop();
        }
        musicSource.clip = a;
        musicSource.loop = isLooping;
        musicSource.volume = volume;
        musicSource.Play();
        
    }

    public void changeCosmicSoundVolume(float volume) {
         if (musicSource.volume != volume) {
            musicSource.volume = volume;
    	}
    }

    public void stopCosmicSound() {
         
            musicSource.Stop();
    	
    }

    public void PlaySaturnSound() {
        PlaySaturnMusic(saturnSound, true, 1);
    }

    /// <summary>
    /// Saturn and black-hole sounds share blackHoleAudioSource, so starting one replaces the other,
    /// and either stop method silences whichever is playing.
    /// </summary>
    void PlaySaturnMusic(AudioClip a, bool isLooping, float volume) {
        if (blackHoleAudioSource != null && blackHoleAudioSource.clip != null) {
            blackHoleAudioSource.Stop();
        }
        blackHoleAudioSource.clip = a;
        blackHoleAudioSource.loop = isLooping;
        blackHoleAudioSource.volume = volume;
        blackHoleAudioSource.Play();
        
    }

    public void changeSaturnSoundVolume(float volume) {
         if (blackHoleAudioSource.volume != volume) {
            blackHoleAudioSource.volume = volume;

            Debug.Log("changeSaturnSoundVolume: "+volume);
        }
    }

    public void stopSaturnSound() {
         
            blackHoleAudioSource.Stop();
    	
    }

    public void PlayBlackHoleSound() {
        PlayBlackHoleMusic(blackHoleSound, true, 1);
    }
    void PlayBlackHoleMusic(AudioClip a, bool isLooping, float volume) {
        if (blackHoleAudioSource != null && blackHoleAudioSource.clip != null) {
            blackHoleAudioSource.Stop();
        }
        blackHoleAudioSource.clip = a;
        blackHoleAudioSource.loop = isLooping;
        blackHoleAudioSource.volume = volume;
        blackHoleAudioSource.Play();
        
    }

    public void changeBlackHoleSoundVolume(float volume) {
         if (blackHoleAudioSource.volume != volume) {
            blackHoleAudioSource.volume = volume;
        }
    }

    public void stopBlackHoleSound() {
         
            blackHoleAudioSource.Stop();
    	
    }



	/// <summary>
	/// Sets the source pitch to 1 for this clip but leaves the combo pitch field as it is; clearing
	/// the flag lets the next tile sound play.
	/// </summary>
	public void playLastTileSound() {
			playerAudioSource.pitch = 1;
			playerAudioSource.volume = 1;
			playerAudioSource.PlayOneShot(lastTileSound);
			if (playingRubbleSound) {
				playingRubbleSound = false;
			}
	}
    public void playTileSound(int combo) {
    	if (playingRubbleSound) {
    		playingRubbleSound = false;
    		return;
    	}

    	if (playerAudioSource != null) {
            playerAudioSource.Stop();
        }
    	// Example: combos 2, 3, 4 give pitch 1.025, 1.05, 1.075. Growth stops once pitch passes 2,
    	// and the value then holds. A combo of 1 or less resets it to 1.
    	if (combo > 1 && (pitch <= 2)) {
    		pitch = pitch+0.025f;
    	} else if (combo <= 1) {
    		pitch = 1;
    	}

    	playerAudioSource.pitch = pitch;
    	playerAudioSource.volume = 1;
    	playerAudioSource.PlayOneShot(tileSound);
	}

	public void playButtonClickSound() {
    	if (buttonAudioSource != null) {
            buttonAudioSource.Stop();
        }
    	buttonAudioSource.volume = 0.28f;
    	buttonAudioSource.PlayOneShot(buttonClickSound);
    }




	public void playRubbleSound(Transform t) {
		// Rubble above this height plays nothing and leaves the flag unset.
		if (t.position.y > 1638) {
			return;
		}
		playingRubbleSound = true;
    	if (rubbleAudioSource != null) {
            rubbleAudioSource.Stop();
        }
    	var sound = rubbleSound1;
    	// This local shadows the pitch field, so rubble pitch never disturbs the tile combo pitch.
    	var pitch = 1.1f;
        // One coin toss picks which of the two rubble clips plays, another the pitch.
        if(Random.value < 0.5) {
		    sound = rubbleSound1;
		} else {
		    sound = rubbleSound2;
		}
        if(Random.value < 0.5) {
		    pitch = 1.1f;
		} else {
		    pitch = 0.92f;
		}
    	rubbleAudioSource.volume = 0.65f;
    	rubbleAudioSource.pitch = pitch;
    	rubbleAudioSource.PlayOneShot(sound);
	}

     public void playBlockIncreaseSound() {
    	if (playerAudioSource != null) {
            playerAudioSource.Stop();
        }

    	playerAudioSource.volume = 0.5f;
    	// Each call gets a random pitch between 0.8 and 1, so repeated sounds vary.
    	playerAudioSource.pitch = Random.Range(0.8f, 1f);
    	playerAudioSource.PlayOneShot(blockIncreaseSound);
	}

}
