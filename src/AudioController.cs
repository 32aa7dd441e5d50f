/*
 * Restarts the assigned AudioSource from the beginning whenever playAudio is called, and does
 * nothing if no source is set.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {

    }

    public void playAudio()
    {
        if (audioSource != null)
        {
            audioSource.Stop();
            // start audio
            audioSource.Play();
        }
    }
}
