/*
 * Colors and textures the tiles of a stack game from a material choice and a palette choice read
 * once in Awake. StartColor is the entry point for each new tile: it first installs the chosen
 * three-slot material set and lays out its texture scale and offset, then picks a palette and one
 * of four coloring schemes keyed by the tile index or the score. The running texture offsets, the
 * last tile's scale and position, and the last applied color live in fields and carry over from
 * call to call. The public cut, rubble and reverse methods build on that state; the rubble methods
 * read the offsets without writing them back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ColorTile : MonoBehaviour
{
    /// <summary>
    /// Running texture offsets for material slots 0, 1 and 2. Each textured tile's offsets are
    /// built by adding to these, and the tile methods store the result back so the next tile
    /// continues from it.
    /// </summary>
    Vector2 tileMainTextureOffset0 = new Vector2(0, 0);
    Vector2 tileMainTextureOffset1 = new Vector2(0, 0);
    Vector2 tileMainTextureOffset2 = new Vector2(0, 0);
    /// <summary>
    /// Single material that ColorRubble puts on a piece before tinting it with the last tile color.
    /// </summary>
    public Material stackMat;
    public Color32[] oceanColors;
    public Color32[] beeColors;
    public Color32[] randomColors;
    public Color32[] desertColors;
    public Color32[] volcanoColors;
    public Color32[] rainbowColors;
    public Color32[] greenColors;
    public Color32[] purpleColors;
    public Color32[] butterfliesColors;
    public Material[] circlesMaterials;
    public Material[] streaksMaterials;
    public Material[] checkerboardMaterials;
    public Material[] leavesMaterials;
    public Material[] snowflakesMaterials;
    public Material[] moroccanMaterials;
    public Material[] butterfliesMaterials;
    /// <summary>
    /// Palette and material set picked by the latest StartColor call; the coloring helpers and
    /// MaterialToTheTile methods read these fields rather than taking them as arguments.
    /// </summary>
    Color32[] gameColors;
    Material[] tileMaterials;
    Color32 lastTileColor;
    /// <summary>
    /// Scale and position of the previous textured tile, compared with the new tile to measure
    /// growth. The starting x and z of 5.5 match the 5.5 divisor used for texture scale, so a first
    /// tile of that size counts as no growth.
    /// </summary>
    Vector3 lastTileScale = new Vector3(5.5f, 0.9f, 5.5f);
    Vector3 lastTilePosition = new Vector3(0, 0, 0);
    string materialName;
    string colorName;
    /// <summary>
    /// One-shot flag so RandomColor draws its first pair of palette indexes only once.
    /// </summary>
    bool colorChange = true;
    /// <summary>
    /// +1 while the RandomColor blend value rises and -1 while it falls; each flip triggers a fresh
    /// random endpoint.
    /// </summary>
    int colorDirection = 1;
    Stack stackScript;
    /// <summary>
    /// Blend value from the previous RandomColor call, used to detect when the bounce turns.
    /// </summary>
    float prevT;
    int colorStartIndex;
    int colorEndIndex;
    /// <summary>
    /// The saved choices are read only here, so later changes to DataController do not reach this
    /// instance. StartColor may overwrite colorName for some materials, and that overwrite then
    /// holds for all later calls and for tileColor.
    /// </summary>
    void Awake()
    {
        stackScript = GetComponent<Stack>();

        materialName = DataController.data.currentStackMaterial;
        colorName = DataController.data.currentStackColor;
    }
    /// <summary>
    /// The material switch runs before the color switch so that, once a three-slot set is
    /// installed, the coloring helpers see more than one material and tint every slot. "default"
    /// leaves the tile's own material in place, and an unrecognised name in either switch skips
    /// that step, leaving lastTileColor unchanged. A negative i makes the helpers follow the score
    /// instead of the index.
    /// </summary>
    public void StartColor(GameObject tile, int i)
    {
        switch (materialName) {
            case "default":
                break;
            case "circles":
                tileMaterials = circlesMaterials;
                MaterialToTheTile2(tile);
                break;
            case "streaks":
                tileMaterials = streaksMaterials;
                MaterialToTheTile1(tile);
                break;
            case "checkerboard":
                tileMaterials = checkerboardMaterials;
                MaterialToTheTile2(tile);
                break;
            case "leaves":
                tileMaterials = leavesMaterials;
                MaterialToTheTile2(tile);
                break;
            case "snowflakes":
                tileMaterials = snowflakesMaterials;
                MaterialToTheTile2(tile);
                // Textured sets override the palette choice: snowflakes uses the ocean palette
                // under its own name, while moroccan and butterflies both switch to the
                // butterflies palette.
                colorName = "snowflakes";
                break;
            case "moroccan":
                tileMaterials = moroccanMaterials;
                MaterialToTheTile2(tile);
                colorName = "butterflies";
                break;
            case "butterflies":
                tileMaterials = butterfliesMaterials;
                MaterialToTheTile2(tile);
                colorName = "butterflies";
                break;
        }
        switch (colorName) {
            case "random":
                gameColors = randomColors;
                RandomColor(tile, i);
                break;
            case "bee":
                gameColors = beeColors;
                ColorAlternately(tile, i);
                break;
            case "ocean":
                gameColors = oceanColors;
                // The float sets how far the blend moves per step: ocean at 0.07 runs from the
                // first palette entry to the last in about 14 tiles (0.99 / 0.07), while green at
                // 0.032 takes about 31.
                ColorDefault(tile, i, 0.07f);
                break;
            case "desert":
                gameColors = desertColors;
                ColorDefault(tile, i, 0.06f);
                break;
            case "volcano":
                gameColors = volcanoColors;
                ColorDefault2(tile, i, 0.19f);
                break;
            case "green":
                gameColors = greenColors;
                ColorDefault(tile, i, 0.032f);
                break;
            case "rainbow":
                gameColors = rainbowColors;
                ColorDefault(tile, i, 0.035f);
                break;
            case "purple":
                gameColors = purpleColors;
                ColorDefault(tile, i, 0.08f);
                break;
            case "snowflakes":
                gameColors = oceanColors;
                ColorDefault(tile, i, 0.07f);
                break;
            case "butterflies":
                gameColors = butterfliesColors;
                ColorDefault(tile, i, 0.07f);
                break;

        }

    }

    /// <summary>
    /// Reports white for the textured palette names listed, otherwise the color last applied by a
    /// coloring helper.
    /// </summary>
    public Color32 tileColor
    {
        get {
            if (colorName == "butterflies" || colorName == "snowflakes" || colorName == "moroccan")
                return Color.white;
            else
                return lastTileColor;
        }
    }
    /// <summary>
    /// The blend value bounces between 0 and 0.99 as the index grows, so the colors walk up the
    /// palette and then back down. For example, with f = 0.07 and index 20 the product is 1.4,
    /// which lies past 0.99, so PingPong folds it back to 0.99 - 0.41 = 0.58.
    /// </summary>
    void ColorDefault(GameObject tile, int index, float f = 0.07f)
    {
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        float t;
        if (index >= 0)
            t = Mathf.PingPong(index * f, 0.99f);
        else
            t = Mathf.PingPong(stackScript.ScoreCount * f, 0.99f);
        Color32 pickedColor = LerpPalette(gameColors, t);
        // A tile that carries several materials gets every slot tinted; a tile with one material
        // is tinted through material.
        if (meshRenderer.materials.Length > 1)
            for (int j = 0; j < meshRenderer.materials.Length; j++)
                meshRenderer.materials[j].color = pickedColor;
        else
            meshRenderer.material.color = pickedColor;
        // Kept for tileColor, ColorRubble and the rubble texture methods.
        lastTileColor = pickedColor;
    }
    /// <summary>
    /// Same as ColorDefault, except that the blend value comes from abs(sin), which rises and falls
    /// smoothly instead of in straight lines. For volcano, with f = 0.19 and index 5, sin(0.95)
    /// gives about 0.81. This curve can hit exactly 1, which LerpPalette's clamp handles.
    /// </summary>
    void ColorDefault2(GameObject tile, int index, float f = 0.07f)
    {
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        float t;
        if (index >= 0)
            t = Mathf.Abs(Mathf.Sin(index * f));
        else
            t = Mathf.Abs(Mathf.Sin(stackScript.ScoreCount * f));
        Color32 pickedColor = LerpPalette(gameColors, t);
        if (meshRenderer.materials.Length > 1)
            for (int j = 0; j < meshRenderer.materials.Length; j++)
                meshRenderer.materials[j].color = pickedColor;
        else
            meshRenderer.material.color = pickedColor;
        lastTileColor = pickedColor;
    }
    /// <summary>
    /// Spreads t over the palette and blends the two neighbouring entries. For example, with 5
    /// colors and t = 0.7, colorT is 2.8, so entries 2 and 3 are mixed at 0.8. The palette needs at
    /// least two entries.
    /// </summary>
    Color32 LerpPalette(Color32[] gameColors, float t)
    {
        // At t = 1 the upper index would be one past the end; 0.98 keeps it inside. With 4 entries
        // colorT becomes 2.94, which blends entries 2 and 3.
        if (t == 1.0f)
            t = 0.98f;
        float colorT = t * (gameColors.Length - 1);
        Color startColor = gameColors[(int)colorT];
        Color endColor = gameColors[(int)colorT + 1];
        float f = colorT - (int)colorT;
        return Color32.Lerp(startColor, endColor, f);
    }
    /// <summary>
    /// Blends between two randomly chosen palette entries. An endpoint is replaced only when the
    /// bounce turns, and at that moment the color sits almost entirely at the other end, so the
    /// swap happens without a visible jump.
    /// </summary>
    void RandomColor(GameObject tile, int index)
    {
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        // The first draw happens only for a positive index. Index 0, or a negative one, leaves
        // both indexes at their current values, which are both 0 at start, giving palette entry 0
        // alone. The do-while loops need at least two palette entries to end.
        if (colorChange && index > 0) {
            colorChange = false;
            colorStartIndex = UnityEngine.Random.Range(0, gameColors.Length);
            colorEndIndex = UnityEngine.Random.Range(0, gameColors.Length);     
            if (colorStartIndex == colorEndIndex) {
                do {
                    colorEndIndex = UnityEngine.Random.Range(0, gameColors.Length);
                } while (colorStartIndex == colorEndIndex);
            }
        }

        float t;
        // Score-driven tiles step faster (0.12) than index-driven ones (0.08).
        if (index >= 0)
            t =  Mathf.PingPong(index * 0.08f, 0.99f);
        else
		    t =  Mathf.PingPong(stackScript.ScoreCount * 0.12f, 0.99f);

        // A drop after rising means the bounce turned near 0.99, where the color is almost all
        // endColor, so replacing the start entry changes only the far end. For example, index 12
        // gives 0.96 and index 13 gives 1.04, folded to 0.94, so the direction flips here.
        if (t < prevT && colorDirection > 0) {
            colorDirection = -1;
            colorStartIndex = UnityEngine.Random.Range(0, gameColors.Length);
            if (colorStartIndex == colorEndIndex) {
                do {
                    colorStartIndex = UnityEngine.Random.Range(0, gameColors.Length);
                } while (colorStartIndex == colorEndIndex);
            }
        } else if (t > prevT && colorDirection < 0) {
			// Rising again after a fall means t turned near 0, where the color is almost all
			// startColor, so the end entry is redrawn instead.
			colorDirection = 1;
			colorEndIndex = UnityEngine.Random.Range(0, gameColors.Length);     
            if (colorStartIndex == colorEndIndex) {
                do {
                    colorEndIndex = UnityEngine.Random.Range(0, gameColors.Length);
                } while (colorStartIndex == colorEndIndex);
            }
		}

		// Updated only after the direction checks, since those compare against the previous call.
		prevT = t;

        Color startColor = gameColors[colorStartIndex];
        Color endColor = gameColors[colorEndIndex];

        // t stays within 0..0.99, so (int)t is 0 and f equals t.
        float f = t - (int)t;

        Color32 pickedColor = Color32.Lerp(startColor, endColor, f);
        if (meshRenderer.materials.Length > 1)
            for (int j = 0; j < meshRenderer.materials.Length; j++)
                meshRenderer.materials[j].color = pickedColor;
        else 
			meshRenderer.material.color = pickedColor;
        lastTileColor = pickedColor;
    }
    /// <summary>
    /// Steps through the palette one entry per index and wraps after the last entry; the score
    /// takes over the stepping when the index is negative.
    /// </summary>
    void ColorAlternately(GameObject tile, int index)
    {
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        float t;
        if (index >= 0)
            t = Mathf.Repeat(index, gameColors.Length);
        else
            t = Mathf.Repeat(stackScript.ScoreCount, gameColors.Length);

        // Maps the palette index onto LerpPalette's 0..1 range so each stop lands exactly on one
        // colour. Example: with 4 colours and index 5, Repeat gives 1, and 1/3 * 1 lands on entry 1.
        // With index 3 this gives t = 1.0, which LerpPalette clamps to 0.98, so the last entry comes
        // out slightly blended with the one before.
        t = 1f / (gameColors.Length - 1) * t;
       
        Color32 pickedColor = LerpPalette(gameColors, t);
        if (meshRenderer.materials.Length > 1)
            for (int j = 0; j < meshRenderer.materials.Length; j++)
                meshRenderer.materials[j].color = pickedColor;
        else
            meshRenderer.material.color = pickedColor;            
        lastTileColor = pickedColor;
    }
    /// <summary>
    /// Replaces the whole material with stackMat and tints it with the most recent tile's color,
    /// whatever texture set is active.
    /// </summary>
    public void ColorRubble(GameObject go)
    {
        go.GetComponent<MeshRenderer>().material = stackMat;
        go.GetComponent<MeshRenderer>().material.color = lastTileColor;
    }

    /// <summary>
    /// Used only for streaks. It installs the three-slot set and scales each slot against the 5.5
    /// base: slot 0 repeats along x, slot 1 along z in its u direction, and slot 2 over both. For
    /// example, a tile 2.75 wide gets a u scale of 0.5.
    /// </summary>
    void MaterialToTheTile1(GameObject tile)
    {
        Vector3 tileScale = tile.transform.localScale;
        Vector3 tilePosition = tile.transform.localPosition;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        // Slots 0-2 are read right after, so each material array must hold at least three entries.
        meshRenderer.materials = tileMaterials;
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(tileScale.z / 5.5f, 1f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);
        float growth;
        // Only growth beyond the last tile moves offsets; a tile no larger leaves them as they
        // are. If the new tile sits at lower x, slots 0 and 2 shift by growth * 0.0909, otherwise
        // by twice that. For example, growth 1.1 gives about 0.1 or 0.2.
        if (lastTileScale.x < tileScale.x) {
            growth = tileScale.x - lastTileScale.x;   
            if (tilePosition.x < lastTilePosition.x) {
                tileMainTextureOffset0.x = tileMainTextureOffset0.x - growth * 0.0909f;
                tileMainTextureOffset2.x = tileMainTextureOffset2.x - growth * 0.0909f;
            } else {
                tileMainTextureOffset0.x = tileMainTextureOffset0.x - 2 * (growth * 0.0909f);
                tileMainTextureOffset2.x = tileMainTextureOffset2.x - 2 * (growth * 0.0909f);   
            }
        }
        // Z growth on the lower-z side moves slot 1 in u and slot 2 in v. On the other side it
        // moves slots 0 and 1 in v, and slot 2 in v by double.
        if (lastTileScale.z < tileScale.z) {
            growth = tileScale.z - lastTileScale.z; 
            if (tilePosition.z < lastTilePosition.z) {
                tileMainTextureOffset1.x = tileMainTextureOffset1.x - growth * 0.0909f;
                tileMainTextureOffset2.y = tileMainTextureOffset2.y - growth * 0.0909f;                
            } else {
                tileMainTextureOffset0.y = tileMainTextureOffset0.y - growth * 0.0909f;
                tileMainTextureOffset1.y = tileMainTextureOffset1.y - growth * 0.0909f;
                tileMainTextureOffset2.y = tileMainTextureOffset2.y - 2 * (growth * 0.0909f);  
            }
        }
        meshRenderer.materials[0].mainTextureOffset = tileMainTextureOffset0;
        meshRenderer.materials[1].mainTextureOffset = tileMainTextureOffset1;
        meshRenderer.materials[2].mainTextureOffset = tileMainTextureOffset2;
        // These become the reference for the next tile's growth check.
        lastTileScale = tile.transform.localScale;
        lastTilePosition = tile.transform.localPosition;
    }
    /// <summary>
    /// Used for every textured set except streaks. Slot 1 here repeats along z in v, and offsets
    /// move at two rates. For growth 1.1, the rate 0.02727 shifts by about 0.03 and the rate 0.1818
    /// by about 0.2.
    /// </summary>
    void MaterialToTheTile2(GameObject tile)
    {
        Vector3 tileScale = tile.transform.localScale;
        Vector3 tilePosition = tile.transform.localPosition;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        meshRenderer.materials = tileMaterials;
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(1f, tileScale.z / 5.5f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);
        float growth;
        if (lastTileScale.x < tileScale.x) {
            growth = tileScale.x - lastTileScale.x;   
            if (tilePosition.x < lastTilePosition.x) {
                tileMainTextureOffset0.x = tileMainTextureOffset0.x - growth * 0.02727f;
                tileMainTextureOffset2.x = tileMainTextureOffset2.x - growth * 0.02727f;
            } else {
                tileMainTextureOffset0.x = tileMainTextureOffset0.x - growth * 0.1818f;
                // Slot 1 gets the difference of the two rates, so growth 1.1 shifts it by about
                // 0.2 - 0.03 = 0.17.
                tileMainTextureOffset1.x = tileMainTextureOffset1.x - (Mathf.Abs(growth) * 0.1818f - Mathf.Abs(growth)  * 0.02727f);
                tileMainTextureOffset2.x = tileMainTextureOffset2.x - growth * 0.1818f;
            }
        }
        if (lastTileScale.z < tileScale.z) {
            growth = tileScale.z - lastTileScale.z; 
            if (tilePosition.z < lastTilePosition.z) {
                tileMainTextureOffset1.y = tileMainTextureOffset1.y - growth * 0.02727f;
                tileMainTextureOffset2.y = tileMainTextureOffset2.y - growth * 0.02727f;
            } else {
                tileMainTextureOffset0.y = tileMainTextureOffset0.y - (Mathf.Abs(growth) * 0.1818f - Mathf.Abs(growth) * 0.02727f);
                tileMainTextureOffset1.y = tileMainTextureOffset1.y - (growth * 0.1818f);
                tileMainTextureOffset2.y = tileMainTextureOffset2.y - (growth * 0.1818f);                 
            }
        }
        meshRenderer.materials[0].mainTextureOffset = tileMainTextureOffset0;
        meshRenderer.materials[1].mainTextureOffset = tileMainTextureOffset1;
        meshRenderer.materials[2].mainTextureOffset = tileMainTextureOffset2;
        lastTileScale = tile.transform.localScale;
        lastTilePosition = tile.transform.localPosition;
    }
    /// <summary>
    /// Re-lays the streaks-style slots on a tile after a cut. It adds a shift of |delta| * 0.0909,
    /// doubled on some sides, chosen by axis and sign. For example, with delta -0.55 on X, slots 0
    /// and 2 move by about 0.05 in u while slot 1 keeps its offset.
    /// </summary>
    public void colorReducedTileStack1(GameObject tile, float delta, bool isMovingOnX)
    {
        Vector3 tileScale = tile.transform.localScale;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(tileScale.z / 5.5f, 1f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);

        if (isMovingOnX) {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.0909f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.0909f, 0) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(2 * Mathf.Abs(delta) * 0.0909f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(2 * Mathf.Abs(delta) * 0.0909f, 0) + tileMainTextureOffset2;            
            }
        } else {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.0909f, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, Mathf.Abs(delta) * 0.0909f) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, Mathf.Abs(delta) * 0.0909f) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(delta) * 0.0909f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, 2 * Mathf.Abs(delta) * 0.0909f) + tileMainTextureOffset2;        
            }        
        }
        // Reading the offsets back from the materials makes them the new running offsets; without
        // this the next tile would start from the values before the cut.
        tileMainTextureOffset0 = meshRenderer.materials[0].mainTextureOffset;
        tileMainTextureOffset1 = meshRenderer.materials[1].mainTextureOffset;
        tileMainTextureOffset2 = meshRenderer.materials[2].mainTextureOffset;
        lastTileScale = tile.transform.localScale;
        lastTilePosition = tile.transform.localPosition;
    }
    /// <summary>
    /// Counterpart for the MaterialToTheTile2 layout. Negative delta uses the 0.02727 rate and
    /// positive delta uses 0.1818. For example, delta 1.1 on X moves slots 0 and 2 by about 0.2 in
    /// u and slot 1 by about 0.17.
    /// </summary>
    public void colorReducedTileStack2(GameObject tile, float delta, bool isMovingOnX)
    {
        Vector3 tileScale = tile.transform.localScale;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(1f, tileScale.z / 5.5f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);

        if (isMovingOnX) {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.02727f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.02727f, 0) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.1818f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.1818f - Mathf.Abs(delta) * 0.02727f, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(delta) * 0.1818f, 0) + tileMainTextureOffset2;            
            }
        } else {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(delta) * 0.02727f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, (Mathf.Abs(delta) * 0.02727f)) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, (Mathf.Abs(delta) * 0.1818f - Mathf.Abs(delta) * 0.02727f)) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(delta) * 0.1818f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, (Mathf.Abs(delta) * 0.1818f)) + tileMainTextureOffset2;        
            }   
        }
        tileMainTextureOffset0 = meshRenderer.materials[0].mainTextureOffset;
        tileMainTextureOffset1 = meshRenderer.materials[1].mainTextureOffset;
        tileMainTextureOffset2 = meshRenderer.materials[2].mainTextureOffset;
        lastTileScale = tile.transform.localScale;
        lastTilePosition = tile.transform.localPosition;
    }
    /// <summary>
    /// Textures a cut-off piece in the streaks layout. It uses |localScale| for the shift, and
    /// delta only picks the branch. It reads the running offsets but stores neither them nor the
    /// scale and position, so its result depends on which updates ran before it.
    /// </summary>
    public void MaterialToTheRubble1(GameObject tile, float delta, float localScale, bool isMovingOnX)
    {
        Vector3 tileScale = tile.transform.localScale;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(tileScale.z / 5.5f, 1f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);
        // The piece must already carry at least three materials, since this method does not
        // install tileMaterials.
        meshRenderer.materials[0].color = lastTileColor;
        meshRenderer.materials[1].color = lastTileColor;
        meshRenderer.materials[2].color = lastTileColor;
        // On both axes the shift pattern is that of colorReducedTileStack1 with the two sign cases
        // swapped; here a negative delta on X gets the doubled shift.
        if (isMovingOnX) {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(2 * Mathf.Abs(localScale) * 0.0909f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(2 * Mathf.Abs(localScale) * 0.0909f, 0) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.0909f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.0909f, 0) + tileMainTextureOffset2;         
            }        
        } else {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.0909f) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.0909f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, 2 * Mathf.Abs(localScale) * 0.0909f) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.0909f, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0,Mathf.Abs(localScale) * 0.0909f) + tileMainTextureOffset2;        
            }        
        }
    }
    /// <summary>
    /// Rubble counterpart for the MaterialToTheTile2 layout, tinted with lastTileColor. On both
    /// axes the shifts mirror colorReducedTileStack2 with the sign cases swapped, using
    /// |localScale| in place of delta, and the running state is left untouched.
    /// </summary>
    public void MaterialToTheRubble2(GameObject tile, float delta, float localScale, bool isMovingOnX)
    {
        Vector3 tileScale = tile.transform.localScale;
        MeshRenderer meshRenderer = tile.GetComponent<MeshRenderer>();
        meshRenderer.materials[0].mainTextureScale = new Vector2(tileScale.x / 5.5f, 1f);
        meshRenderer.materials[1].mainTextureScale = new Vector2(1f, tileScale.z / 5.5f);
        meshRenderer.materials[2].mainTextureScale = new Vector2(tileScale.x / 5.5f, tileScale.z / 5.5f);
        meshRenderer.materials[0].color = lastTileColor;
        meshRenderer.materials[1].color = lastTileColor;
        meshRenderer.materials[2].color = lastTileColor;
        if (isMovingOnX) {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.1818f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.1818f - Mathf.Abs(localScale) * 0.02727f, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.1818f, 0) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.02727f, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(Mathf.Abs(localScale) * 0.02727f, 0) + tileMainTextureOffset2;            
            }        
        } else {
            if (delta < 0) {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0,Mathf.Abs(localScale) * 0.1818f - Mathf.Abs(localScale) * 0.02727f) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.1818f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.1818f) + tileMainTextureOffset2;
            } else {
                meshRenderer.materials[0].mainTextureOffset = new Vector2(0, 0) + tileMainTextureOffset0;
                meshRenderer.materials[1].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.02727f) + tileMainTextureOffset1;
                meshRenderer.materials[2].mainTextureOffset = new Vector2(0, Mathf.Abs(localScale) * 0.02727f) + tileMainTextureOffset2;        
            }        
        }
    }
    /// <summary>
    /// Copies the offsets and scales of all three slots from previousTile onto movingTile, then
    /// makes them the running state together with movingTile's scale and position. Later growth and
    /// cut shifts therefore continue from previousTile's layout. Both tiles need at least three
    /// materials.
    /// </summary>
    public void ReverseTile(GameObject movingTile, GameObject previousTile)
    {
        MeshRenderer mtMeshRenderer = movingTile.GetComponent<MeshRenderer>();
        MeshRenderer ptMeshRenderer = previousTile.GetComponent<MeshRenderer>();

        mtMeshRenderer.materials[0].mainTextureOffset = ptMeshRenderer.materials[0].mainTextureOffset; 
        mtMeshRenderer.materials[1].mainTextureOffset = ptMeshRenderer.materials[1].mainTextureOffset; 
        mtMeshRenderer.materials[2].mainTextureOffset = ptMeshRenderer.materials[2].mainTextureOffset;
        mtMeshRenderer.materials[0].mainTextureScale = ptMeshRenderer.materials[0].mainTextureScale; 
        mtMeshRenderer.materials[1].mainTextureScale = ptMeshRenderer.materials[1].mainTextureScale; 
        mtMeshRenderer.materials[2].mainTextureScale = ptMeshRenderer.materials[2].mainTextureScale; 
        tileMainTextureOffset0 = mtMeshRenderer.materials[0].mainTextureOffset;
        tileMainTextureOffset1 = mtMeshRenderer.materials[1].mainTextureOffset;
        tileMainTextureOffset2 = mtMeshRenderer.materials[2].mainTextureOffset;
        lastTileScale = movingTile.transform.localScale;
        lastTilePosition = movingTile.transform.localPosition;
    }
}
