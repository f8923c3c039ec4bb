/*
 * Builds a name-to-sprite dictionary once, when the lazily created single instance is first read.
 * The constructor fills it from one prefab loaded out of Resources, keying each child
 * SpriteRenderer's sprite by that child's GameObject name. LoadAllSprite instead fills it from
 * GameConst name lists, loading each texture through StreamTextureLoader under spritePath. The
 * constructor does not call LoadAllSprite. Both paths use Dictionary.Add, so a repeated name
 * throws.
 */
using UnityEngine;
using RalbeVex.Public;
using SimpleJSON;
using System.Collections.Generic;

public class SpriteDataMngr
{

    static private SpriteDataMngr instance;

    public Dictionary<string, Sprite> allSprites;

    public const string defaultJsonValue = "";

    /// <summary>
    /// Folder prefix joined to each image name in LoadCollectionSpriteBytes, e.g. "obs_bubble2"
    /// becomes "GameSprite/Objects/obs_bubble2".
    /// </summary>
    public const string spritePath = "GameSprite/Objects/";
    public const string ObjectsForSprites = "GameSprite/Objects/ObjectsForSprites";

    private SpriteDataMngr()
    {
        LoadAllSpritePrefabs();
    }

    static public SpriteDataMngr Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new SpriteDataMngr();
            }
            return instance;
        }
    }

    private void LoadAllSprite()
    {
        allSprites = new Dictionary<string, Sprite>();
        List<string> candies = GameConst.GetAllCandys();
        for (int i = 0; i < candies.Count; i++)
        {
            allSprites.Add(candies[i], LoadCollectionSpriteBytes(candies[i]));
        }

        List<string> mats = GameConst.GetAllMats();
        for (int i = 0; i < mats.Count; i++)
        {
            allSprites.Add(mats[i], LoadCollectionSpriteBytes(mats[i]));
        }

        List<string> machines = GameConst.GetAllMachns();
        for (int i = 0; i < machines.Count; i++)
        {
            allSprites.Add(machines[i], LoadCollectionSpriteBytes(machines[i]));
        }

        List<string> missionFatherCollections = GameConst.GetAllMissionFatherCollections();
        for (int i = 0; i < missionFatherCollections.Count; i++)
        {
            allSprites.Add(missionFatherCollections[i], LoadCollectionSpriteBytes(missionFatherCollections[i]));
        }

        List<string> props = GameConst.GetAllProps();
        for (int i = 0; i < props.Count; i++)
        {
            allSprites.Add(props[i], LoadCollectionSpriteBytes(props[i]));
        }
        List<string> collectionGroups = GameConst.GetAllCollectionGroups();
        for (int i = 0; i < collectionGroups.Count; i++)
        {
            allSprites.Add(collectionGroups[i], LoadCollectionSpriteBytes(collectionGroups[i]));
        }
        // These two names are loaded by hand, on top of the GameConst lists above.
        allSprites.Add("unversal_sprite", LoadCollectionSpriteBytes("unversal_sprite"));
        allSprites.Add("obs_bubble2", LoadCollectionSpriteBytes("obs_bubble2"));
    }

    private void LoadAllSpritePrefabs()
    {
        allSprites = new Dictionary<string, Sprite>();
        SpriteRenderer[] srs = LoadCollectionSpritePrefabs(ObjectsForSprites);
        for (int i = 0; i < srs.Length; i++)
        {
            // GetComponentsInChildren without an argument skips inactive children, so their
            // sprites are not added.
            allSprites.Add(srs[i].name, srs[i].sprite);
        }
    }

    public Sprite LoadCollectionSpriteBytes(string imageName)
    {
        string fullname = spritePath + imageName;
        // The texture starts as the loader's default and is filled through ref. The sprite spans
        // the whole texture with its pivot at the centre.
        Texture2D texture = StreamTextureLoader.GetTextureDefault();
        StreamTextureLoader.LoadTexture(fullname, ref texture, false, true);
        return Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public SpriteRenderer[] LoadCollectionSpritePrefabs(string pathInResources)
    {
        GameObject container = Resources.Load<GameObject>(pathInResources);
        SpriteRenderer[] spriteCollection = null;
        // Returns null, not an empty array, when no prefab exists at the path.
        if (container != null)
        {
            spriteCollection = container.GetComponentsInChildren<SpriteRenderer>();
        }
        return spriteCollection;
    }



}
