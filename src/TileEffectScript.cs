/*
 * Plays the visual feedback for placed tiles. Effect triggers one of the child frame objects,
 * chosen by combo. tileIncreaseEffect spawns a one-off particle burst sized and coloured like the
 * tile, and it falls after a pause and is destroyed when finished. playLastTileEffect moves and
 * replays a single assigned particle system.
 */
using UnityEngine;

public class TileEffectScript : MonoBehaviour
{
    public ParticleSystem tileIncreaseEffectPrefab;
    public ParticleSystem lastTileEffect;

    private GameObject[] frames;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Rebuilds frames from the current children on every call. combo % 3 picks child 0, 1 or 2, so
    /// combo 4 uses child 1, and at least three children must exist.
    /// </summary>
    public void Effect(Transform t, int combo)
    {
        frames = new GameObject[transform.childCount];

        for (int i = 0; i < transform.childCount; ++i)
        {
            frames[i] = transform.GetChild(i).gameObject;
        }

        combo = combo % 3;

        frames[combo].GetComponent<SingleTileEffect>().StartEffect(t);
    }

    public void tileIncreaseEffect(Transform t, Color32 color)
    {

        ParticleSystem particleSyst = Instantiate(tileIncreaseEffectPrefab);
        particleSyst.transform.position = new Vector3(t.position.x, t.position.y, t.position.z);
        // The burst is scaled down from the tile, to 0.18 of its width and depth and 0.11 of its
        // height.
        particleSyst.transform.localScale = new Vector3(t.localScale.x * 0.18f, t.localScale.y * 0.11f, t.localScale.z * 0.18f);

        color.a = 255;
        var psMain = particleSyst.main;

        if (Camera.main.transform.position.y > 230f)
        {
            psMain.startSpeed = 4.5f;
        }

        psMain.startColor = (Color)color;
        psMain.gravityModifier = 0f;

        particleSyst.Play();
        StartCoroutine(addGravityModifier(particleSyst));
    }

    /// <summary>
    /// Particles drift without gravity for 0.35 s, then fall with gravity 1.8. The system's object
    /// is destroyed once it stops playing.
    /// </summary>
    private System.Collections.IEnumerator addGravityModifier(ParticleSystem particleSyst)
    {
        yield return new WaitForSeconds(0.35f);
        var psMain = particleSyst.main;
        psMain.gravityModifier = 1.8f;
        while (particleSyst.isPlaying)
        {
            yield return null;
        }
        Destroy(particleSyst.gameObject);
    }

    public void playLastTileEffect(Transform t, Color32 color)
    {
        lastTileEffect.transform.position = new Vector3(t.position.x, t.position.y - 0.45f, t.position.z);
        lastTileEffect.transform.localScale = new Vector3(t.localScale.x * 0.18f, t.localScale.y * 0.11f, t.localScale.z * 0.18f);
        var psMain = lastTileEffect.main;
        Debug.Log("playLastTileEffect color: " + color);
        // Alpha 225 makes the final-tile burst slightly see-through, unlike the opaque grow burst.
        color.a = 225;
        psMain.startColor = (Color)color;
        lastTileEffect.Play();
    }
}
