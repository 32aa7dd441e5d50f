/*
 * Drives an achievements panel that, each time it is shown, animates the player's best height
 * climbing from the height reached at the last opening up to the current best, across two sliders
 * that meet at 275. OnEnable reads both heights from DataController.data, saves the current best
 * as the next starting point, and reveals at once every milestone already passed before. It then
 * starts AchievementsPanelStart. That coroutine moves the camera, advances a value each frame,
 * drives the sliders and the height label, and starts fade coroutines as the value crosses each
 * milestone threshold. A milestone image's activeSelf is the shared flag that stops it being
 * revealed twice; resetBestHeight clears those flags and passes the reset on to gameScript.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class AchievementsPanelScript : MonoBehaviour {

    /// <summary>
    /// slider covers heights 0 to 275 and slider2 continues from 275 to 1822, as set in Start;
    /// handle and handle2 are the knobs that the height label is positioned above.
    /// </summary>
    public Slider slider, slider2;
    /// <summary>
    /// Kept hidden until a height above 275 is reached, so slider2 shows no fill before then.
    /// </summary>
    public GameObject slider2FillArea;
    public RectTransform handle, handle2;

    /// <summary>
    /// Moved every frame of the climb to sit above whichever handle is active; its Text component
    /// is cached in text by Start.
    /// </summary>
    public RectTransform textBestHeight;

    /// <summary>
    /// Each milestone has an image that is shown once unlocked and a question mark that is shown
    /// while it is locked.
    /// </summary>
    public GameObject airBalloon;
    public GameObject airBalloonQuestionMark;

    public GameObject helicopter;
    public GameObject helicopterQuestionMark; 

    public GameObject plane;
    public GameObject planeQuestionMark;
     
    /// <summary>
    /// From ISS through BlackHole, each milestone also has a label object that fades in after its
    /// image.
    /// </summary>
    public GameObject ISS;
    public GameObject ISSText;
    public GameObject ISSQuestionMark;

    public GameObject Moon;
    public GameObject MoonText;
    public GameObject MoonQuestionMark;

    public GameObject Mars;
    public GameObject MarsText;
    public GameObject MarsQuestionMark;

    public GameObject Asteroids;
    public GameObject AsteroidsText;
    public GameObject AsteroidsQuestionMark;

    public GameObject Jupiter;
    public GameObject JupiterText;
    public GameObject JupiterQuestionMark;

    public GameObject Saturn;
    public GameObject SaturnText;
    public GameObject SaturnQuestionMark;

    public GameObject Uranus;
    public GameObject UranusText;
    public GameObject UranusQuestionMark;

    public GameObject Neptune;
    public GameObject NeptuneText;
    public GameObject NeptuneQuestionMark;

    public GameObject BlackHole;
    public GameObject BlackHoleText;
    public GameObject BlackHoleQuestionMark;

    /// <summary>
    /// previousBestHeight is where the climb animation starts and currentBestHeight is where it
    /// ends; both are whole numbers read in OnEnable.
    /// </summary>
    int previousBestHeight, currentBestHeight;

    Text text;

    /// <summary>
    /// Used only by resetBestHeight, to pass the reset on.
    /// </summary>
    gameScript gameScriptReference;

    // Use this for initialization
    void Start () {
        // Both ranges meet at 275, the same height at which the climb speeds up and the label
        // switches from handle to handle2.
        slider.minValue = 0;
        slider.maxValue = 275;

        slider2.minValue = 275;
        slider2.maxValue = 1822f;

        text = textBestHeight.gameObject.GetComponent<Text>();

        // GameObject.Find returns null when no active object has that name, so the scene needs an
        // active GameController carrying a gameScript.
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
    }

    /// <summary>
    /// Runs every time the panel is shown; when DataController.data is null, nothing is set up and
    /// no animation starts.
    /// </summary>
    void OnEnable(){
        if(DataController.data != null) {
            previousBestHeight = DataController.data.previousBestHeight;
            currentBestHeight = DataController.data.bestHeight;

            // Decided from the starting height only; the climb loop turns the fill area on later
            // if the value passes 275.
            if (previousBestHeight > 275) {
                slider2FillArea.SetActive(true);
            } 
            else {
                slider2FillArea.SetActive(false);
            }
            
            // Because the starting point is overwritten before the animation plays, a climb that
            // is cut short by closing the panel is not replayed: the next opening starts from this
            // best height and reveals the milestones directly.
            DataController.data.previousBestHeight = currentBestHeight; // para ao fechar aplicacao aos voltar a abrir o painel esteja actualizado           
            DataController.data.Save();
            

            // se ainda nao tiver vencido esta algutura nao coloca como desbloqueado ou visivel
            if (previousBestHeight > 44) {
                // Milestones passed before this opening skip the fade. The question mark is hidden
                // and the image is set straight to the 0.8 alpha at which ObjectAppear ends.
                // Making the image active also makes the climb loop skip it.
                airBalloonQuestionMark.SetActive(false);
                airBalloon.SetActive(true);
                changeGraphicAlpha(airBalloon, 0.8f);
            }

            if (previousBestHeight > 85) {
                helicopterQuestionMark.SetActive(false);
                helicopter.SetActive(true);
                changeGraphicAlpha(helicopter, 0.8f);
            }

            if (previousBestHeight > 153) {
                planeQuestionMark.SetActive(false);
                plane.SetActive(true);
                changeGraphicAlpha(plane, 0.8f);
            }

            if (previousBestHeight > 217) {
                ISSQuestionMark.SetActive(false);
                ISS.SetActive(true);
                changeGraphicAlpha(ISS, 0.8f);
                // Labels are shown at full alpha, matching where TextAppear stops.
                ISSText.SetActive(true);
                changeGraphicAlpha(ISSText, 1f);
            }

            if (previousBestHeight > 279) {
                MoonQuestionMark.SetActive(false);
                Moon.SetActive(true);
                changeGraphicAlpha(Moon, 0.8f);
                MoonText.SetActive(true);
                changeGraphicAlpha(MoonText, 1f);
            }

            if (previousBestHeight > 470) {
                MarsQuestionMark.SetActive(false);
                Mars.SetActive(true);
                changeGraphicAlpha(Mars, 0.8f);
                MarsText.SetActive(true);
                changeGraphicAlpha(MarsText, 1f);
            }

            if (previousBestHeight > 668) {
                AsteroidsQuestionMark.SetActive(false);
                Asteroids.SetActive(true);
                changeGraphicAlpha(Asteroids, 0.8f);
                AsteroidsText.SetActive(true);
                changeGraphicAlpha(AsteroidsText, 1f);
            }

            if (previousBestHeight > 694) {
                JupiterQuestionMark.SetActive(false);
                Jupiter.SetActive(true);
                changeGraphicAlpha(Jupiter, 0.8f);
                JupiterText.SetActive(true);
                changeGraphicAlpha(JupiterText, 1f);
            }

            if (previousBestHeight > 990) {
                SaturnQuestionMark.SetActive(false);
                Saturn.SetActive(true);
                changeGraphicAlpha(Saturn, 0.8f);
                SaturnText.SetActive(true);
                changeGraphicAlpha(SaturnText, 1f);
            }

            if (previousBestHeight > 1252) {
                UranusQuestionMark.SetActive(false);
                Uranus.SetActive(true);
                changeGraphicAlpha(Uranus, 0.8f);
                UranusText.SetActive(true);
                changeGraphicAlpha(UranusText, 1f);
            }

            // previousBestHeight is an int, so here 1504.5 is first exceeded at 1505, while the
            // loop's float value exceeds it as soon as it passes 1504.5.
            if (previousBestHeight > 1504.5f) {
                NeptuneQuestionMark.SetActive(false);
                Neptune.SetActive(true);
                changeGraphicAlpha(Neptune, 0.8f);
                NeptuneText.SetActive(true);
                changeGraphicAlpha(NeptuneText, 1f);
            }

            if (previousBestHeight > 1752.5f) {
                BlackHoleQuestionMark.SetActive(false);
                BlackHole.SetActive(true);
                changeGraphicAlpha(BlackHole, 0.8f);
                BlackHoleText.SetActive(true);
                changeGraphicAlpha(BlackHoleText, 1f);
            }


            // Started only after the instant reveals, so the loop's activeSelf checks already see
            // which milestones are unlocked.
            StartCoroutine(AchievementsPanelStart());
        }



    }

    IEnumerator AchievementsPanelStart() {
        // On the first opening OnEnable runs before Start, so waiting a frame also means Start has
        // set the slider ranges and the text reference before they are used below.
        yield return null; // needed to delay camera main, if not the game crashes when launching in phone

        // Milestones at or below this starting height were handled in OnEnable; value is a float
        // so that the fractional per-frame steps accumulate.
        float value = previousBestHeight;
        // The camera is placed once, from the final best height; for example, a best of 100 gives
        // y = 100 * 0.9 + 27.6 = 117.6.
        Camera.main.transform.position = new Vector3(-26.6f, currentBestHeight * 0.9f + 27.6f, -26.6f);

        // The bound is inclusive, so equal heights still give one pass that sets the sliders and
        // label; if the starting height is above the current one, the body never runs.
        while (value <= currentBestHeight) {

            // apenas ao ultrapassar a altura em que o modelo existe é que fica visivel

            if (value > 44 && airBalloon.activeSelf == false) {
                // Activating the image at zero alpha sets activeSelf to true, so this block runs
                // only once while the loop repeats every frame. The question mark starts fading
                // now and the image starts 0.4 s later.
                Image temp = changeImageTransparent(airBalloon);
                StartCoroutine("QuestionMarkDisappear", airBalloonQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
            }
            if (value > 85 && helicopter.activeSelf == false) {
                Image temp = changeImageTransparent(helicopter);
                StartCoroutine("QuestionMarkDisappear", helicopterQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
            }
            if (value > 153 && plane.activeSelf == false) {
                Image temp = changeImageTransparent(plane);
                StartCoroutine("QuestionMarkDisappear", planeQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
            }
            if (value > 217 && ISS.activeSelf == false) {
                Image temp = changeImageTransparent(ISS);
                Text ISStext = changeTextTransparent(ISSText);
                StartCoroutine("QuestionMarkDisappear", ISSQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                // The label waits 1 s, so it appears after the image has begun to fade in.
                StartCoroutine("TextAppear", ISStext);
            }
            if (value > 279 && Moon.activeSelf == false) {
                Image temp = changeImageTransparent(Moon);
                Text Moontext = changeTextTransparent(MoonText);
                StartCoroutine("QuestionMarkDisappear", MoonQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Moontext);
            }
            if (value > 470 && Mars.activeSelf == false) {
                Image temp = changeImageTransparent(Mars);
                Text Marstext = changeTextTransparent(MarsText);
                StartCoroutine("QuestionMarkDisappear", MarsQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Marstext);
            }
            if (value > 668 && Asteroids.activeSelf == false) {
                Image temp = changeImageTransparent(Asteroids);
                Text Asteroidstext = changeTextTransparent(AsteroidsText);
                StartCoroutine("QuestionMarkDisappear", AsteroidsQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Asteroidstext);
            }
            if (value > 694 && Jupiter.activeSelf == false) {
                Image temp = changeImageTransparent(Jupiter);
                Text Jupitertext = changeTextTransparent(JupiterText);
                StartCoroutine("QuestionMarkDisappear", JupiterQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Jupitertext);
            }

            if (value > 990 && Saturn.activeSelf == false) {
                Image temp = changeImageTransparent(Saturn);
                Text Saturntext = changeTextTransparent(SaturnText);
                StartCoroutine("QuestionMarkDisappear", SaturnQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Saturntext);
            }

            if (value > 1252 && Uranus.activeSelf == false) {
                Image temp = changeImageTransparent(Uranus);
                Text Uranustext = changeTextTransparent(UranusText);
                StartCoroutine("QuestionMarkDisappear", UranusQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Uranustext);
            }

            if (value > 1504.5f && Neptune.activeSelf == false) {
                Image temp = changeImageTransparent(Neptune);
                Text Neptunetext = changeTextTransparent(NeptuneText);
                StartCoroutine("QuestionMarkDisappear", NeptuneQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", Neptunetext);
            }

            if (value > 1752.5f && BlackHole.activeSelf == false) {
                Image temp = changeImageTransparent(BlackHole);
                Text BlackHoletext = changeTextTransparent(BlackHoleText);
                StartCoroutine("QuestionMarkDisappear", BlackHoleQuestionMark.GetComponent<Image>());
                StartCoroutine("ObjectAppear", temp);
                StartCoroutine("TextAppear", BlackHoletext);
            }


            // update sliders
            slider.value = Mathf.Clamp(value, 0, slider.maxValue);
            // Each slider clamps the value to its own range. For example, a value of 500 leaves
            // slider full at 275 and puts slider2 at 500, while a value of 100 sets slider to 100
            // and holds slider2 at its 275 start.
            slider2.value = Mathf.Clamp(value,275,slider2.maxValue);

            // This only ever turns the fill area on; OnEnable is where it is turned off again when
            // the starting height is 275 or less.
            if (value > 275) {
                slider2FillArea.SetActive(true);
            } 

            // update text             
            if (value <= 275) {
                // The offset of 50 is scaled by screen height relative to 1920, so the label keeps
                // its place on other screens; on a 1080-pixel-tall screen the offset is 50 *
                // 0.5625 = 28.125.
                textBestHeight.position = new Vector3(textBestHeight.position.x,
                   handle.position.y + (50 * (Screen.height / 1920f)) ,
                  textBestHeight.position.z);
            }
            else {
                // Above 275 the label follows handle2, with a slightly smaller offset of 47,
                // scaled the same way.
                textBestHeight.position = new Vector3(textBestHeight.position.x,
                   handle2.position.y + (47 * (Screen.height / 1920f)),
                  textBestHeight.position.z);
            }
                
            // Below 1821 the rounded value is shown, so 152.6 reads as 153; from 1821 up, the
            // completion message replaces it.
            if(value < 1821f)
                text.text = "YOUR BEST HEIGHT: " + Mathf.Round(value) ;
            else
                text.text = "GAME COMPLETED!!!";

            // update value
            if (value <= 275) {
                // At 25 per second, climbing from 0 to 275 takes 11 s.
                value = value + Time.deltaTime * 25f;
            }
            else {
                // Above 275 the climb runs at 55 per second, so going from 275 to 1821 takes about
                // 28 s.
                value = value + Time.deltaTime * 55f;
            }
            // The climb speed depends on Time.deltaTime, unlike the fades, which change alpha by a
            // fixed 0.02 per frame whatever the frame rate.
            yield return null;
        }

    }

    /// <summary>
    /// Zeroes the alpha before activating the object, so the image never shows a frame at full
    /// opacity, then returns the Image for ObjectAppear to fade in.
    /// </summary>
    Image changeImageTransparent(GameObject go) {
        Image img = go.GetComponent<Image>();
        Color tempColor = img.color;
        tempColor.a = 0f;
        img.color = tempColor;
        go.SetActive(true);
        return img;
    }

    /// <summary>
    /// Restores full opacity, undoing a completed QuestionMarkDisappear fade before the mark is shown
    /// again.
    /// </summary>
    void changeQuestionMarkOpaque(GameObject go) {
        Image img = go.GetComponent<Image>();
        Color tempColor = img.color;
        tempColor.a = 1f;
        img.color = tempColor;
    }

    /// <summary>
    /// Same pattern for labels: the alpha is zeroed before activation, and the returned Text is
    /// handed to TextAppear.
    /// </summary>
    Text changeTextTransparent(GameObject go) {
        Text tex = go.GetComponent<Text>();
        Color tempColor = tex.color;
        tempColor.a = 0f;
        tex.color = tempColor;
        go.SetActive(true);
        return tex;
    }

    /// <summary>
    /// Sets a milestone shown on an earlier opening to the alpha its fade-in ends at, since closing
    /// the panel stops that fade wherever it is.
    /// </summary>
    void changeGraphicAlpha(GameObject go, float alpha) {
        Graphic graphic = go.GetComponent<Graphic>();
        Color tempColor = graphic.color;
        tempColor.a = alpha;
        graphic.color = tempColor;
    }

    /// <summary>
    /// Lowers alpha by 0.02 per frame, so fading from full opacity takes 50 frames, and how long
    /// that is in seconds depends on the frame rate. At zero it stores alpha 0 and deactivates the
    /// mark, and that alpha stays until changeQuestionMarkOpaque restores it.
    /// </summary>
    IEnumerator QuestionMarkDisappear(Image questionMark) {
        while (true) {
            Color col = questionMark.color;
            col.a = col.a - 0.02f;
            if (col.a <= 0) {
                col.a = 0;
                questionMark.gameObject.SetActive(false);
                questionMark.color = col;
                break;
            }
            questionMark.color = col;
            yield return null;
        }
    }

    /// <summary>
    /// Waits 0.4 s, then raises alpha by 0.02 per frame and stops at 0.8, which takes 40 frames
    /// from zero; 0.8 is the same alpha that OnEnable gives to milestones already unlocked.
    /// </summary>
    IEnumerator ObjectAppear(Image image) {
        yield return new WaitForSeconds(0.4f);
        while (true) {
            Color col = image.color;
            col.a = col.a + 0.02f;
            if (col.a >= 0.8f) {
                col.a = 0.8f;
                image.color = col;
                break;
            }
            image.color = col;
            yield return null;
        }
    }

    /// <summary>
    /// Waits 1 s, then raises alpha by 0.02 per frame until full opacity, which takes 50 frames
    /// from zero.
    /// </summary>
    IEnumerator TextAppear(Text text) {
        yield return new WaitForSeconds(1f);
        while (true) {
            Color col = text.color;
            col.a = col.a + 0.02f;
            if (col.a >= 1f) {
                col.a = 1f;
                text.color = col;
                break;
            }
            text.color = col;
            yield return null;
        }
    }

    /// <summary>
    /// Public entry point that returns every milestone to its locked look: question mark active at
    /// full alpha, image and label inactive. With the images inactive, the activeSelf checks in the
    /// climb loop will fade them in again on a later climb.
    /// </summary>
    public void resetBestHeight() {
        airBalloonQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(airBalloonQuestionMark);
        airBalloon.SetActive(false);

        helicopterQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(helicopterQuestionMark);
        helicopter.SetActive(false);

        planeQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(planeQuestionMark);
        plane.SetActive(false);

        ISSQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(ISSQuestionMark);
        ISS.SetActive(false);
        ISSText.SetActive(false);

        MoonQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(MoonQuestionMark);
        Moon.SetActive(false);
        MoonText.SetActive(false);
        
        MarsQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(MarsQuestionMark);
        Mars.SetActive(false);
        MarsText.SetActive(false);
        
        AsteroidsQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(AsteroidsQuestionMark);
        Asteroids.SetActive(false);
        AsteroidsText.SetActive(false);
        
        JupiterQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(JupiterQuestionMark);
        Jupiter.SetActive(false);
        JupiterText.SetActive(false);
        
        SaturnQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(SaturnQuestionMark);
        Saturn.SetActive(false);
        SaturnText.SetActive(false);
        
        UranusQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(UranusQuestionMark);
        Uranus.SetActive(false);
        UranusText.SetActive(false);
        
        NeptuneQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(NeptuneQuestionMark);
        Neptune.SetActive(false);
        NeptuneText.SetActive(false);
        
        BlackHoleQuestionMark.SetActive(true);
        changeQuestionMarkOpaque(BlackHoleQuestionMark);
        BlackHole.SetActive(false);
        BlackHoleText.SetActive(false);

        // A Slider keeps its value within its range, so setting slider2 to 0 leaves it at its 275
        // minimum; the label and the slider2 fill area are not changed here.
        slider.value = 0;
        slider2.value = 0;

        // This method writes nothing to DataController itself; it only changes what the panel
        // shows and then calls gameScript.
        gameScriptReference.resetBestHeight();
    }
}
