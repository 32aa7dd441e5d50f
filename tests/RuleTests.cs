/*
 * Checks the game's rules end to end through the GameTest helpers: each test boots the game with
 * Start or StartWith, drives it with Run commands and the drop helpers, then asserts on scene
 * objects, saved data and private fields of the stack. The stack tests run the tile-trimming
 * geometry and the speed curve. The rest cover palettes, shop prices, the best-height start, save
 * and load, achievement thresholds, rubble sounds and altitude effects. Every test starts its own
 * game, so state left by one never reaches the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that the jobs rest on, related cases together.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Reads the stack's private tileSpeed on each access, so the value is current after every
    /// drop.
    /// </summary>
    float Speed => Field<float>(Host.Stack, "tileSpeed");

    [Fact]
    public void StackTrimsTheOverhangIntoRubbleOnEitherSide()
    {
        Start();
        Run("playGame");
        GameObject first = Moving;
        // An offset between 1 and 1.3 overhangs on the positive x side, for example d = 1.2 leaves
        // a 4.3-wide tile centred at 0.6.
        float d = DropWhen(o => o > 1f && o < 1.3f);
        Near(5.5f - d, first.transform.localScale.x);
        Near(d / 2, first.transform.localPosition.x);
        Transform rubble = Tagged("Rubble").Single().transform;
        Near(d, rubble.localScale.x);
        // The rubble covers just the cut-off strip, so with d = 1.2 it spans 2.75 to 3.95 and is
        // centred at (5.5 + 1.2) / 2 = 3.35.
        Near((5.5f + d) / 2, rubble.localPosition.x);
        Near(d / 2, Moving.transform.localPosition.x);

        GameObject second = Moving;
        // The second tile moves on z, and a negative offset trims the negative side: e = -0.6
        // gives a 4.9-deep tile centred at -0.3 and rubble 0.6 deep at -3.05.
        float e = DropWhen(o => o < -0.5f && o > -0.8f);
        Near(5.5f + e, second.transform.localScale.z);
        Near(e / 2, second.transform.localPosition.z);
        // The first rubble is d wide in x and 5.5 deep in z, so the z < 1 test leaves only the new
        // piece.
        rubble = Tagged("Rubble").Single(r => r.transform.localScale.x < 5f && r.transform.localScale.z < 1f).transform;
        Near(-e, rubble.localScale.z);
        Near(-(5.5f - e) / 2, rubble.localPosition.z);
        // The new rubble keeps the x width left by the first trim.
        Near(5.5f - d, rubble.localScale.x);
    }

    [Fact]
    public void StackRegrowthPassesToTheOtherAxisAndStopsAtFullWidth()
    {
        Start();
        Run("playGame");
        float d = DropWhen(o => o > 1f && o < 1.3f);
        // Six perfect drops after one trim add only 0.65 of width in total, with the centre moving
        // half of that back toward 0.
        for (int i = 0; i < 6; i++) DropPerfect();
        Near(5.5f - d + 0.65f, Moving.transform.localScale.x);
        Near(d / 2 - 0.325f, Field<Vector3>(Host.Stack, "lastTilePosition").x);

        // The seventh perfect drop restores the full 5.5 on both axes and recentres, so growth
        // never passes the starting width.
        DropPerfect();
        Assert.Equal(5.5f, Moving.transform.localScale.x);
        Assert.Equal(5.5f, Moving.transform.localScale.z);
        Assert.Equal(0f, Field<Vector3>(Host.Stack, "lastTilePosition").x);
    }

    [Fact]
    public void StackSpeedPingPongsThenRisesThroughALongCombo()
    {
        Start();
        Run("playGame");
        float expected = 1.4f;
        for (int tile = 1; tile <= 14; tile++)
        {
            DropPerfect();
            // The first five tiles add 0.02 each (1.42 up to 1.5), then each adds 0.18: 1.68, 1.86
            // and so on up to 2.76 at tile 12, and tile 13 is clamped to 2.8.
            expected = tile <= 5 ? 1.4f + 0.02f * tile : Math.Min(2.8f, expected + 0.18f);
            Near(expected, Speed, 0.001f);
        }
        // An exact comparison, which holds only if the stack clamps to 2.8 itself and does not
        // arrive there by adding.
        Assert.Equal(2.8f, Speed);
    }

    [Fact]
    public void StackSpeedTurnsToTheSecondBandAfterTile69()
    {
        Start();
        Run("playGame");
        for (int tile = 1; tile <= 71; tile++)
        {
            // A trim ends the long combo, so that tiles 66 to 71 follow the ping-pong.
            if (tile == 66) DropWhen(o => o > 0.21f && o < 1f);
            else DropPerfect();
            // Three tiles after the trim the speed has reached 2.78, and the last two tiles take
            // it to 2.8.
            if (tile == 69) Near(2.78f, Speed, 0.001f);
        }
        // After 71 tiles the counter stands at 56 and the change flag is set.
        Assert.Equal(56, Field<int>(Host.Stack, "speedCount"));
        Assert.True(Field<bool>(Host.Stack, "speedCountChange"));
        Assert.Equal(2.8f, Speed);
    }

    [Fact]
    public void ColorTilePicksEachThemesPalette()
    {
        // Child i - 1 of the stack is the i-th tile, and every material on it must equal the
        // palette's two colours blended by t(i); for ocean, i = 3 gives t = 0.21.
        void Check(string color, string material, Func<ColorTile, Color32[]> palette, Func<int, float> t)
        {
            StartWith(d =>
            {
                d.currentStackColor = color;
                d.currentStackMaterial = material;
            });
            ColorTile tiles = Host.Stack.GetComponent<ColorTile>();
            Color32[] colors = palette(tiles);
            for (int i = 1; i <= 6; i++)
            {
                Material[] materials = Host.Stack.transform.GetChild(i - 1).GetComponent<MeshRenderer>().materials;
                // Both sides are compared as Color32 so that float rounding in the material colour
                // cannot fail the check.
                Assert.All(materials, m => Assert.Equal(Color32.Lerp(colors[0], colors[1], t(i)), (Color32)m.color));
            }
        }

        Check("ocean", "default", c => c.oceanColors, i => Mathf.PingPong(i * 0.07f, 0.99f));
        Check("volcano", "default", c => c.volcanoColors, i => Mathf.Abs(Mathf.Sin(i * 0.19f)));
        Check("bee", "default", c => c.beeColors, i => i % 2 == 0 ? 0f : 0.98f);
        // A purple colour with the snowflakes material draws from the ocean palette and sets a
        // white tileColor.
        Check("purple", "snowflakes", c => c.oceanColors, i => Mathf.PingPong(i * 0.07f, 0.99f));
        Assert.Equal(new Color32(255, 255, 255, 255), Host.Stack.GetComponent<ColorTile>().tileColor);
        Check("green", "moroccan", c => c.butterfliesColors, i => Mathf.PingPong(i * 0.07f, 0.99f));
        // The moroccan material is swapped onto the tiles, so its name is checked on the first
        // tile.
        Assert.Equal("moroccanMaterials0", Host.Stack.transform.GetChild(0).GetComponent<MeshRenderer>().materials[0].name);
    }

    [Fact]
    public void ShopSellsOnlyForMoreThan199AndFallsBackOnUnknownNames()
    {
        StartWith(d => d.diamonds = 199);
        DataController data = DataController.data;
        Run("changeStackColor bee");
        // With 199 diamonds the purchase is refused, and the colour and balance are unchanged.
        Assert.Equal(("ocean", 199, false), (data.currentStackColor, data.diamonds, (bool)data.colors["bee"]));

        Host.Game.purchaseDiamonds(1);
        Run("changeStackColor bee");
        // At 200 diamonds buying bee costs 199 and leaves 1.
        Assert.Equal(("bee", 1, true), (data.currentStackColor, data.diamonds, (bool)data.colors["bee"]));
        Run("changeStackColor ocean\nchangeStackColor bee");
        // Switching between owned colours costs nothing.
        Assert.Equal(("bee", 1), (data.currentStackColor, data.diamonds));
        Run("changeStackColor gold");
        // An unknown name puts the colour back to ocean.
        Assert.Equal("ocean", data.currentStackColor);

        Run("changeStackMaterial streaks");
        Assert.Equal("default", data.currentStackMaterial);
        Host.Game.purchaseDiamonds(300);
        Run("changeStackMaterial streaks");
        // 301 diamonds less 199 leaves 102, and streaks sets the multicolour mode to 1.
        Assert.Equal(("streaks", 102, 1), (data.currentStackMaterial, data.diamonds, Host.Game.isTileMultiColor));
        Host.Game.purchaseDiamonds(200);
        Run("changeStackMaterial circles");
        Assert.Equal(2, Host.Game.isTileMultiColor);
        Run("changeStackMaterial marble");
        // Marble leaves the material on default and turns the multicolour mode off.
        Assert.Equal(("default", 0), (data.currentStackMaterial, Host.Game.isTileMultiColor));
    }

    [Fact]
    public void BestHeightNeeds70DiamondsAndOnlyGrowsOnABetterGame()
    {
        StartWith(d =>
        {
            d.diamonds = 69;
            d.bestHeight = 10;
            d.bestScore = 5;
        });
        // With 69 diamonds the request spends nothing and the game stays on the menu.
        Assert.Contains("diamonds 69 | reverse cost 1 | panels: menu", Run("startFromTheBestHeight\nwait 3"));
        Assert.False(Host.Game.isStartFromTheBestHeight);
        Run("playGame");
        DropPerfect();
        DropMiss();
        // A one-tile game scores below the stored best, so both records stay as they were.
        Assert.Equal((10, 5), (DataController.data.bestHeight, DataController.data.bestScore));
        Assert.DoesNotContain("new record", Host.Status());

        StartWith(d =>
        {
            d.diamonds = 70;
            d.bestHeight = 0;
        });
        // 70 diamonds are still not spent when there is no best height to start from.
        Assert.Contains("diamonds 70 | reverse cost 1 | panels: menu", Run("startFromTheBestHeight\nwait 3"));
    }

    [Fact]
    public void SaveKeepsEveryFieldAndLoadKeepsTheDefaultsWithoutAFile()
    {
        Start();
        DataController data = DataController.data;
        // No save file exists yet, so every value below is a default.
        Assert.False(File.Exists(Path.Combine(DataDir, "playerData.dat")));
        Assert.Equal(("ocean", "default", 0, false), (data.currentStackColor, data.currentStackMaterial, data.diamonds, data.noAds));
        // Of the eight colours and eight materials, only ocean and default start out owned.
        Assert.Equal(new[] { "ocean" }, data.colors.Keys.Cast<string>().Where(k => (bool)data.colors[k]));
        Assert.Equal(8, data.colors.Count);
        Assert.Equal(new[] { "default" }, data.materials.Keys.Cast<string>().Where(k => (bool)data.materials[k]));
        Assert.Equal(8, data.materials.Count);

        (data.diamonds, data.bestScore, data.bestHeight, data.previousBestHeight, data.noAds) = (1, 2, 3, 4, true);
        (data.currentStackColor, data.currentStackMaterial) = ("desert", "leaves");
        data.colors["desert"] = true;
        data.materials["leaves"] = true;
        data.Save();
        // Restarting reloads from the file just saved, so each field must come back unchanged.
        Start();
        data = DataController.data;
        Assert.Equal((1, 2, 3, 4, true, "desert", "leaves"), (data.diamonds, data.bestScore, data.bestHeight, data.previousBestHeight, data.noAds, data.currentStackColor, data.currentStackMaterial));
        Assert.True((bool)data.colors["desert"] && (bool)data.materials["leaves"] && !(bool)data.colors["bee"]);
    }

    [Fact]
    public void AchievementMilestonesShowOnlyPastTheirHeight()
    {
        // Sets the best height and the previously seen best height, then opens the panel.
        AchievementsPanelScript Open(int seen, int best)
        {
            StartWith(d =>
            {
                d.previousBestHeight = seen;
                d.bestHeight = best;
            });
            Run("showAchievements");
            return Host.Achievements;
        }

        // 45 is the first height that shows the balloon, and 276 is the first that fills the
        // second slider.
        Assert.False(Open(44, 44).airBalloon.activeSelf);
        Assert.True(Open(45, 45).airBalloon.activeSelf);
        Assert.False(Open(275, 275).slider2FillArea.activeSelf);
        Assert.True(Open(276, 276).slider2FillArea.activeSelf);
        // While the seen height is behind the best, the black hole stays hidden until three
        // seconds have passed.
        AchievementsPanelScript panel = Open(1752, 1822);
        Assert.False(panel.BlackHole.activeSelf);
        Host.Wait(3);
        Assert.True(panel.BlackHole.activeSelf && panel.Neptune.activeSelf);
        Assert.Equal("GAME COMPLETED!!!", panel.textBestHeight.GetComponent<Text>().text);
    }

    [Fact]
    public void RubbleSoundsTakeEitherClipSilenceTheNextTileAndStopAtTheTop()
    {
        Start();
        SoundManager sound = Host.Sound;
        Transform top = new GameObject("Top").transform;
        // 1639 is at or above the top, where a rubble sound plays nothing.
        top.position = new Vector3(0, 1639, 0);
        sound.playRubbleSound(top);
        Assert.Null(sound.rubbleAudioSource.lastClipPlayed);

        var clips = new HashSet<AudioClip>();
        for (int i = 0; i < 40; i++)
        {
            sound.playRubbleSound(Host.Stack.transform);
            clips.Add(sound.rubbleAudioSource.lastClipPlayed);
        }
        // Forty calls are enough to see both rubble clips and no other clip.
        Assert.Equal(new HashSet<AudioClip> { sound.rubbleSound1, sound.rubbleSound2 }, clips);
        sound.playTileSound(1);
        // The tile sound just after a rubble sound is silenced, and the one after that plays.
        Assert.Null(sound.playerAudioSource.lastClipPlayed);
        sound.playTileSound(1);
        Assert.Equal(sound.tileSound, sound.playerAudioSource.lastClipPlayed);
    }

    [Fact]
    public void AltitudeBandsSwitchSceneryLightGravityAndSound()
    {
        Start();
        AltitudeEvents altitude = Host.Altitude;
        void At(float y)
        {
            // Moves the camera to height y and waits 0.1 s so the altitude checks can react.
            Camera.main.transform.position = new Vector3(-26.6f, y, -26.6f);
            Host.Wait(0.1f);
        }
        void Follows(Vector3 offset) => Assert.True((altitude.helicopterAudio.transform.position - altitude.helicopter.transform.position - offset).magnitude < 0.001f);

        At(120);
        Assert.True(altitude.airBalloon.activeSelf && altitude.clouds.activeSelf && altitude.helicopter.activeSelf);
        Assert.False(altitude.boeing.activeSelf);
        // On the menu the helicopter audio sits a further (-7.2, 2.2, -7.2) away from the
        // helicopter, compared with its offset in play.
        Follows(new Vector3(-40.1f - 7.2f, 47.83f + 2.2f, -40.48f - 7.2f));
        Assert.Equal(new Vector3(0, -21, 0), Physics.gravity);
        At(240);
        Near(0.5f, altitude.SpaceLightForStack.intensity);
        Near(0.5f, altitude.stackLight.intensity);
        At(252.5f);
        // At 252.5 gravity is halved from -21 to -10.5, and the cosmic music plays at 0.73.
        Near(-10.5f, Physics.gravity.y);
        Near(0.73f, Host.Sound.musicSource.volume);
        Assert.Equal(Host.Sound.cosmicSound, Host.Sound.musicSource.clip);
        At(200);
        // Going back down to 200 stops the cosmic music and shows the Boeing with its audio.
        Assert.False(Host.Sound.musicSource.isPlaying);
        Assert.True(altitude.boeing.activeSelf && altitude.boeingAudio.activeSelf);
        At(1637);
        Assert.Equal(Host.Sound.blackHoleSound, Host.Sound.blackHoleAudioSource.clip);
        Near(0.5f, Host.Sound.blackHoleAudioSource.volume);
        At(1600);
        // Going below 1637 to 1600 stops the black hole sound again.
        Assert.False(Host.Sound.blackHoleAudioSource.isPlaying);
        At(500);
        // At 500 the Martian ship stays hidden while the menu is showing.
        Assert.False(altitude.martiansShip.activeSelf);

        At(120);
        Run("playGame");
        Follows(new Vector3(-40.1f, 47.83f, -40.48f));
        Color body = altitude.helicopter.transform.Find("fuselage").GetComponent<MeshRenderer>().materials[1].color;
        // The fuselage colour is one of four fixed choices.
        Assert.Contains((Color32)body, new[] { new Color32(255, 255, 255, 255), new Color32(223, 218, 38, 255), new Color32(130, 208, 41, 255), new Color32(35, 145, 174, 255) });
        Camera.main.transform.position = new Vector3(-26.6f, 500, -26.6f);
        // A single frame at 500 during play is enough to show the ship.
        PlayerLoop.Frame();
        Assert.True(altitude.martiansShip.activeSelf);
    }
}
