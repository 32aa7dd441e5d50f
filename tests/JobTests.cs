/*
 * Each test plays one scenario through the scene and the frame loop, using GameTest's helpers.
 * StartWith seeds the saved data and restarts, as a returning player would. Run and Execute send
 * text commands and return status lines of the form "score | BEST | diamonds | reverse cost |
 * panels". DropWhen steps frames until the sliding tile reaches a wanted offset and then taps. The
 * tests then check scene objects, private fields read through Field, saved data and the captured
 * console output. A second Start() in the middle of a test reloads the game from disk, which is
 * how persistence is checked.
 */
using System;
using System.IO;
using System.Linq;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job of ../shared/jobs.md, through the scene and the loop.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Reads the colour of one material slot on the tile's renderer. Slot 0 is the default; Job01
    /// checks slot 2 of the streaks material set.
    /// </summary>
    static Color32 TileColor(GameObject tile, int material = 0) => tile.GetComponent<MeshRenderer>().materials[material].color;

    /// <summary>
    /// PlaySound is set to 0 inside the save callback, so the restart that follows StartWith should
    /// come up muted and show the sounds-off sprite.
    /// </summary>
    [Fact]
    public void Job01_StartShowsTheMenuAndBuildsTheSavedStack()
    {
        StartWith(d =>
        {
            d.diamonds = 42;
            d.bestScore = 7;
            d.colors["bee"] = true;
            d.currentStackColor = "bee";
            d.currentStackMaterial = "streaks";
            PlayerPrefs.SetInt("PlaySound", 0);
        });

        Assert.StartsWith("score 0 | BEST 7 | diamonds 42 | reverse cost 1 | panels: menu, score, diamonds", Host.Status());
        // Child index 1 of the stack is the tile checked here; it should carry the saved streaks
        // materials tinted with the first bee colour.
        GameObject tile = Host.Stack.transform.GetChild(1).gameObject;
        Assert.Equal(new[] { "streaksMaterials0", "streaksMaterials1", "streaksMaterials2" }, tile.GetComponent<MeshRenderer>().materials.Select(m => m.name));
        Assert.Equal(Host.Stack.GetComponent<ColorTile>().beeColors[0], TileColor(tile, 2));
        Assert.True(AudioListener.pause);
        Assert.Equal(Host.SoundButton.soundsOff, Host.SoundButton.soundsButtonImage.sprite);
        // Ads are set up at start: the banner field is non-null and the interstitial has already
        // loaded.
        Assert.NotNull(Field<BannerView>(Host.Game, "bannerView"));
        Assert.True(Field<InterstitialAd>(Host.Game, "interstitial").IsLoaded());
    }

    [Fact]
    public void StartCommandShowsTheMenuThenPlay()
    {
        Start();
        Assert.Contains("panels: menu", Host.Status());
        // Execute is called directly so that every status line is kept, not only the last one.
        // Each tap scores one point, and the second tap's line no longer lists the menu panel.
        string[] lines = "playGame\nwait 0.8\ntap\nwait 1\ntap".Split('\n').Select(Host.Execute).ToArray();
        // Only the first seven characters ("score N") of each line are compared, so the rest of
        // the status can vary.
        Assert.Equal(new[] { "score 0", "score 0", "score 1", "score 1", "score 2" }, lines.Select(l => l.Substring(0, 7)));
        Assert.DoesNotContain("menu", lines[4]);
        Assert.StartsWith("error: unknown command 'jump'", Host.Execute("jump"));
    }

    [Fact]
    public void Job02_PlayTrimsRegrowsScoresAndClimbs()
    {
        Start();
        Run("playGame\nwait 0.5");
        // An offset between 1 and 1.4 is off target but still overlaps. The test expects this to
        // trim the width to 4.1–4.5 and to spawn exactly one falling rubble piece.
        DropWhen(d => d > 1f && d < 1.4f);
        float trimmed = Moving.transform.localScale.x;
        Assert.InRange(trimmed, 4.1f, 4.5f);
        GameObject rubble = Assert.Single(Tagged("Rubble"));
        float rubbleY = rubble.transform.position.y;
        Host.Wait(0.3f);
        Assert.True(rubble.transform.position.y < rubbleY);

        Vector3 below = Field<Vector3>(Host.Stack, "lastTilePosition");
        GameObject placed = Moving;
        DropPerfect();
        // A perfect drop snaps the tile exactly onto the x and z of the tile below, so exact
        // equality is used here rather than Near.
        Assert.Equal((below.x, below.z), (placed.transform.localPosition.x, placed.transform.localPosition.z));
        for (int i = 0; i < 4; i++) DropPerfect();
        // After five perfect drops the new tile is still at the trimmed width. The sixth
        // consecutive perfect drop widens it by 0.65.
        Assert.Equal(trimmed, Moving.transform.localScale.x);
        DropPerfect();
        Near(trimmed + 0.65f, Moving.transform.localScale.x);

        // Ten drops in total give score 10 and one diamond.
        for (int i = 0; i < 3; i++) DropPerfect();
        Host.Wait(3);
        Assert.StartsWith("score 10 | BEST 10 | diamonds 1", Host.Status());
        // The camera is expected at 27.6 plus 0.9 per point: 27.6 + 9 = 36.6.
        Near(27.6f + 10 * 0.9f, Camera.main.transform.position.y);
        // Expected tile speed: 1.4 + 0.12 + 0.72 = 2.24.
        Near(1.4f + 0.02f * 6 + 0.18f * 4, Field<float>(Host.Stack, "tileSpeed"));
    }

    [Fact]
    public void Job03_GameOverSavesAndReportsTheRecord()
    {
        Start();
        Run("playGame");
        DropPerfect();
        DropPerfect();
        GameObject missed = Moving;
        DropMiss();
        Host.Wait(1);

        // The missed tile is handed to physics (not kinematic) and falls below 2 × 0.9 − 1 = 0.8.
        Assert.False(missed.GetComponent<Rigidbody>().isKinematic);
        Assert.True(missed.transform.localPosition.y < 2 * 0.9f - 1f);
        Assert.Contains("| new record | panels: game over", Host.Status());
        // At game over the camera moves off to the side, below x = −27.
        Assert.True(Camera.main.transform.position.x < -27f);
        // The console has been captured since the constructor, so score reporting is checked
        // through its printed lines.
        Assert.Contains("ReportScore bestScore success!", Console.ToString());
        Assert.Contains("ReportScore bestHeight success!", Console.ToString());
        // Restarting reloads from disk, which shows that score 2 and height 2 were saved as
        // records.
        Start();
        Assert.Equal(2, DataController.data.bestScore);
        Assert.Equal(2, DataController.data.bestHeight);
        Assert.Contains("BEST 2", Host.Status());
    }

    [Fact]
    public void Job04_RetryGivesAFreshStackAndTheMenu()
    {
        Start();
        Run("playGame");
        DropPerfect();
        DropMiss();
        Host.Wait(2);

        // After retry and four seconds, the game is back to score 0 at the menu. BEST 1 is kept
        // from the single perfect drop.
        Assert.StartsWith("score 0 | BEST 1 | diamonds 0 | reverse cost 1 | panels: menu, score, diamonds |", Run("retryGame\nwait 4"));
        Assert.Single(Tagged("Stack"));
        Assert.Equal(0, Host.Stack.ScoreCount);
        // The camera returns to its base height of about 27.6.
        Assert.InRange(Camera.main.transform.position.y, 27.6f, 27.63f);
        Assert.True(Host.RemovalPlane.activeSelf);
    }

    [Fact]
    public void Job05_UndoRemovesTheLastTileForRisingDiamonds()
    {
        StartWith(d => d.diamonds = 3);
        Run("playGame");
        DropPerfect();
        Host.Wait(0.1f);
        // With only one tile placed, the undo button is hidden, and Execute refuses to press a
        // button that isn't shown.
        Assert.False(Host.Game.reverseTileButton.activeSelf);
        Assert.Equal("error: the button 'reverseTile' isn't shown", Host.Execute("reverseTile"));
        Assert.StartsWith("score 1 | BEST 1 | diamonds 3 | reverse cost 1", Host.Status());
        DropPerfect();
        DropPerfect();
        Host.Wait(0.1f);
        Assert.Contains("buttons: undo", Host.Status());

        // Each undo costs the current reverse cost, and the cost then rises by one. At score 3
        // with diamonds 3, the first undo pays 1 and gives score 2, diamonds 2, cost 2. The second
        // pays 2 and gives score 1, diamonds 0, cost 3.
        Assert.StartsWith("score 2 | BEST 3 | diamonds 2 | reverse cost 2", Run("reverseTile"));
        // After the undo the moving tile sits at the height for score 2: 2 × 0.9 = 1.8.
        Near(2 * 0.9f, Moving.transform.localPosition.y);
        Assert.StartsWith("score 1 | BEST 3 | diamonds 0 | reverse cost 3", Run("reverseTile"));
        DropPerfect();
        // With 0 diamonds against a cost of 3, reverseTile leaves the score at 2.
        Assert.StartsWith("score 2 | BEST 2 | diamonds 0 | reverse cost 3", Run("wait 0.1\nreverseTile"));
    }

    [Fact]
    public void Job06_StartFromTheBestHeightLiftsTheStackAndAddsToIt()
    {
        // Starting from best height 40 is expected to use up all 70 seeded diamonds.
        Assert.Contains("diamonds 0", StartFromTheBestHeight(40, 6));

        Assert.True(Host.Game.inGame());
        // The stack is lifted by 40 × 0.9 = 36, and the camera follows to 27.6 + 36 = 63.6.
        Near(36f, Host.Stack.transform.position.y, 0.2f);
        Near(27.6f + 36f, Camera.main.transform.position.y, 0.2f);
        DropPerfect();
        DropPerfect();
        DropMiss();
        // Two more tiles on top of height 40 make a new best height of 42.
        Assert.Equal(42, DataController.data.bestHeight);
        Assert.Equal(0, DataController.data.diamonds);
    }

    [Fact]
    public void Job07_ShopBuysAndKeepsATheme()
    {
        StartWith(d => d.diamonds = 250);
        Assert.Contains("panels: materials", Run("showMaterialsMenu"));
        // Buying the bee colour takes the diamonds from 250 down to 51.
        Assert.Contains("diamonds 51", Run("changeStackColor bee"));
        Transform bee = GameObject.Find("Colors/bee").transform;
        Assert.False(bee.Find("LockContent").gameObject.activeSelf);
        Assert.True(bee.Find("ColorSelectedImage").gameObject.activeSelf);
        Assert.False(GameObject.Find("Colors/ocean").transform.Find("ColorSelectedImage").gameObject.activeSelf);
        Run("changeStackMaterial circles\nexitMaterialsMenu");
        // After changeStackMaterial circles, the saved material is still "default".
        Assert.Equal("default", DataController.data.currentStackMaterial);

        Start();
        Assert.Contains("diamonds 51", Host.Status());
        Assert.Equal("bee", DataController.data.currentStackColor);
        ColorTile colors = Host.Stack.GetComponent<ColorTile>();
        // After a restart, the bought colour is still selected and is applied to the stack's
        // tiles.
        Assert.Equal(colors.beeColors[0], TileColor(Host.Stack.transform.GetChild(1).gameObject));
        Run("playGame");
        Color32 tileColor = TileColor(Moving);
        DropWhen(d => d > 1f && d < 1.4f);
        // Rubble cut off a tile keeps that tile's colour.
        Assert.Equal(tileColor, TileColor(Tagged("Rubble").Single()));
    }

    [Fact]
    public void Job08_AchievementsShowTheMilestonesPassedAndReset()
    {
        // Best height 300 against a previous best of 100 makes the panel animate the milestones
        // passed in between.
        StartWith(d =>
        {
            d.bestHeight = 300;
            d.previousBestHeight = 100;
        });
        AchievementsPanelScript panel = Host.Achievements;
        Run("showAchievements");
        // Right after opening, only the helicopter is shown. The further milestones up to the Moon
        // appear over the next ten seconds, but Mars does not.
        Assert.True(panel.helicopter.activeSelf);
        Assert.False(panel.plane.activeSelf);
        Host.Wait(10);

        Assert.True(panel.plane.activeSelf && panel.ISS.activeSelf && panel.Moon.activeSelf);
        Assert.False(panel.planeQuestionMark.activeSelf || panel.Mars.activeSelf);
        // The first slider ends at 275 and the second near the best height. The panel also moves
        // the camera to 300 × 0.9 + 27.6 = 297.6.
        Assert.Equal(275, panel.slider.value);
        Assert.InRange(panel.slider2.value, 299, 300);
        Assert.Matches("^YOUR BEST HEIGHT: (299|300)$", panel.textBestHeight.GetComponent<Text>().text);
        Near(300 * 0.9f + 27.6f, Camera.main.transform.position.y);
        Assert.Contains("panels: menu", Run("exitAchievements"));
        // Leaving the panel brings the camera back to 27.6.
        Near(27.6f, Camera.main.transform.position.y);

        Run("showAchievements\nresetBestHeight");
        // resetBestHeight hides the reached milestones and shows question marks instead. After a
        // restart, best height, previous best and best score all read 0.
        Assert.False(panel.helicopter.activeSelf || panel.Moon.activeSelf || panel.MoonText.activeSelf);
        Assert.True(panel.helicopterQuestionMark.activeSelf && panel.MoonQuestionMark.activeSelf);
        Start();
        Assert.Equal((0, 0, 0), (DataController.data.bestHeight, DataController.data.previousBestHeight, DataController.data.bestScore));

        // Closed while the ISS fades in, the panel shows it in full on the next opening.
        StartWith(d =>
        {
            d.bestHeight = 300;
            d.previousBestHeight = 210;
        });
        panel = Host.Achievements;
        Run("showAchievements\nwait 0.5\nexitAchievements\nshowAchievements");
        // The ISS picture's alpha is 0.8 and its text's alpha is 1.
        Assert.Equal((0.8f, 1f), (panel.ISS.GetComponent<Image>().color.a, panel.ISSText.GetComponent<Text>().color.a));
    }

    [Fact]
    public void Job09_SoundSwitchesAndFollowsTheGame()
    {
        Start();
        // The sound switch is saved: the game is still muted after a restart.
        Run("switchSound");
        Assert.True(AudioListener.pause);
        Start();
        Assert.True(AudioListener.pause);
        Assert.Equal(Host.SoundButton.soundsOff, Host.SoundButton.soundsButtonImage.sprite);
        Run("switchSound");
        Assert.False(AudioListener.pause);
        Assert.Equal(Host.SoundButton.soundsOn, Host.SoundButton.soundsButtonImage.sprite);
        SoundManager sound = Host.Sound;
        // The switch itself plays the button click sound on the button source.
        Assert.Equal(sound.buttonClickSound, sound.buttonAudioSource.lastClipPlayed);

        Run("playGame");
        for (int i = 0; i < 3; i++) DropPerfect();
        Assert.Equal(sound.tileSound, sound.playerAudioSource.lastClipPlayed);
        // After three perfect drops in a row the tile sound plays at pitch 1.05.
        Near(1.05f, sound.playerAudioSource.pitch);
        DropWhen(d => d > 1f && d < 1.4f);
        // Rubble plays one of the two rubble clips.
        Assert.Contains(sound.rubbleAudioSource.lastClipPlayed, new[] { sound.rubbleSound1, sound.rubbleSound2 });

        sound.playBlockIncreaseSound();
        Assert.Equal(sound.blockIncreaseSound, sound.playerAudioSource.lastClipPlayed);
        sound.PlayMusicGame();
        Assert.True(sound.musicSource.isPlaying && sound.musicSource.loop);
        Assert.Equal(sound.gameMusic, sound.musicSource.clip);
    }

    [Fact]
    public void Job10_AltitudeSwitchesSceneryAndSpawnsAsteroids()
    {
        StartFromTheBestHeight(700, 9);

        AltitudeEvents altitude = Host.Altitude;
        // At best height 700 the camera is at 27.6 + 700 × 0.9 = 657.6. Jupiter and Mars are
        // shown, and gravity is zero.
        Near(657.6f, Camera.main.transform.position.y, 0.2f);
        Assert.True(altitude.jupiter.activeSelf && altitude.mars.activeSelf);
        Assert.False(altitude.moon.activeSelf || altitude.helicopter.activeSelf || altitude.saturn.activeSelf);
        Assert.Equal(Vector3.zero, Physics.gravity);
        Assert.Equal(0.2f, altitude.stackLight.intensity);
        Assert.Equal(Host.Sound.cosmicSound, Host.Sound.musicSource.clip);
        Assert.True(Host.Sound.musicSource.isPlaying);
        // Asteroids are found by name among untagged objects. All of them should be destroyed
        // within twenty seconds.
        GameObject[] asteroids = Tagged("Untagged").Where(o => o.name.StartsWith("Asteroid")).ToArray();
        Assert.NotEmpty(asteroids);
        Host.Wait(20);
        Assert.All(asteroids, a => Assert.True(a == null));
    }

    [Fact]
    public void Job11_PlanetRubbleIsPulledIntoThePlanet()
    {
        // At height 700, rubble gets the Jupiter script and the removal plane is off.
        StartFromTheBestHeight(700, 9);
        DropWhen(d => d > 1f && d < 1.4f);
        GameObject rubble = Tagged("Rubble").Single();
        Assert.NotNull(rubble.GetComponent<RubbleScriptForJupiter>());
        Assert.False(Host.RemovalPlane.activeSelf);
        GameObject missed = Moving;
        DropMiss();
        Vector3 jupiter = Host.Altitude.jupiter.transform.position;
        float distance = Vector3.Distance(jupiter, missed.transform.position);
        Vector3 scale = missed.transform.localScale;
        Host.Wait(1);
        Assert.NotNull(missed.GetComponent<RubbleScriptForJupiter>());
        // Within a second, a missed tile gets at least 5 units closer to Jupiter and shrinks in x
        // and z. Both pieces are gone ten seconds later.
        Assert.True(Vector3.Distance(jupiter, missed.transform.position) < distance - 5);
        Assert.True(missed.transform.localScale.x < scale.x && missed.transform.localScale.z < scale.z);
        Host.Wait(10);
        Assert.True(rubble == null && missed == null);

        // At height 1100, rubble gets the Saturn script and plays the Saturn clip on the
        // black-hole source below full volume. That clip stops once the rubble is destroyed.
        StartFromTheBestHeight(1100, 10);
        DropWhen(d => d > 1f && d < 1.4f);
        rubble = Tagged("Rubble").Single();
        Host.Wait(0.1f);
        Assert.NotNull(rubble.GetComponent<RubbleScriptForSaturn>());
        Assert.Equal(Host.Sound.saturnSound, Host.Sound.blackHoleAudioSource.clip);
        Assert.True(Host.Sound.blackHoleAudioSource.isPlaying);
        Assert.True(Host.Sound.blackHoleAudioSource.volume < 1f);
        Host.Wait(10);
        Assert.True(rubble == null);
        Assert.False(Host.Sound.blackHoleAudioSource.isPlaying);
    }

    [Fact]
    public void Job12_TheLastTileCompletesTheGameIntoTheBlackHole()
    {
        // Best height 1821 places the next perfect tile at 1822, which completes the game.
        StartFromTheBestHeight(1821, 12);
        Assert.True(Host.Game.inGame());
        Assert.Equal(Host.Sound.blackHoleSound, Host.Sound.blackHoleAudioSource.clip);
        DropPerfect();
        Assert.Equal(Host.Sound.lastTileSound, Host.Sound.playerAudioSource.lastClipPlayed);
        Assert.True(Host.TileEffect.lastTileEffect.isPlaying);
        // The stack is captured before the wait so its children can be counted after the
        // black-hole animation.
        GameObject stack = Host.Game.newStack;
        Host.Wait(4);

        Assert.Equal(gameScript.GameState.gameCompleted, Host.Game.gameState);
        Assert.Contains("panels: game complete", Host.Status());
        Assert.True(Camera.main.transform.position.x < -30f);
        Assert.Equal(1822, DataController.data.bestHeight);
        Assert.Equal(1, DataController.data.bestScore);
        // The last child of the stack carries the black-hole tile script. After fifteen seconds
        // the stack has no children left.
        Assert.NotNull(stack.transform.GetChild(stack.transform.childCount - 1).GetComponent<TileScriptForBlackHole>());
        Host.Wait(15);
        Assert.Equal(0, stack.transform.childCount);

        // retryGame2 returns to the menu with the camera back at 27.60.
        Assert.StartsWith("score 0 | BEST 1 | diamonds 0 | reverse cost 1 | panels: menu, score, diamonds | camera y 27.60", Run("retryGame2"));
    }

    [Fact]
    public void Job13_ShareSavesAScreenshotAndRateOpensTheStore()
    {
        Start();
        Run("playGame");
        DropPerfect();
        DropPerfect();
        // The command name is used as it stands. The screenshot is written under the test's own
        // data folder, so the file path is checked directly.
        Run("OnAndroidTakeScreenShotAndShare");

        byte[] png = File.ReadAllBytes(Path.Combine(DataDir, "shareScreenshot", "capture.png"));
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
        // Sharing is seen only through console lines: the activity, the score text and the image
        // type.
        Assert.Contains("startActivity: ", Console.ToString());
        Assert.Contains("I scored 2 points", Console.ToString());
        Assert.Contains("image/png", Console.ToString());
        Run("RateUs");
        Assert.Contains("OpenURL: market://details?id=", Console.ToString());
    }

    [Fact]
    public void Job14_LeaderboardShowsTheReportedScores()
    {
        Start();
        Run("playGame");
        DropPerfect();
        DropPerfect();
        DropMiss();
        Run("showLeaderboard");
        // Both leaderboards report 2, the score and height reached before the miss.
        Assert.Contains("Leaderboards: YOUR_LEADERBOARD_BEST_HEIGHT_ID=2 YOUR_LEADERBOARD_SCORE_ID=2", Console.ToString());
    }

    [Fact]
    public void Job15_AdsFollowTheGames()
    {
        Start();
        Run("playGame");
        BannerView banner = Field<BannerView>(Host.Game, "bannerView");
        // The banner shows during play and hides at game over.
        Assert.True(banner.IsShown);
        DropMiss();
        Assert.False(banner.IsShown);
        // Three games end in a miss, with two retries in between, and no interstitial has been
        // shown yet. The third retry shows one.
        for (int game = 2; game <= 3; game++)
        {
            Run("retryGame\nwait 2\nplayGame");
            DropMiss();
        }
        Assert.DoesNotContain("InterstitialAd: shown", Console.ToString());
        Run("retryGame\nwait 2");
        Assert.Contains("InterstitialAd: shown", Console.ToString());
        // The shown interstitial is captured before playGame. Afterwards it is no longer loaded,
        // while the field now holds a newly loaded one.
        InterstitialAd shown = Field<InterstitialAd>(Host.Game, "interstitial");
        Run("playGame");
        Assert.False(shown.IsLoaded());
        Assert.True(Field<InterstitialAd>(Host.Game, "interstitial").IsLoaded());

        // The rewarded-ad button is hidden during play. It appears ("video") after a miss, gives
        // 20 diamonds once, and hides again.
        Assert.StartsWith("error: the button 'ShowRewardedAd' isn't shown", Host.Execute("ShowRewardedAd"));
        DropMiss();
        Assert.Contains("video", Host.Status());
        Assert.Contains("diamonds 20", Run("ShowRewardedAd"));
        Assert.DoesNotContain("video", Host.Status());
        Assert.StartsWith("error: the button 'ShowRewardedAd' isn't shown", Host.Execute("ShowRewardedAd"));
        // The 20 diamonds are saved.
        Start();
        Assert.Equal(20, DataController.data.diamonds);
    }

    [Fact]
    public void Job16_StoreCallbacksAddDiamondsAndRemoveAds()
    {
        Start();
        Host.Game.purchaseDiamonds(100);
        Assert.Contains("diamonds 100", Host.Status());
        BannerView banner = Field<BannerView>(Host.Game, "bannerView");
        // removeAds destroys the banner and unloads the interstitial. After a restart neither is
        // created, and the bought diamonds persist.
        Host.Game.removeAds();
        Assert.True(banner.IsDestroyed);
        Assert.False(Field<InterstitialAd>(Host.Game, "interstitial").IsLoaded());

        Start();
        Assert.Contains("diamonds 100", Host.Status());
        Assert.Null(Field<BannerView>(Host.Game, "bannerView"));
        Assert.Null(Field<InterstitialAd>(Host.Game, "interstitial"));
    }

    [Fact]
    public void Job17_AntiAliasingSwitches()
    {
        Start();
        // The first changeAA sets anti-aliasing to 2, and the second sets it to 0.
        Run("changeAA");
        Assert.Equal(2, QualitySettings.antiAliasing);
        Run("changeAA");
        Assert.Equal(0, QualitySettings.antiAliasing);
    }

    [Fact]
    public void Job18_EffectsPlayAndClearThemselves()
    {
        Start();
        Run("playGame");
        // The first three children of the tile effect object are its frames.
        GameObject[] frames = Enumerable.Range(0, 3).Select(i => Host.TileEffect.transform.GetChild(i).gameObject).ToArray();
        DropWhen(d => d > 1f && d < 1.4f);
        Host.Wait(3);
        // Rubble removes itself within three seconds.
        Assert.Empty(Tagged("Rubble"));
        for (int drop = 1; drop <= 5; drop++)
        {
            DropPerfect();
            // Perfect drop n shows only frame n % 3: drop 1 shows frame 1, and drop 3 shows frame
            // 0. All frames are hidden again after 1.2 seconds.
            Assert.Equal(new[] { drop % 3 == 0, drop % 3 == 1, drop % 3 == 2 }, frames.Select(f => f.activeSelf));
            Host.Wait(1.2f);
            Assert.All(frames, f => Assert.False(f.activeSelf));
        }
        // This sixth consecutive perfect drop spawns the increase burst. Its gravity modifier
        // starts at 0, is 1.8 after 0.4 seconds, and the burst is destroyed within another second.
        DropPerfect();
        ParticleSystem burst = GameObject.Find("TileIncreaseEffect(Clone)").GetComponent<ParticleSystem>();
        Assert.Equal(0f, burst.main.gravityModifier);
        Host.Wait(0.4f);
        Assert.Equal(1.8f, burst.main.gravityModifier);
        Host.Wait(1);
        Assert.True(burst == null);

        // This effect is built by hand on the score panel, with a one-second lifetime. It is
        // partly faded 0.1 seconds after StartEffect, inactive by 0.7 seconds, and destroyed by
        // 1.1 seconds.
        GameObject effect = new GameObject("Effect0", typeof(RectTransform), typeof(Image), typeof(SingleTileEffect0), typeof(DestroyByTime));
        effect.transform.parent = Host.Game.scorePanel.transform;
        effect.GetComponent<DestroyByTime>().lifetime = 1f;
        Host.Wait(0.1f);
        effect.GetComponent<SingleTileEffect0>().StartEffect(7);
        Host.Wait(0.1f);
        Assert.InRange(effect.GetComponent<Image>().color.a, 0.7f, 0.9f);
        Host.Wait(0.6f);
        Assert.False(effect.activeSelf);
        Host.Wait(0.4f);
        Assert.True(effect == null);

        // This controller is also built by hand, with its audio source assigned before playAudio.
        AudioController controller = new GameObject("Audio", typeof(AudioController)).GetComponent<AudioController>();
        controller.audioSource = controller.gameObject.AddComponent<AudioSource>();
        controller.audioSource.clip = Host.Sound.gameMusic;
        controller.playAudio();
        Assert.True(controller.audioSource.isPlaying);
        Assert.Equal(Host.Sound.gameMusic, controller.audioSource.lastClipPlayed);
    }
}
