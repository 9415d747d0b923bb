using System;
using System.Globalization;
using Alrato.Grid;
using UnityEngine;

/// <summary>
/// The host's part: the scene's objects and the placeholder prefabs that the scripts look up, all
/// blank, with no art. Main runs frames until Quit is called, or up to the game seconds given.
/// </summary>
public static class Scene
{
    // One grid cell is 4 units on each side; rooms and corridor modules are whole cells.
    private const float Cell = 4;

    public static void Main(string[] args)
    {
        Build();
        float cap = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.MaxValue;
        while (!Application.quitCalled && Time.realtimeSinceStartup < cap)
        {
            Engine.Frame();
        }
    }

    public static LevelGenerator Build()
    {
        BuildPrefabs();

        // Grid and ModuleManager come first, so that they are ready when GameBehavior starts.
        GameObject level = new GameObject("Level");
        Grid grid = level.AddComponent<Grid>();
        grid.unitSize = Vector3.one * Cell;
        grid.size = new Vector3(41, 3, 41);
        grid.padding = new Vector3(1, 0, 1);
        level.AddComponent<ModuleManager>();
        LevelGenerator generator = level.AddComponent<LevelGenerator>();
        level.AddComponent<GameBehavior>();
        level.AddComponent<GUITexture>();
        level.AddComponent<ScreenFade>();
        level.AddComponent<Debugger>();
        GameObject title = Child(level, "text", Vector3.zero);
        title.AddComponent<GUIText>().text = "NO WAY OUT";
        title.AddComponent<text>();
        Child(level, "Camera", Vector3.up * 50).AddComponent<Camera>();

        // The player is off the Default layer, so the shadow's line of sight doesn't end on it.
        GameObject player = new GameObject("Player") { tag = "Player", layer = 2 };
        player.AddComponent<CharacterController>();
        player.AddComponent<FirstPersonDrifter>();
        player.AddComponent<HeadBob>();
        Player body = player.AddComponent<Player>();
        body.tiredSound = new AudioClip();
        body.clips = new[] { new AudioClip(), new AudioClip() };
        player.AddComponent<Cheats>();
        GameObject eyes = Child(player, "Camera", Vector3.up * 0.8f);
        eyes.AddComponent<Camera>().enabled = false;
        eyes.AddComponent<AudioSource>();

        GameObject shadow = new GameObject("Shadow") { layer = LayerMask.NameToLayer("Shadow") };
        shadow.transform.position = new Vector3(-1000, 0, 0);
        BoxCollider touch = shadow.AddComponent<BoxCollider>();
        touch.isTrigger = true;
        touch.size = new Vector3(1, 2, 1);
        ShadowMove move = shadow.AddComponent<ShadowMove>();
        shadow.AddComponent<AudioSource>();
        Child(shadow, "Dithered Shadow Projector", Vector3.zero).AddComponent<Projector>();
        GameObject quads = Child(shadow, "Quads", Vector3.zero);
        for (int i = 0; i < 3; i++)
        {
            Child(quads, "Quad", Vector3.zero);
        }

        generator.p = player;
        generator.shadow = move;
        return generator;
    }

    private static void BuildPrefabs()
    {
        BuildRoom(Rooms.Room1, ModuleType.Room, 3, 3);
        BuildRoom(Rooms.Room2, ModuleType.Room, 5, 3);
        BuildRoom(Rooms.Room3, ModuleType.Room, 3, 5);
        BuildRoom(Rooms.Room4, ModuleType.Room, 5, 5);
        BuildRoom(Rooms.Room5, ModuleType.Room, 7, 3);
        BuildRoom(Rooms.FirstRoom, ModuleType.StartRoom, 3, 3);
        BuildRoom(Rooms.Ultimate, ModuleType.UltimateRoom, 5, 5);

        foreach (CorridorType type in Enum.GetValues(typeof(CorridorType)))
        {
            GameObject module = Resources.Register("Prefabs/Modules/Corridors/Basic/" + type, new GameObject(type.ToString()));
            BoxCollider box = module.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = Vector3.one * Cell;
            Child(module, "WayPoint", Vector3.zero).AddComponent<WayPoint>();
        }

        GameObject hole = Resources.Register("Prefabs/Modules/Misc/Hole", new GameObject("Hole"));
        GameObject shape = Child(hole, "Shape", Vector3.zero);
        shape.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = "Hole" };
        shape.AddComponent<Renderer>();
    }

    /// <summary>
    /// A room of width by depth cells, one cell high, with a door facing out in the middle of each
    /// side and a waypoint at its centre and at each door.
    /// </summary>
    private static void BuildRoom(Rooms name, ModuleType type, int width, int depth)
    {
        GameObject room = Resources.Register("Prefabs/Modules/Rooms/" + name, new GameObject(name.ToString()));
        room.AddComponent<Room>().moduleType = type;
        room.AddComponent<BoxCollider>().size = new Vector3(width, 1, depth) * Cell;
        GameObject wall = Child(room, "Wall", Vector3.zero);
        wall.AddComponent<Wall>();
        wall.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name + " wall" };
        wall.AddComponent<Renderer>().material = new Material();
        GameObject doors = Child(room, "Doors", Vector3.zero);
        Child(room, "WayPoint", Vector3.zero).AddComponent<WayPoint>();
        foreach (Vector3 side in new[] { Vector3.right, -Vector3.right, Vector3.forward, -Vector3.forward })
        {
            Vector3 edge = Vector3.Scale(side, new Vector3(width - 1, 0, depth - 1)) * (Cell / 2);
            GameObject door = Child(doors, "Door", edge);
            door.transform.forward = side;
            door.AddComponent<Door>();
            Child(room, "WayPoint", edge).AddComponent<WayPoint>();
        }
    }

    private static GameObject Child(GameObject parent, string name, Vector3 offset)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.position = parent.transform.position + offset;
        return child;
    }
}
