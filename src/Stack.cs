/*
 * Runs a tile-stacking game in which a tile slides back and forth above the stack and each click
 * drops it. A miss trims the overhang off as falling rubble, and a run of exact drops grows the
 * top back out. Update reads the click, then calls PlaceTile and SpawnTile in that order. It also
 * drives the slider through MoveTile and eases the last tile's scale and position and the camera
 * height each frame. PlaceTile, TilePosX, TilePosZ and SpawnTile share stackBounds,
 * lastTilePosition, secondaryPosition and isMovingOnX, which together describe the top of the
 * stack and the axis the next tile travels on. reverseTile takes back a placed tile for diamonds,
 * and startFromTheBestHeight lifts the stack and camera before play starts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Stack : ManagerBase
{

    private ColorTile colorTileScript;
    private TileEffectScript tileEffectScript;
    private gameScript gameScriptReference;

    /// <summary>
    /// Full width and depth of an untrimmed tile. The sliding tile swings 1.5 times this, so 8.25
    /// units either side of 0 on its axis.
    /// </summary>
    private const float BOUNDS_SIZE = 5.5f;
    /// <summary>
    /// Width added back on one axis by each exact drop once the combo is running; half of it,
    /// 0.325, is the step the tile centre shifts by.
    /// </summary>
    private const float STACK_BOUNDS_GAIN = 0.65f;
    /// <summary>
    /// Compared with combo before it is incremented, so growth starts on the sixth exact drop in a
    /// row (combo 5 &gt; 4).
    /// </summary>
    private const float COMBO_START_GAIN = 4f;
    /// <summary>
    /// Used both as each tile's height and as the vertical step between levels, so level n sits at
    /// n * 0.9.
    /// </summary>
    private float yTileScale = 0.9f;
    /// <summary>
    /// An offset at or below this counts as an exact drop, and the tile snaps onto the one below
    /// instead of being trimmed.
    /// </summary>
    public float ERROR_MARGIN = 0.2f;

    /// <summary>
    /// Filled only in Start, to colour the tiles that are children at that moment.
    /// </summary>
    private GameObject[] theStack;
    private int scoreCount = 0;
    /// <summary>
    /// Drives tileSpeed through PingPong in SpawnTile; it is reset once to 55 when it passes 69,
    /// and speedCountChange records that the reset has happened.
    /// </summary>
    private int speedCount = 0;
    private bool speedCountChange;
    private int combo = 0;
    /// <summary>
    /// tileTransition is the sine phase of the slide. secondaryPosition is the fixed coordinate on
    /// the axis the tile is not sliding along.
    /// </summary>
    private float tileTransition = 0f, secondaryPosition = 0f;
    private float yVelocity = 0f, cameraInitialYPosition, desiredPositionY;

    /// <summary>
    /// Only x and z are used, as the current top tile's width and depth; every miss subtracts from
    /// one and every combo drop adds to one.
    /// </summary>
    private Vector3 stackBounds = new Vector3(BOUNDS_SIZE, 0f, BOUNDS_SIZE);
    /// <summary>
    /// Local position of the top placed tile, which the next drop is measured against.
    /// </summary>
    private Vector3 lastTilePosition;
    private GameObject movingTile;
    private Color32 tileColor;

    private float tileSpeed = 1.4f;

    private bool isMovingOnX = true;
    private GameObject lastMovingTile;
    private Vector3 lastMovingTileScale;
    /// <summary>
    /// Target of the scale ease that Update runs on lastMovingTile while tileScaleChange is set;
    /// lastMovingTileScale is the start value and tileScaleSmoothTime the Lerp factor.
    /// </summary>
    private Vector3 smoothTileScale;
    private bool tileScaleChange;
    private float tileScaleSmoothTime;
    private Vector3 lastMovingTilePosition;
    /// <summary>
    /// Target of the matching position ease. While that ease is running, SpawnTile and PlaceTile
    /// read this target instead of the tile's mid-animation transform.
    /// </summary>
    private Vector3 smoothTilePosition;
    private bool tilePositionChange;
    private float tilePositionSmoothTime;
    private float cameraSmoothTime = 0.4f;
    private bool inGame = true;
    /// <summary>
    /// Diamond price of the next reverseTile, rising by one after each use.
    /// </summary>
    private int reverseCost = 1;
    /// <summary>
    /// Off-screen template cloned for every new sliding tile, and for rubble in the multi-colour
    /// modes.
    /// </summary>
    private GameObject originalTile;

    public int ScoreCount
    {
        get
        {
            return scoreCount;
        }
    }

    public GameObject MovingTile
    {
        get
        {
            return movingTile;
        }
    }

    public GameObject OriginalTile
    {
        get
        {
            return originalTile;
        }
    }

    private void Start()
    {
        // A 0.004 s physics step means 250 physics updates per second, which the falling rubble
        // and failed tiles run on.
        Time.fixedDeltaTime = 0.004f;
        gameScriptReference = GameObject.Find("GameController").GetComponent<gameScript>();
        colorTileScript = gameObject.GetComponent<ColorTile>();
        tileEffectScript = GameObject.Find("TileEffect").GetComponent<TileEffectScript>();

        // Parented before childCount is read on the next lines, so the template itself becomes the
        // last entry of theStack and is coloured with index childCount.
        originalTile = Instantiate(transform.GetChild(0).gameObject, new Vector3(-100, 0.1f, -100), Quaternion.identity);
        originalTile.name = "originalTile";
        originalTile.transform.parent = transform;

        combo = 0;
        theStack = new GameObject[transform.childCount];

        // Each starting child i is coloured with index i + 1; index 0 is left for the first
        // sliding tile.
        for (int i = transform.childCount - 1; i >= 0; --i)
        {
            theStack[i] = transform.GetChild(i).gameObject;
            colorTileScript.StartColor(theStack[i], i + 1);
        }

        // Starts far out at x = 75; the first MoveTile call moves it onto its sine path. It is
        // kinematic so it stays in place until EndGame releases it.
        movingTile = Instantiate(theStack[0], new Vector3(75, 0.1f, 0f), Quaternion.identity);
        movingTile.AddComponent<Rigidbody>().isKinematic = true;
        movingTile.transform.parent = transform;
        colorTileScript.StartColor(movingTile, 0);

        cameraInitialYPosition = 27.6f;
        desiredPositionY = cameraInitialYPosition;
    }

    private void Update()
    {
        if (gameScriptReference.inGame())
        {
            if (inGame && Input.GetButtonDown("Fire1"))
            {
                // A click that lands on a selected UI Button is ignored, so pressing a menu button
                // does not also drop a tile.
                if (!(EventSystem.current.currentSelectedGameObject != null && EventSystem.current.currentSelectedGameObject.GetComponent<Button>() != null))
                {
                    // PlaceTile returns false only when a miss trims the width or depth to zero or
                    // below, and that ends the run.
                    if (PlaceTile())
                    {
                        // Below a fixed height the sound matches the combo; at or above it the
                        // final-tile effect and sound play instead.
                        if (movingTile.transform.position.y < 1638)
                        {
                            soundManager.playTileSound(combo);
                        }
                        else
                        {
                            tileEffectScript.playLastTileEffect(movingTile.transform, tileColor);
                            soundManager.playLastTileSound();
                        }

                        // Counters go up before SpawnTile because it sets the new tile's height
                        // and camera target from scoreCount.
                        scoreCount++;
                        speedCount++;


                        SpawnTile();
                        gameScriptReference.addScore(1);

                        // One diamond every tenth placement, e.g. at scores 10, 20 and 30.
                        if (scoreCount > 0 && scoreCount % 10 == 0)
                        {
                            gameScriptReference.addDiamond(1);
                        }

                        if (gameScriptReference.bestScore < scoreCount)
                        {
                            gameScriptReference.changeBestScore(scoreCount);
                        }
                    }
                    else
                    {
                        EndGame();
                        inGame = false;
                    }
                }
            }

            if (inGame)
            {
                MoveTile();
            }

            // Lerp clamps its factor at 1, and the factor grows by 10.5 per second, so the ease
            // lands exactly on the target after about 0.095 s. The equality test then ends it and
            // resets the factor.
            if (tileScaleChange)
            {
                if (lastMovingTile.transform.localScale == smoothTileScale)
                {
                    tileScaleSmoothTime = 0f;
                    tileScaleChange = false;
                }
                else
                {
                    tileScaleSmoothTime += 10.5f * Time.deltaTime;
                    lastMovingTile.transform.localScale = Vector3.Lerp(lastMovingTileScale, smoothTileScale, tileScaleSmoothTime);
                }
            }

            if (tilePositionChange)
            {
                if (lastMovingTile.transform.localPosition == smoothTilePosition)
                {
                    tilePositionSmoothTime = 0f;
                    tilePositionChange = false;
                }
                else
                {
                    tilePositionSmoothTime += 10.5f * Time.deltaTime;
                    lastMovingTile.transform.localPosition = Vector3.Lerp(lastMovingTilePosition, smoothTilePosition, tilePositionSmoothTime);
                }
            }

            // Smoothing time 0.4 s and top speed 275 units per second; x and z stay pinned at
            // -26.6, so only the height follows the stack.
            float newYPosition = Mathf.SmoothDamp(Camera.main.transform.position.y, desiredPositionY, ref yVelocity, cameraSmoothTime, 275f);
            Camera.main.transform.position = new Vector3(-26.6f, newYPosition, -26.6f);
        }
    }

    private void MoveTile()
    {
        // Phase is in radians and advances by tileSpeed per second; at the starting speed of 1.4
        // one full swing takes about 4.5 s.
        tileTransition += Time.deltaTime * tileSpeed;

        if (isMovingOnX)
        {
            // The 90-radian offset sets where the swing starts: at phase 0 the tile sits at
            // sin(90) * 8.25, about 7.37.
            movingTile.transform.localPosition = new Vector3(Mathf.Sin(tileTransition + 90) * BOUNDS_SIZE * 1.5f, movingTile.transform.localPosition.y, secondaryPosition);
        }
        else
        {
            movingTile.transform.localPosition = new Vector3(secondaryPosition, movingTile.transform.localPosition.y, Mathf.Sin(tileTransition + 90) * BOUNDS_SIZE * 1.5f);
        }
    }

    private void SpawnTile()
    {
        // Resetting the phase makes every new tile start its swing from the same point.
        tileTransition = 0f;
        // The placed tile loses its kinematic body and stays where it was put. Its scale and
        // position are saved as the start of any ease Update runs on it.
        Destroy(movingTile.GetComponent<Rigidbody>());

        lastMovingTile = movingTile;
        lastMovingTileScale = movingTile.transform.localScale;
        lastMovingTilePosition = movingTile.transform.localPosition;

        // The clone is positioned directly above the tile just placed. While a grow ease is in
        // progress, the ease target is used instead of the half-moved transform.
        movingTile = Instantiate(originalTile);
        movingTile.transform.parent = transform;

        // scoreCount has already been incremented, so a tile spawned after the third placement
        // sits at 3 * 0.9 = 2.7.
        movingTile.transform.localPosition = new Vector3(tilePositionChange ? smoothTilePosition.x : lastMovingTilePosition.x, scoreCount * yTileScale, tilePositionChange ? smoothTilePosition.z : lastMovingTilePosition.z);
        lastTilePosition = new Vector3(tilePositionChange ? smoothTilePosition.x : lastMovingTilePosition.x, scoreCount * yTileScale, tilePositionChange ? smoothTilePosition.z : lastMovingTilePosition.z);
        movingTile.transform.localScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);

        movingTile.AddComponent<Rigidbody>().isKinematic = true;
        // tileColor is read back right after StartColor so later effects use this tile's colour.
        colorTileScript.StartColor(movingTile, -1);
        tileColor = colorTileScript.tileColor;

        desiredPositionY = cameraInitialYPosition + scoreCount * yTileScale;

        // Without a long combo the speed follows speedCount. Before the one-time reset it climbs
        // from 1.4 to 2.8 as speedCount goes 0 to 70; for example, speedCount 30 gives 2.0.
        if (combo <= 5)
        {
            if (!speedCountChange)
            {
                tileSpeed = 1.4f + Mathf.PingPong(speedCount, 70) * 0.02f;
            }
            else
            {
                // After the reset to 55 the base is 1.75, so 1.75 + 55 * 0.02 = 2.85, which is
                // clamped to 2.8. The value then ping-pongs down to the 1.75 floor and back.
                tileSpeed = Mathf.Clamp(1.75f + Mathf.PingPong(speedCount, 60) * 0.02f, 1.75f, 2.8f);
            }

            // speedCount / 69 exceeds 1 only once speedCount reaches 70. The reset therefore
            // happens once per run, guarded by speedCountChange.
            if ((speedCount / 69f) > 1f && !speedCountChange)
            {
                speedCount = 55;
                speedCountChange = true;
            }

        }

        // During a combo longer than five, speed rises by 0.18 per placement up to 2.8, and the
        // same one-time reset check applies.
        if (combo > 5)
        {
            tileSpeed += 0.18f;
            if (tileSpeed > 2.8f) tileSpeed = 2.8f;
            if ((speedCount / 69f) > 1f && !speedCountChange)
            {
                speedCount = 55;
                speedCountChange = true;
            }
        }

        // Past a fixed height the new tile is removed and the run stops taking input.
        if (movingTile.transform.position.y > 1639)
        {
            Destroy(movingTile);
            inGame = false;
        }
    }

    private bool PlaceTile()
    {
        Transform t = movingTile.transform;

        if (isMovingOnX)
        {
            // Positive when the tile stopped on the negative side of the one below, negative when
            // it overshot on the positive side.
            float deltaX = lastTilePosition.x - t.localPosition.x;

            // Miss: width shrinks by the overhang and the combo is lost. Example: width 5.5 over x
            // = 0 dropped at x = 1.0 gives delta -1, width 4.5 and centre 0.5, so the tile covers
            // -1.75 to 2.75.
            if (Mathf.Abs(deltaX) > ERROR_MARGIN)
            {
                combo = 0;
                stackBounds.x -= Mathf.Abs(deltaX);

                // stackBounds is already reduced when this fails, and the tile keeps its unscaled
                // size for EndGame to drop.
                if (stackBounds.x <= 0)
                {
                    return false;
                }

                float middle = (lastTilePosition.x + t.localPosition.x) / 2f;
                t.localScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);

                // The rubble piece is as wide as the overhang and sits on the side the tile
                // overshot. The delta and the kept width go along so multi-colour modes can
                // texture it.
                CreateRubble(
                    new Vector3
                    (t.localPosition.x > lastTilePosition.x ?
                    t.position.x + t.localScale.x / 2 : t.localPosition.x - t.localScale.x / 2
                    , t.localPosition.y
                    , t.localPosition.z),
                    new Vector3(Mathf.Abs(deltaX), yTileScale, t.localScale.z),
                    deltaX,
                    t.localScale.x,
                    isMovingOnX
                );

                t.localPosition = new Vector3(middle, scoreCount * yTileScale, lastTilePosition.z);

                // Mode 1 and mode 2 recolour the trimmed tile in their own way; other values leave
                // its colour unchanged.
                if (gameScriptReference.isTileMultiColor == 1)
                {
                    colorTileScript.colorReducedTileStack1(movingTile, deltaX, isMovingOnX);
                }
                else if (gameScriptReference.isTileMultiColor == 2)
                {
                    colorTileScript.colorReducedTileStack2(movingTile, deltaX, isMovingOnX);
                }
            }
            else
            {
                // Exact drop on X. Once the combo is running, the X axis is grown if it is short;
                // if X is already full width, the Z axis is grown instead.
                if (combo > COMBO_START_GAIN)
                {
                    if (stackBounds.x >= BOUNDS_SIZE)
                    {
                        t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                        TilePosZ();
                    }
                    else
                    {
                        t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                        TilePosX();
                    }
                }
                else
                {
                    // Before the combo threshold an exact drop only snaps and plays the frame
                    // effect chosen by combo + 1.
                    t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                    tileEffectScript.Effect(t, combo + 1);
                }

                combo++;
            }
        }
        else
        {
            // Same as the X branch with the axes swapped; the rubble and the new centre are taken
            // on Z.
            float deltaZ = lastTilePosition.z - t.localPosition.z;

            if (Mathf.Abs(deltaZ) > ERROR_MARGIN)
            {
                combo = 0;
                stackBounds.z -= Mathf.Abs(deltaZ);

                if (stackBounds.z <= 0)
                {
                    return false;
                }

                float middle = (lastTilePosition.z + t.localPosition.z) / 2f;
                t.localScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);

                CreateRubble(
                    new Vector3(t.localPosition.x, t.localPosition.y,
                    t.localPosition.z > lastTilePosition.z ?
                    t.localPosition.z + t.localScale.z / 2 : t.localPosition.z - t.localScale.z / 2),
                    new Vector3(t.localScale.x, yTileScale, Mathf.Abs(deltaZ)),
                    deltaZ,
                    t.localScale.z,
                    isMovingOnX
                    );

                t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, middle);

                if (gameScriptReference.isTileMultiColor == 1)
                {
                    colorTileScript.colorReducedTileStack1(movingTile, deltaZ, isMovingOnX);
                }
                else if (gameScriptReference.isTileMultiColor == 2)
                {
                    colorTileScript.colorReducedTileStack2(movingTile, deltaZ, isMovingOnX);
                }
            }
            else
            {
                // Exact drop on Z. Once the combo is running, Z is grown if short; otherwise X is
                // grown.
                if (combo > COMBO_START_GAIN)
                {
                    if (stackBounds.z >= BOUNDS_SIZE)
                    {
                        t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                        TilePosX();
                    }
                    else
                    {
                        t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                        TilePosZ();
                    }
                }
                else
                {
                    t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, lastTilePosition.z);
                    tileEffectScript.Effect(t, combo + 1);
                }

                combo++;
            }
        }

        // The next tile slides on the other axis, so this tile's coordinate on the current axis
        // becomes its fixed coordinate. If an ease is running, the ease target is used because the
        // transform has not arrived yet.
        if (!tilePositionChange)
        {
            secondaryPosition = isMovingOnX ? t.localPosition.x : t.localPosition.z;
        }
        else
        {
            secondaryPosition = isMovingOnX ? smoothTilePosition.x : smoothTilePosition.z;
        }

        // Flipping here makes successive tiles alternate between X and Z.
        isMovingOnX = !isMovingOnX;
        return true;
    }

    /// <summary>
    /// Grows the top tile by STACK_BOUNDS_GAIN on X, then either recentres it or shifts its centre.
    /// The result is eased in through the smoothing targets that Update animates.
    /// </summary>
    private void TilePosX()
    {
        Transform t = movingTile.transform;
        float tempBoundsX = stackBounds.x;
        stackBounds.x += STACK_BOUNDS_GAIN;


        float positionX = lastTilePosition.x;

        // Past the cap the width is clamped to 5.5 and the tile is recentred on 0. It is eased
        // only if the width actually grew; otherwise the scale and position are set directly.
        if (stackBounds.x > BOUNDS_SIZE)
        {
            stackBounds.x = BOUNDS_SIZE;
            positionX = 0;

            if (tempBoundsX < stackBounds.x)
            {
                tileEffectScript.tileIncreaseEffect(t, tileColor);

                tileScaleChange = true;
                smoothTileScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
                tilePositionChange = true;
                smoothTilePosition = new Vector3(positionX, scoreCount * yTileScale, lastTilePosition.z);
                changeLastTilePosition(smoothTilePosition);
            }
            else
            {
                t.localScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
                t.localPosition = new Vector3(positionX, scoreCount * yTileScale, lastTilePosition.z);
            }
        }
        else
        {
            float excessX = 0;

            // Checks whether a half-step shift outward would push past the 2.75 half-width.
            // Example: centre 1.0, width 3.0 grows to 3.65; 1 + 1.825 + 0.325 = 3.15 > 2.75, so
            // the centre moves 0.325 inward to 0.675. The tile then spans -1.15 to 2.5, keeping
            // its outer edge.
            if (Mathf.Abs(positionX) + stackBounds.x / 2f + 0.325f > 2.75f)
            {
                //determine the new center of the tile
                if (2.75f + Mathf.Abs(positionX) + t.localScale.x / 2f < stackBounds.x)
                {
                    // If the grown width exceeds the span from the far limit to the old tile's
                    // edge, the surplus is cut and the centre shift is reduced by half of it.
                    excessX = stackBounds.x - (2.75f + Mathf.Abs(positionX) + t.localScale.x / 2f);
                    stackBounds.x = 2.75f + Mathf.Abs(positionX) + t.localScale.x / 2f;
                }

                if (positionX > 0)
                {
                    positionX -= (STACK_BOUNDS_GAIN - excessX) / 2f;
                }
                else if (positionX < 0)
                {
                    positionX += (STACK_BOUNDS_GAIN - excessX) / 2f;
                }
            }
            else
            {
                // With room on both sides the growth goes to a random side: the centre moves 0.325
                // one way.
                if (Mathf.Round(Random.value) == 1)
                {
                    positionX += 0.325f;
                }
                else
                {
                    positionX -= 0.325f;
                }
            }

            tileScaleChange = true;
            smoothTileScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
            tilePositionChange = true;
            smoothTilePosition = new Vector3(positionX, scoreCount * yTileScale, lastTilePosition.z);
            changeLastTilePosition(smoothTilePosition);

            tileEffectScript.tileIncreaseEffect(t, tileColor);
        }

        // The combo frame effect plays on every grow, capped or not.
        tileEffectScript.Effect(t, combo + 1);
    }

    /// <summary>
    /// Mirrors TilePosX on the Z axis, with the same cap, recentring, edge limit and random shift.
    /// </summary>
    private void TilePosZ()
    {
        Transform t = movingTile.transform;
        float tempBoundsZ = stackBounds.z;
        stackBounds.z += STACK_BOUNDS_GAIN;
        float positionZ = lastTilePosition.z;

        if (stackBounds.z > BOUNDS_SIZE)
        {
            stackBounds.z = BOUNDS_SIZE;
            positionZ = 0;

            if (tempBoundsZ < stackBounds.z)
            {
                tileEffectScript.tileIncreaseEffect(t, tileColor);

                tileScaleChange = true;
                smoothTileScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
                tilePositionChange = true;
                smoothTilePosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, positionZ);
                changeLastTilePosition(smoothTilePosition);
            }
            else
            {
                t.localScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
                t.localPosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, positionZ);
            }
        }
        else
        {
            float excessZ = 0f;

            // Same edge test as on X: a half-step shift outward must not pass the 2.75 half-depth.
            if (Mathf.Abs(positionZ) + stackBounds.z / 2f + 0.325f > 2.75f)
            {
                //determine the new center of the tile
                if (2.75f + Mathf.Abs(positionZ) + t.localScale.z / 2f < stackBounds.z)
                {
                    excessZ = stackBounds.z - (2.75f + Mathf.Abs(positionZ) + t.localScale.z / 2f);
                    stackBounds.z = 2.75f + Mathf.Abs(positionZ) + t.localScale.z / 2f;
                }

                if (positionZ > 0)
                {
                    positionZ -= (STACK_BOUNDS_GAIN - excessZ) / 2f;
                }
                else if (positionZ < 0)
                {
                    positionZ += (STACK_BOUNDS_GAIN - excessZ) / 2f;
                }
            }
            else
            {
                if (Mathf.Round(Random.value) == 1)
                {
                    positionZ += 0.325f;
                }
                else
                {
                    positionZ -= 0.325f;
                }
            }

            tileScaleChange = true;
            smoothTileScale = new Vector3(stackBounds.x, yTileScale, stackBounds.z);
            tilePositionChange = true;
            smoothTilePosition = new Vector3(lastTilePosition.x, scoreCount * yTileScale, positionZ);
            changeLastTilePosition(smoothTilePosition);

            tileEffectScript.tileIncreaseEffect(t, tileColor);
        }

        tileEffectScript.Effect(t, combo + 1);
    }

    /// <summary>
    /// Builds one falling piece of trimmed overhang. The piece is the template clone in
    /// multi-colour modes and a plain cube otherwise. It gets a non-kinematic body, an impulse
    /// outward and mode-specific colouring.
    /// </summary>
    private void CreateRubble(Vector3 pos, Vector3 scale, float delta, float localScale, bool isMovingOnX)
    {
        GameObject go;
        if (gameScriptReference.isTileMultiColor > 0)
        {
            go = Instantiate(originalTile);
        }
        else
        {
            go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }

        go.transform.parent = transform;

        go.transform.localPosition = pos;
        go.transform.localScale = scale;

        go.AddComponent<Rigidbody>();
        go.layer = gameObject.layer;

        // Rubble is destroyed after 40 s only above this camera height. Further height bands add
        // extra components and hide the clean-up plane.
        if (Camera.main.transform.position.y > 237.2f)
        {
            Destroy(go, 40f);
        }

        if (Camera.main.transform.position.y > 652)
        {
            if (Camera.main.transform.position.y < 890)
            {
                go.AddComponent<RubbleScriptForJupiter>();
                Camera.main.transform.Find("Plane (remove tiles and rubble)").gameObject.SetActive(false);
            }
        }

        if (Camera.main.transform.position.y > 960)
        {
            if (Camera.main.transform.position.y < 1100)
            {
                go.AddComponent<RubbleScriptForSaturn>();
                Camera.main.transform.Find("Plane (remove tiles and rubble)").gameObject.SetActive(false);
            }
        }

        // The impulse pushes along the travel axis away from the tile below and scales with the
        // slide speed, e.g. 75.5 * 1.4 ≈ 105.7 at the starting speed.
        if (isMovingOnX)
        {
            if (lastTilePosition.x < pos.x)
            {
                go.GetComponent<Rigidbody>().AddForce(Vector3.right * 75.5f * tileSpeed, ForceMode.Impulse);
            }
            else
            {
                go.GetComponent<Rigidbody>().AddForce(Vector3.right * -75.5f * tileSpeed, ForceMode.Impulse);
            }
        }
        else
        {
            if (lastTilePosition.z < pos.z)
            {
                go.GetComponent<Rigidbody>().AddForce(Vector3.forward * 75.5f * tileSpeed, ForceMode.Impulse);
            }
            else
            {
                go.GetComponent<Rigidbody>().AddForce(Vector3.forward * -75.5f * tileSpeed, ForceMode.Impulse);
            }
        }

        if (gameScriptReference.isTileMultiColor > 0)
        {
            if (gameScriptReference.isTileMultiColor == 1)
            {
                colorTileScript.MaterialToTheRubble1(go, delta, localScale, isMovingOnX);
            }
            else if (gameScriptReference.isTileMultiColor == 2)
            {
                colorTileScript.MaterialToTheRubble2(go, delta, localScale, isMovingOnX);
            }
        }
        else
        {
            colorTileScript.ColorRubble(go);
        }

        go.tag = "Rubble";

        soundManager.playRubbleSound(movingTile.transform);
    }

    private void changeLastTilePosition(Vector3 pos)
    {
        lastTilePosition = pos;
    }

    /// <summary>
    /// Takes back one placed tile when there is a score and enough diamonds; each use raises the
    /// price by one.
    /// </summary>
    public void reverseTile()
    {
        if (gameScriptReference.score == 0 || gameScriptReference.Diamonds < reverseCost)
        {
            return;
        }

        // Walks children from second-last downward to find the highest Tile-tagged one (i). It
        // then finds the next Tile below it (j) to become the new top. Index 0 is never reached by
        // either loop.
        for (int i = transform.childCount - 2; i > 0; --i)
        {
            if (transform.GetChild(i).gameObject.tag == "Tile")
            {
                for (int j = i - 1; j > 0; --j)
                {
                    if (transform.GetChild(j).gameObject.tag == "Tile")
                    {
                        // The sliding tile takes j's size and is set one level down at the centre.
                        // lastTilePosition and stackBounds now describe j, so the next drop is
                        // measured against it.
                        movingTile.transform.localScale = new Vector3(transform.GetChild(j).gameObject.transform.localScale.x, yTileScale, transform.GetChild(j).gameObject.transform.localScale.z);
                        movingTile.transform.localPosition = new Vector3(0, (scoreCount - 1) * yTileScale, 0);
                        lastTilePosition = transform.GetChild(j).gameObject.transform.localPosition;
                        stackBounds = new Vector3(transform.GetChild(j).gameObject.transform.localScale.x, 0, transform.GetChild(j).gameObject.transform.localScale.z);

                        if (gameScriptReference.isTileMultiColor > 0)
                        {
                            colorTileScript.ReverseTile(movingTile, transform.GetChild(j).gameObject);
                        }

                        // While sliding on X the fixed coordinate is z, so j's z keeps the slider
                        // lined up with it; on Z it is j's x.
                        if (isMovingOnX)
                        {
                            secondaryPosition = transform.GetChild(j).gameObject.transform.localPosition.z;
                        }
                        else
                        {
                            secondaryPosition = transform.GetChild(j).gameObject.transform.localPosition.x;
                        }
                        break;
                    }
                }

                // Score and speed step back by one, and the camera target drops a level. Only one
                // tile is removed per call because of the outer break.
                Destroy(transform.GetChild(i).gameObject);

                gameScriptReference.reduceScore(1);
                gameScriptReference.reduceDiamond(reverseCost);

                scoreCount--;
                speedCount--;
                reverseCost++;

                desiredPositionY = cameraInitialYPosition + scoreCount * yTileScale;
                break;
            }
        }
    }

    /// <summary>
    /// Hides the clean-up plane and starts two coroutines. One raises the camera, and the other
    /// lifts the whole stack and then starts play.
    /// </summary>
    public void startFromTheBestHeight(int bestHeight)
    {
        Camera.main.transform.Find("Plane (remove tiles and rubble)").gameObject.SetActive(false);
        gameScriptReference.menuPanelFade();
        StartCoroutine(moveCamera(bestHeight));
        StartCoroutine("moveStack");
    }

    private System.Collections.IEnumerator moveCamera(int bestHeight)
    {
        desiredPositionY = cameraInitialYPosition + bestHeight * yTileScale;
        float currentVelocity = 0f;

        // Runs until the camera passes the target or gameScript reports play has started,
        // whichever comes first.
        while (Camera.main.transform.position.y <= desiredPositionY && !gameScriptReference.inGame())
        {

            float newYPosition = Mathf.SmoothDamp(Camera.main.transform.position.y, desiredPositionY, ref currentVelocity, cameraSmoothTime, 275f);
            Camera.main.transform.position = new Vector3(-26.6f, newYPosition, -26.6f);
            yield return null;
        }
    }

    private System.Collections.IEnumerator moveStack()
    {
        // The stack starts moving 1.15 s after the camera.
        yield return new WaitForSeconds(1.15f);
        float currentVelocity = 0f;

        // SmoothDamp only approaches its target, so the loop ends once the root is within 0.15
        // units below bestHeight * 0.9.
        while (gameObject.transform.position.y <= gameScriptReference.bestHeight * yTileScale - 0.15f)
        {
            float newYPosition = Mathf.SmoothDamp(gameObject.transform.position.y, gameScriptReference.bestHeight * yTileScale, ref currentVelocity, 0.5f, 275f);
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, newYPosition, gameObject.transform.position.z);
            yield return null;
        }

        // The camera base is raised by the lift so later camera targets include the stack's new
        // offset; play starts only after that.
        cameraInitialYPosition += gameScriptReference.bestHeight * yTileScale;
        Camera.main.transform.Find("Plane (remove tiles and rubble)").gameObject.SetActive(true);
        gameScriptReference.playGame();
    }

    private void EndGame()
    {
        // The failed tile becomes dynamic and falls.
        movingTile.GetComponent<Rigidbody>().isKinematic = false;

        // Within this camera height band it also gets a push away from the tile below and is
        // destroyed after 50 s. Other height bands add extra components.
        if (Camera.main.transform.position.y > 240f)
        {
            if (Camera.main.transform.position.y < 1700f)
            {
                if (isMovingOnX)
                {
                    if (lastTilePosition.x < movingTile.transform.position.x)
                    {
                        movingTile.GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * 75.5f * tileSpeed);
                    }
                    else
                    {
                        movingTile.GetComponent<Rigidbody>().AddRelativeForce(Vector3.right * -75.5f * tileSpeed);
                    }
                }
                else
                {
                    if (lastTilePosition.z < movingTile.transform.position.z)
                    {
                        movingTile.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * 75.5f * tileSpeed);
                    }
                    else
                    {
                        movingTile.GetComponent<Rigidbody>().AddRelativeForce(Vector3.forward * -75.5f * tileSpeed);
                    }
                }

                Destroy(movingTile, 50f);
            }
        }

        if (Camera.main.transform.position.y > 653)
        {
            if (Camera.main.transform.position.y < 891)
            {
                movingTile.AddComponent<RubbleScriptForJupiter>();
            }
        }

        if (Camera.main.transform.position.y > 960)
        {
            if (Camera.main.transform.position.y < 1098)
            {
                movingTile.AddComponent<RubbleScriptForSaturn>();
            }
        }


        // The camera's end-of-game motion starts before gameScript is told the game is over.
        Camera.main.GetComponent<endGameMoving>().activate(true);
        gameScriptReference.gameOver();
    }
}
