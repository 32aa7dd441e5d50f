/*
 * Plays a flash over its parent UI tile. StartEffect records the parent's size, resets opacity to
 * full and stores the index clamped to at most 4. Update then resizes the image around the parent
 * and fades it, and deactivates the object when the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleTileEffect0 : MonoBehaviour {
    private RectTransform rectTransform;
    private RectTransform parentRectTransform;
    private Color imageColor;
    private Image image;
    private float x;
    private float y;
    private int frameIndex;
    private float delta;
    private bool isNewTile;


    // Use this for initialization
    private void Start() {
        rectTransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        image = GetComponent<Image>();
        imageColor = GetComponent<Image>().color;
    }


    public void StartEffect (int index) {
        // The parent's size is read only once here, so if the parent is resized during the effect,
        // the flash keeps the old size.
        x = parentRectTransform.sizeDelta.x;
        y = parentRectTransform.sizeDelta.y;
        rectTransform.sizeDelta = new Vector2 (0.01f, 0.01f);
        gameObject.SetActive(true);
        isNewTile = true;
        delta = 0f;
        imageColor.a = 1;
        image.color = imageColor;
        frameIndex = index;

        if (index > 4) {
            frameIndex = 4;
        }
    }


    // Update is called once per frame
    private void Update() {
        if (frameIndex < 5) {
            // The size is reapplied every frame with a 0.37 margin over the recorded parent size,
            // so a 1 by 1 parent gives 1.37 by 1.37.
            rectTransform.sizeDelta = new Vector2 (x+0.37f, y+0.37f);
            if (imageColor.a > 0) {
                // Starting from alpha 1 and losing 1.8 per second, the flash hides itself after
                // about 0.56 seconds.
                imageColor.a -= Time.deltaTime * 1.8f;
                image.color = imageColor;
            }
            else {
                gameObject.SetActive(false);
            }
        }
        else if (delta < 4.25f - frameIndex && isNewTile) {
            delta += Time.deltaTime * 5.5f;
            rectTransform.sizeDelta = new Vector2(x+0.4f+delta, y+0.4f+delta);
            if (imageColor.a > 0) {
                imageColor.a -= Time.deltaTime * 1.5f;
                image.color = imageColor;
            }
        }
        else {
            isNewTile = false;
            gameObject.SetActive(false);
        }
    }
}
