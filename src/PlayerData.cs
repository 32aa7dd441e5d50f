/*
 * Groups a player's counts, best results, ad flag and stack look into one serializable record.
 */
using System;
using System.Collections;

[Serializable]
internal class PlayerData
{
    public int diamonds;
    public int bestScore;
    public int bestHeight;
    public int previousBestHeight;
    public bool noAds;
    public Hashtable colors;
    public Hashtable materials;
    public string currentStackColor;
    public string currentStackMaterial;
}
