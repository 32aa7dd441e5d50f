/*
 * Shows a fading highlight over a tile. StartEffect sizes and places the image from the tile's
 * transform and sets its opacity to 0.89, and Update fades it each frame until the object hides
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SingleTileEffect : MonoBehaviour {
    private RectTransform rectTransform;
    private Color imageColor;
    private Image image;
    private Transform tileTransform;



    // Use this for initialization
    private void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        image = GetComponent<Image>();
        imageColor = GetComponent<Image>().color;
    }


    public void StartEffect(Transform t)
    {
        tileTransform = t;
        gameObject.SetActive(true);
        imageColor.a = 0.89f;
        image.color = imageColor;
        // The size is the tile's x and z scale plus a 0.4 margin, so scale 2 by 1 gives 2.4 by
        // 1.4.
        rectTransform.sizeDelta = new Vector2(tileTransform.localScale.x+0.4f, tileTransform.localScale.z+0.4f);
        rectTransform.localPosition = new Vector3 (
            tileTransform.position.x,
            -tileTransform.position.z,
            tileTransform.position.y-0.45f
        );
    }


    // Update is called once per frame
    private void Update () {
        if (imageColor.a > 0) {
            // Starting at 0.89 and losing 0.85 per second, the fade lasts about 1.05 seconds.
            imageColor.a -= Time.deltaTime*0.85f;
            image.color = imageColor;
        }
        else {
            gameObject.SetActive(false);
        }
    }
}
