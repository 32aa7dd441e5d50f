using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// The player's saved data. The scene's instance sets the static data to itself in Awake; Save and
/// Load write and read the fields as a PlayerData in the persistent data folder.
/// </summary>
public class DataController : MonoBehaviour
{
    public static DataController data;

    public int diamonds;
    public int bestScore;
    public int bestHeight;
    public int previousBestHeight;
    public bool noAds;
    // Every colour and texture that ColorTile knows; only the starting ones are unlocked.
    public Hashtable colors = new Hashtable
    {
        { "random", false }, { "bee", false }, { "ocean", true }, { "desert", false },
        { "volcano", false }, { "green", false }, { "rainbow", false }, { "purple", false }
    };
    public Hashtable materials = new Hashtable
    {
        { "default", true }, { "circles", false }, { "streaks", false }, { "checkerboard", false },
        { "leaves", false }, { "snowflakes", false }, { "moroccan", false }, { "butterflies", false }
    };
    public string currentStackColor = "ocean";
    public string currentStackMaterial = "default";

    private string FilePath
    {
        get
        {
            return Application.persistentDataPath + "/playerData.dat";
        }
    }

    void Awake()
    {
        data = this;
    }

    public void Save()
    {
        PlayerData playerData = new PlayerData();
        playerData.diamonds = diamonds;
        playerData.bestScore = bestScore;
        playerData.bestHeight = bestHeight;
        playerData.previousBestHeight = previousBestHeight;
        playerData.noAds = noAds;
        playerData.colors = colors;
        playerData.materials = materials;
        playerData.currentStackColor = currentStackColor;
        playerData.currentStackMaterial = currentStackMaterial;

        using (FileStream file = File.Create(FilePath))
        {
            new BinaryFormatter().Serialize(file, playerData);
        }
    }

    /// <summary>
    /// Without a save file the defaults stay.
    /// </summary>
    public void Load()
    {
        if (!File.Exists(FilePath))
        {
            return;
        }

        PlayerData playerData;
        using (FileStream file = File.OpenRead(FilePath))
        {
            playerData = (PlayerData)new BinaryFormatter().Deserialize(file);
        }

        diamonds = playerData.diamonds;
        bestScore = playerData.bestScore;
        bestHeight = playerData.bestHeight;
        previousBestHeight = playerData.previousBestHeight;
        noAds = playerData.noAds;
        colors = playerData.colors;
        materials = playerData.materials;
        currentStackColor = playerData.currentStackColor;
        currentStackMaterial = playerData.currentStackMaterial;
    }
}
