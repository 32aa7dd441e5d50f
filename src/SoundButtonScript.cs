using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Start restores only the sprite from PlayerPrefs, not AudioListener.pause; with no saved key the
/// editor sprite stays.
/// </summary>
public class SoundButtonScript : ManagerBase {
    //mesure de securite attribut l'image du haut parleur et l’'audio source associée a leurs prefab
    public Sprite soundsOn;
    public Sprite soundsOff;
    public UnityEngine.UI.Image soundsButtonImage;
    public AudioSource playerAudioSource;


    // Use this for initialization
    private void Start() {
        //chargée de l'image du haut parleur ressort la valeure qui c'est ete écrit dans le dossier de sauvegarde playerprefs
        if (PlayerPrefs.HasKey("PlaySound") && PlayerPrefs.GetInt("PlaySound") == 1)
            soundsButtonImage.sprite = soundsOn;
        else if (PlayerPrefs.HasKey("PlaySound") && PlayerPrefs.GetInt("PlaySound") == 0)
            soundsButtonImage.sprite = soundsOff;
    }


    public void switchSound () {
        //instructions que l'ont execute quand on appuye sur le bouton principalement antimute et mute et reécrit la valeur dans playerPrefs
        if (AudioListener.pause == false) {
            AudioListener.pause = true;
            soundsButtonImage.sprite = soundsOff;
            PlayerPrefs.SetInt("PlaySound", 0);
        } else if (AudioListener.pause == true) {
            if (playerAudioSource != null) {
                // Stopping first keeps the paused clip from resuming mid-play once the listener
                // unpauses.
                playerAudioSource.Stop();
            }

            AudioListener.pause = false;
            soundsButtonImage.sprite = soundsOn;
            PlayerPrefs.SetInt("PlaySound", 1);
            // Played after unpausing so it is heard; muting plays no click.
            soundManager.playButtonClickSound();
        }
    }
}
