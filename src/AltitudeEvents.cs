/*
 * Uses the local height of the object it is attached to as an altitude that drives the scene. Each
 * frame, Update checks that height against overlapping bands to switch scenery and its audio on or
 * off, play or stop star particles, blend lighting and gravity, and fade looping sounds through
 * the shared gameScript's soundManager. Start caches the gameScript on the GameController object,
 * records the asteroid prefabs' positions and hides all banded scenery, so nothing shows until
 * Update finds its band. Between 630 and 700 it starts the SpawnWaves coroutine once, guarded by
 * spawnWavesStart. Above 1667 during play it sets the state to gameCompleted and runs
 * GameCompleted, which moves this transform through GameCompletedCameraMoving and hands the
 * stack's tiles to TileScriptForBlackHole.
 */
using UnityEngine;
using System.Collections;

public class AltitudeEvents : MonoBehaviour
{
    public GameObject airBalloon;
    public GameObject airBalloonAudio;
    public GameObject clouds;
    public GameObject helicopter;
    public GameObject helicopterAudio;
    public GameObject boeing;
    public GameObject boeingAudio;
    public GameObject backgroundSkyParticles;
    public ParticleSystem cameraStarParticles;
    public ParticleSystem blackHoleStarParticles;
    public GameObject internationalSpaceStation;
    public GameObject moon;
    public GameObject mars;
    public GameObject martiansShip;
    public GameObject[] asteroids;
    public GameObject jupiter;
    public GameObject saturn;
    public GameObject uranus;
    public GameObject neptune;
    public GameObject blackHole;
    public GameObject reverseTileButton;
    /// <summary>
    /// stackLight dims while SpaceLightForStack brightens across heights 230 to 250; see the
    /// lighting block in Update.
    /// </summary>
    public Light stackLight;
    public Light stackOppositeLight;
    public Light SpaceLight;
    public Light SpaceLightForStack;
    /// <summary>
    /// Ambient light is ambientColor1 below 230 and ambientColor2 above 250.1, blended in between.
    /// </summary>
    Color ambientColor1, ambientColor2;
    gameScript gameScriptReference;
    /// <summary>
    /// Set while a SpawnWaves coroutine runs, so Update starts no second one; the coroutine clears
    /// it when it ends.
    /// </summary>
    bool spawnWavesStart;

    /// <summary>
    /// Filled in Start from the asteroid prefabs' own positions; spawning picks a random index
    /// into it.
    /// </summary>
    [HideInInspector] public Vector3[] asteroidsStartPositions;

    void Start()
    {
        // If no object named GameController exists, or it has no gameScript component, the later
        // calls throw, and this reference is used every frame.
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
        ambientColor1 = new Color(.64f, .64f, .64f);
        ambientColor2 = new Color(.365f, .365f, .365f);
        // Captured once here, so later moves of the asteroid objects do not change where
        // SpawnWaves places copies.
        asteroidsStartPositions = System.Array.ConvertAll(asteroids, asteroid => asteroid.transform.position);

        // Hidden at start so that only the band checks in Update bring scenery back.
        airBalloon.SetActive(false);
        airBalloonAudio.SetActive(false);
        clouds.SetActive(false);
        helicopter.SetActive(false);
        helicopterAudio.SetActive(false);
        boeing.SetActive(false);
        boeingAudio.SetActive(false);
        internationalSpaceStation.SetActive(false);
        moon.SetActive(false);
        mars.SetActive(false);
        jupiter.SetActive(false);
        saturn.SetActive(false);
        uranus.SetActive(false);
        neptune.SetActive(false);
        blackHole.SetActive(false);
    }
    private void Update()
    {
        // The button shows only while a game is running and the score is above 1, so at score 0 or
        // 1 it stays hidden.
        if (gameScriptReference.score > 1 && gameScriptReference.inGame())
        {
            reverseTileButton.SetActive(true);
        } 
        else
        {
            reverseTileButton.SetActive(false);
        }

        // The bands below use strict bounds, so an object is hidden at its exact edge values; the
        // bands overlap, and at 100, for example, both the balloon and the helicopter are shown.
        if (transform.localPosition.y > 55 && transform.localPosition.y < 138)
        {
            airBalloon.SetActive(true);
            airBalloonAudio.SetActive(true);
            clouds.SetActive(true);
        }
        else
        {
            airBalloon.SetActive(false);
            airBalloonAudio.SetActive(false);
            clouds.SetActive(false);
        }

        if (transform.localPosition.y > 92 && transform.localPosition.y < 178)
        {
            helicopter.SetActive(true);
            helicopterAudio.SetActive(true);
        }
        else
        {
            helicopter.SetActive(false);
            helicopterAudio.SetActive(false);
        }

        if (transform.localPosition.y > 165 && transform.localPosition.y < 217)
        {
            boeing.SetActive(true);
            boeingAudio.SetActive(true);
        }
        else
        {
            boeing.SetActive(false);
            boeingAudio.SetActive(false);
        }

        if (transform.localPosition.y > 164 && transform.localPosition.y < 297)
        {
            backgroundSkyParticles.SetActive(true);
        } else
        {
            backgroundSkyParticles.SetActive(false);
        }

        // The camera star field runs from 185 to 1645 and the black hole star field starts at
        // 1640, so both play between 1640 and 1645; Play and Stop are called only when the state
        // changes, so neither system restarts each frame.
        if (transform.localPosition.y > 185 && transform.localPosition.y < 1645)
        {
            if (!cameraStarParticles.isPlaying)
            {
                cameraStarParticles.Play();
            }
        }
        else
        {
            if (cameraStarParticles.isPlaying)
            {
                cameraStarParticles.Stop();
            }
        }

        if (transform.localPosition.y >= 1640 && transform.localPosition.y < 1800)
        {
            if (!blackHoleStarParticles.isPlaying)
            {
                blackHoleStarParticles.Play();
            }
        }
        else
        {
            if (blackHoleStarParticles.isPlaying)
            {
                blackHoleStarParticles.Stop();
            }
        }

        // Between 230 and 250.1 the lights blend by height: at 240 InverseLerp gives 0.5, so
        // ambient is halfway between the two colours, SpaceLightForStack is 0.5 and stackLight is
        // 0.5, which never drops below 0.2; at exactly 230 or 250.1 no branch runs and the last
        // values stay.
        if (transform.localPosition.y > 230 && transform.localPosition.y < 250.1f)
        {
            RenderSettings.ambientLight = Color.Lerp(ambientColor1, ambientColor2, Mathf.InverseLerp(230, 250, transform.localPosition.y));
            SpaceLightForStack.intensity = Mathf.InverseLerp(230, 250, transform.localPosition.y);
            stackLight.intensity = Mathf.Clamp(1 - Mathf.InverseLerp(230, 250, transform.localPosition.y), .2f, 1);
        }
        else if (transform.localPosition.y > 250.1f)
        {
            RenderSettings.ambientLight = ambientColor2;
            SpaceLightForStack.intensity = 1;
            stackLight.intensity = .2f;
        } else if (transform.localPosition.y < 230)
        {
            RenderSettings.ambientLight = ambientColor1;
            SpaceLightForStack.intensity = 0;
            stackLight.intensity = 1;
        }

        // Gravity weakens from -21 to 0 across 230 to 275, for example -10.5 at 252.5, and is zero
        // up to 1655; at exactly 230 or 275, and at or above 1655, no branch runs and gravity
        // keeps its last value.
        if (transform.localPosition.y > 230 && transform.localPosition.y < 275)
        {
            Physics.gravity = new Vector3(0, Mathf.Lerp(-21, 0, Mathf.InverseLerp(230, 275, transform.localPosition.y)), 0);
        }
        else if (transform.localPosition.y > 275 && transform.localPosition.y < 1655)
        {
            Physics.gravity = new Vector3(0, 0, 0);
        }
        else if (transform.localPosition.y < 230)
        {
            Physics.gravity = new Vector3(0, -21, 0);
        }
        
        if (transform.localPosition.y > 218 && transform.localPosition.y < 322)
        {
            internationalSpaceStation.SetActive(true);
        } else
        {
            internationalSpaceStation.SetActive(false);
        }

        if (transform.localPosition.y > 275 && transform.localPosition.y < 485)
        {
            moon.SetActive(true);
        }
        else
        {
            moon.SetActive(false);
        }

        // The cosmic sound starts once, flagged by cosmicSoundPlay, and its volume rises from 0 at
        // 232 to 1 at 260, for example 0.5 at 246; it stays at full volume above 260 and stops
        // below 232, while at exactly 232 or 260 nothing changes.
        if (transform.localPosition.y > 232 && transform.localPosition.y < 260)
        {
            if (!cosmicSoundPlay)
            {
                gameScriptReference.soundManager.PlayCosmicSound();
                cosmicSoundPlay = true;
            }
            float volume = Mathf.InverseLerp(232, 260, transform.localPosition.y);
            gameScriptReference.soundManager.changeCosmicSoundVolume(volume);
        } else if (transform.localPosition.y > 260)
        {
            if (!cosmicSoundPlay)
            {
                cosmicSoundPlay = true;
                gameScriptReference.soundManager.PlayCosmicSound();
            }
            gameScriptReference.soundManager.changeCosmicSoundVolume(1);
        } else if (transform.localPosition.y < 232)
        {
            if (cosmicSoundPlay)
            {
                cosmicSoundPlay = false;
                gameScriptReference.soundManager.stopCosmicSound();
            }
        }

        if (transform.localPosition.y > 445 && transform.localPosition.y < 685)
        {
            mars.SetActive(true);
        }
        else
        {
            mars.SetActive(false);
        }

        // The ship is only switched on here; nothing in this class switches it off, so once shown
        // it stays active.
        if (transform.localPosition.y > 494 && transform.localPosition.y < 507 && gameScriptReference.inGame())
        {
            martiansShip.SetActive(true);
        }

        // Update may start SpawnWaves anywhere from 630 to 700, but its loop only runs below 680,
        // so between 680 and 700 the coroutine ends at once and clears the flag.
        if(transform.localPosition.y > 630 && transform.localPosition.y < 700)
        {
            if (!spawnWavesStart)
            {
                spawnWavesStart = true;
                StartCoroutine(SpawnWaves());
            }
        }

        if (transform.localPosition.y > 642 && transform.localPosition.y < 938)
        {
            jupiter.SetActive(true);
        }
        else
        {
            jupiter.SetActive(false);
        }

        if (transform.localPosition.y > 908 && transform.localPosition.y < 1189)
        {
            saturn.SetActive(true);
        }
        else
        {
            saturn.SetActive(false);
        }

        if (transform.localPosition.y > 1150 && transform.localPosition.y < 1420)
        {
            uranus.SetActive(true);
        }
        else
        {
            uranus.SetActive(false);
        }

        if (transform.localPosition.y > 1373 && transform.localPosition.y < 1628)
        {
            neptune.SetActive(true);
        }
        else
        {
            neptune.SetActive(false);
        }

        if (transform.localPosition.y > 1567 && transform.localPosition.y < 1850)
        {
            blackHole.SetActive(true);
        }
        else
        {
            blackHole.SetActive(false);
        }

        // The black hole sound starts once above 1607, and its volume climbs from 0 to 1 by 1667,
        // for example 0.5 at 1637, then holds at 1; at exactly 1607 nothing changes.
        if (transform.localPosition.y > 1607)
        {
            if (!blackHoleSoundPlay)
            {
                gameScriptReference.soundManager.PlayBlackHoleSound();
                blackHoleSoundPlay = true;
            }
            float volume = Mathf.InverseLerp(1607, 1667, transform.localPosition.y);
            gameScriptReference.soundManager.changeBlackHoleSoundVolume(volume);
        }
        else if (transform.localPosition.y < 1607)
        {
            if (blackHoleSoundPlay)
            {
                blackHoleSoundPlay = false;
                gameScriptReference.soundManager.stopBlackHoleSound();
            }
        }

        // Setting gameCompleted makes inGame() false, so this block runs once and the ending is not
        // restarted every frame.
        if (transform.localPosition.y > 1667 && gameScriptReference.inGame())
        {
            // The stack is read before the state changes and is then passed to GameCompleted and
            // on to the camera move.
            GameObject stack = gameScriptReference.newStack;
            gameScriptReference.gameState = gameScript.GameState.gameCompleted;
            Destroy(stack.GetComponent<Stack>().OriginalTile);
            StartCoroutine(GameCompleted(stack));
        }
    }


    /// <summary>
    /// Runs the ending in order: it hides the plane under the main camera, starts the camera move
    /// alongside, waits 2.2 seconds before calling gameCompleted on the gameScript, then releases
    /// the stack's tiles one at a time.
    /// </summary>
    IEnumerator GameCompleted(GameObject stack)
    {
        Camera.main.transform.Find("Plane (remove tiles and rubble)").gameObject.SetActive(false);
        StartCoroutine(GameCompletedCameraMoving(stack));
        yield return new WaitForSeconds(2.2f);

        

        gameScriptReference.gameCompleted();
        // Every child is scheduled for destruction 50 seconds later, so the children stay alive
        // and childCount does not drop while the next loop walks them.
        for (int i = stack.transform.childCount - 1; i >= 0; i--)
        {
            if (stack.transform.GetChild(i).gameObject != null)
            {
                Destroy(stack.transform.GetChild(i).gameObject, 50);
            }
        }



        // Walks from the last child to the first, giving each a Rigidbody if it has none and a
        // TileScriptForBlackHole whose index is 18 divided by the child's position, for example 3
        // for child 6; child 0 gets 18 directly instead of a division by zero; each tile waits
        // 0.35 seconds after the previous one.
        for (int i = stack.transform.childCount - 1; i >= 0; i--)
        {
            if (stack != null && stack.transform.GetChild(i).gameObject != null)
            {
                if (stack.transform.GetChild(i).gameObject.GetComponent<Rigidbody>() == null)
                {
                    stack.transform.GetChild(i).gameObject.AddComponent<Rigidbody>();
                }
                if (i > 0)
                {
                    stack.transform.GetChild(i).gameObject.AddComponent<TileScriptForBlackHole>().index = 18f / i;
                }
                else
                {
                    stack.transform.GetChild(i).gameObject.AddComponent<TileScriptForBlackHole>().index = 18f;
                    
                }
                yield return new WaitForSeconds(.35f);
            }
        }
    }

    /// <summary>
    /// Glides this transform toward (-82, 1784, -159) with SmoothDamp, using a smoothing time of
    /// 0.8 and a speed capped at 25, and turns its yaw from 45 toward 33.16 as z moves from -26.8
    /// to -159; because SmoothDamp only approaches the target, the loop stops once x passes -81.8,
    /// just short of -82, or when the state leaves gameCompleted.
    /// </summary>
    IEnumerator GameCompletedCameraMoving(GameObject stack)
    {
        float currentTime = 0;
        Vector3 currentVelocity = Vector3.zero;
        while (gameScriptReference.gameState == gameScript.GameState.gameCompleted && transform.position.x > (-71 - 10.8f))
        {
            transform.position = Vector3.SmoothDamp(transform.position, new Vector3(-71 - 11, 1784, -159), ref currentVelocity, .8f, 25);
            float yRotation = Mathf.LerpAngle(45, 33.16f, Mathf.InverseLerp(-26.8f, -159, transform.position.z));
            transform.eulerAngles = new Vector3(36.6f, yRotation, 0);

            // currentTime grows by 0.22 per second, so the field of view widens from 22.5 to 23.3
            // over about 4.5 seconds and then holds while the loop continues.
            currentTime += .22f * Time.deltaTime;
            Camera.main.fieldOfView = Mathf.Lerp(22.5f, 23.3f, currentTime);
            yield return null;
        }
    }

    /// <summary>
    /// Track whether each looping sound has been started, so play and stop calls reach the
    /// soundManager only when the band changes.
    /// </summary>
    bool cosmicSoundPlay, blackHoleSoundPlay;

    /// <summary>
    /// Each wave spawns three copies, from asteroids[0] to asteroids[2], so the array needs at
    /// least three entries; each copy appears at a random recorded asteroid position, scaled to 30
    /// to 100 percent of the prefab's scale, and is destroyed after 19.5 seconds; copies are 2.3 to
    /// 4 seconds apart and waves 1.2 to 2.2 seconds apart, and height is checked only before each
    /// wave, so a started wave always finishes.
    /// </summary>
    IEnumerator SpawnWaves()
    {
        while (transform.localPosition.y > 630 && transform.localPosition.y < 680)
        {
            for (int i = 0; i < 3; i++)
            {
                GameObject asteroid = asteroids[i];
                Vector3 spawnPosition = asteroidsStartPositions[Random.Range(0, asteroidsStartPositions.Length)];
                Quaternion spawnRotation = Quaternion.identity;
                GameObject go = Instantiate(asteroid, spawnPosition, spawnRotation);
                go.transform.localScale = Vector3.Lerp(Vector3.zero, go.transform.localScale, Random.Range(.3f, 1));
                Destroy(go, 19.5f);
                yield return new WaitForSeconds(Random.Range(2.3f, 4));
            }
            yield return new WaitForSeconds(Random.Range(1.2f, 2.2f));
        }
        // Clearing the flag lets Update start a new run if the height comes back into range.
        spawnWavesStart = false;
    }
}
