using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Alrato.Grid;
using Random = UnityEngine.Random;

/// <summary>
/// Places rooms on the grid, joins them by corridors and removes them once the player no longer
/// sees them.
/// </summary>
public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance;

    public Grid grid;

    // The player and the shadow, handed in by the scene.
    public GameObject p;
    public ShadowMove shadow;

    private ModuleManager manager;

    void Awake()
    {
        Instance = this;
        grid = GetComponent<Grid>();
        manager = GetComponent<ModuleManager>();
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// The first room is placed at the grid's origin, unturned.
    /// </summary>
    public IEnumerator addFirstRoom(Action<GameObject> callback)
    {
        yield return StartCoroutine(grid.AddRoomAt(manager.getRoom(Rooms.FirstRoom), grid.origin, 0, callback));
    }

    public IEnumerator addAndLink(int n)
    {
        for (int i = 0; i < n; i++)
        {
            yield return StartCoroutine(addAndLink(manager.getRandomRoom()));
        }
    }

    public IEnumerator addAndLinkUltimate()
    {
        yield return StartCoroutine(addAndLink(manager.getRoom(Rooms.Ultimate)));
    }

    /// <summary>
    /// A room that can't be joined is removed and placed anew, at most
    /// MAX_ROOM_PLACEMENT_ITERATIONS times; the last one stays even when unjoined.
    /// </summary>
    private IEnumerator addAndLink(GameObject prefab)
    {
        GameObject room = null;
        for (int i = 0; i <= Config.MAX_ROOM_PLACEMENT_ITERATIONS; i++)
        {
            if (room != null)
            {
                grid.remove(room);
            }
            yield return StartCoroutine(grid.AddRoomRandom(prefab, (value) => { room = value; }));
            // A room that fits nowhere is not added.
            if (room == null)
            {
                yield break;
            }
            yield return StartCoroutine(linkToLevel(room));
            if (room.GetComponent<Room>().corridors.Count > 0)
            {
                yield break;
            }
        }
    }

    /// <summary>
    /// Joins the room to a room that it isn't joined to yet, trying random pairs of free doors.
    /// </summary>
    public IEnumerator linkToLevel(GameObject room)
    {
        Room r = room.GetComponent<Room>();
        List<Door> fromDoors = freeDoors(r);
        List<Door> toDoors = new List<Door>();
        foreach (KeyValuePair<ModuleType, List<GameObject>> entry in grid.gameObjects)
        {
            if (entry.Key == ModuleType.Corridor)
            {
                continue;
            }
            foreach (GameObject g in entry.Value)
            {
                Room other = g.GetComponent<Room>();
                // Two rooms are joined when they share a corridor.
                if (other != r && !r.corridors.Exists((c) => other.corridors.Contains(c)))
                {
                    toDoors.AddRange(freeDoors(other));
                }
            }
        }
        if (fromDoors.Count == 0 || toDoors.Count == 0)
        {
            yield break;
        }

        for (int i = 0; i < Config.MAX_CORRIDOR_FINDER_GEN_CYCLE; i++)
        {
            Door fromDoor = fromDoors[Random.Range(0, fromDoors.Count)];
            Door toDoor = toDoors[Random.Range(0, toDoors.Count)];
            List<Cell> ret = new List<Cell>();
            yield return StartCoroutine(grid.FindPath(ret, fromDoor, toDoor));
            // The path holds both door cells, which get no module.
            if (ret.Count > 0 && ret.Count - 2 <= Config.MAX_CORRIDOR_MODULE_INSTANCIATOR_CYCLE)
            {
                yield return StartCoroutine(makeCorridor(ret, fromDoor, toDoor));
                yield break;
            }
        }
    }

    /// <summary>
    /// A door is free when no corridor uses it and the cell in front of it is empty.
    /// </summary>
    private List<Door> freeDoors(Room room)
    {
        List<Door> ret = new List<Door>();
        foreach (Door d in room.GetComponentsInChildren<Door>())
        {
            if (!room.corridors.Exists((c) => c.from == d || c.to == d) && grid.getFrontCell(d).empty)
            {
                ret.Add(d);
            }
        }
        return ret;
    }

    /// <summary>
    /// One module for each cell between the two door cells, turned along the path and parented
    /// under a new corridor object. Then both doorways are cut and both end modules get a RoomHole.
    /// </summary>
    private IEnumerator makeCorridor(List<Cell> ret, Door fromDoor, Door toDoor)
    {
        GameObject corridorObject = new GameObject("Corridor");
        Corridor corridor = corridorObject.AddComponent<Corridor>();
        corridor.from = fromDoor;
        corridor.to = toDoor;

        for (int i = 1; i < ret.Count - 1; i++)
        {
            Vector3 din = ret[i].gridPos - ret[i - 1].gridPos;
            Vector3 dout = ret[i + 1].gridPos - ret[i].gridPos;
            // A climb's lower cell is a Slope and its upper cell a Top, going up or down.
            CorridorType type = CorridorType.Angle;
            if (dout.y > 0)
            {
                type = CorridorType.Slope;
            }
            else if (din.y > 0 || dout.y < 0)
            {
                type = CorridorType.Top;
            }
            else if (din.y < 0)
            {
                type = CorridorType.Slope;
            }
            else if (din == dout)
            {
                type = CorridorType.Line;
            }
            GameObject module = grid.AddCorridorModule(manager.getCorridorModule(CorridorStyle.Basic, type), ret[i].gridPos);

            // Faces the horizontal direction of travel: the step in, or the step out when the step
            // in is vertical. Between two vertical steps the module stays unturned.
            Vector3 dir = new Vector3(din.x, 0, din.z);
            if (dir == Vector3.zero)
            {
                dir = new Vector3(dout.x, 0, dout.z);
            }
            if (dir != Vector3.zero)
            {
                module.transform.forward = dir;
            }
            module.transform.parent = corridorObject.transform;
            corridor.modules.Add(module);
        }
        grid.AddCorridor(corridorObject);

        // HoleMaker finds a door's room two levels above the door.
        GameObject fromRoom = fromDoor.transform.parent.parent.gameObject;
        GameObject toRoom = toDoor.transform.parent.parent.gameObject;
        fromRoom.GetComponent<Room>().corridors.Add(corridor);
        toRoom.GetComponent<Room>().corridors.Add(corridor);

        yield return StartCoroutine(HoleMaker.MakeHole(corridor));

        addRoomHole(corridor.modules[0], fromRoom);
        addRoomHole(corridor.modules[corridor.modules.Count - 1], toRoom);
    }

    private void addRoomHole(GameObject module, GameObject room)
    {
        RoomHole hole = module.AddComponent<RoomHole>();
        hole.player = p.GetComponent<CharacterController>();
        hole.roomToIgnore = room;
    }

    /// <summary>
    /// Waits a frame at a time until the player's camera sees no collider of the room, then removes
    /// the room with its corridors and mends the rooms that lost one.
    /// </summary>
    public IEnumerator removeRoomWhenNotSeen(Room room)
    {
        while (isSeen(room))
        {
            yield return null;
        }

        List<Room> touched = new List<Room>();
        foreach (Corridor c in room.corridors)
        {
            Room other = c.from.transform.parent.parent.GetComponent<Room>();
            if (other == room)
            {
                other = c.to.transform.parent.parent.GetComponent<Room>();
            }
            other.corridors.Remove(c);
            touched.Add(other);
            grid.remove(c.gameObject);
        }
        grid.remove(room.gameObject);

        // The walls come back whole and the remaining doorways are cut again.
        foreach (Room other in touched)
        {
            if (other != null)
            {
                other.reset();
            }
        }
        if (shadow.path != null)
        {
            shadow.cleanPath();
        }
    }

    public IEnumerator removeRandomRoomWhenNotSeen()
    {
        List<GameObject> rooms = grid.gameObjects[ModuleType.Room];
        if (rooms.Count == 0)
        {
            yield break;
        }
        yield return StartCoroutine(removeRoomWhenNotSeen(rooms[Random.Range(0, rooms.Count)].GetComponent<Room>()));
    }

    private bool isSeen(Room room)
    {
        Camera cam = p.GetComponentInChildren<Camera>();
        foreach (Collider col in room.GetComponentsInChildren<Collider>())
        {
            if (col.IsVisibleFrom(cam))
            {
                return true;
            }
        }
        return false;
    }
}
