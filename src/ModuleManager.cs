/*
 * Loads room and corridor prefabs from Resources into one name-keyed dictionary and hands them out
 * on request. Start creates the pool root before loadPrefabs renames it, so calling loadPrefabs
 * earlier would fail on a null root. Room keys are Rooms enum names, and corridor keys join a
 * CorridorStyle name with a CorridorType name.
 */
using UnityEngine;
using System.Collections.Generic;
using Alrato.Grid;
using System;

public class ModuleManager : MonoBehaviour
{

    private List<string> keysForRandom;

    public int corridorPoolNumber;

    public int roomPoolNumber;

    private GameObject poolRoot;

    private Dictionary<string, GameObject> pool;

    private string corridorPath = "Prefabs/Modules/Corridors/";

    private string roomPath = "Prefabs/Modules/Rooms/";

    void Start()
    {
        poolRoot = new GameObject();
        loadPrefabs();
    }

    public void loadPrefabs()
    {
        pool = new Dictionary<string, GameObject>();
        loadRooms();
        loadCorridors();
        poolRoot.name = "pool";
    }

    private void loadRooms()
    {
        keysForRandom = new List<string>();
        foreach (string n in Enum.GetNames(typeof(Rooms)))
        {
            GameObject g = Resources.Load(roomPath + n) as GameObject;
            keysForRandom.Add(n);
            pool.Add(n, g);
        }
        // The random list is rebuilt from every pool key, and FirstRoom and Ultimate are then
        // removed so getRandomRoom never returns them.
        keysForRandom = new List<string>(pool.Keys);
        keysForRandom.Remove(Enum.GetName(typeof(Rooms), Rooms.FirstRoom));
		keysForRandom.Remove(Enum.GetName(typeof(Rooms), Rooms.Ultimate));
    }

    private void loadCorridors()
    {
        foreach (string s in Enum.GetNames(typeof(CorridorStyle)))
        {
            foreach (string n in Enum.GetNames(typeof(CorridorType)))
            {
                GameObject g = Resources.Load(corridorPath + s + "/" + n) as GameObject;
                // The key joins style and type, e.g. Basic and Slope give "BasicSlope", the same
                // form getCorridorModule rebuilds for lookup.
                pool.Add(s + n, g);
            }
        }

    }
    public GameObject getCorridorModule(CorridorStyle style, CorridorType type)
    {
        String key = Enum.GetName(typeof(CorridorStyle), style)
                        + Enum.GetName(typeof(CorridorType), type);
        return pool[key];
    }

    public GameObject getRandomRoom()
    {
        // Integer Random.Range excludes its upper bound, so the index stays within 0 to Count - 1.
        String key = keysForRandom[UnityEngine.Random.Range(0, keysForRandom.Count)];
        return pool[key];
    }

    public GameObject getRoom(Rooms name)
    {
        String key = Enum.GetName(typeof(Rooms), name);
        return pool[key];
    }
}
