using System;
using System.Collections.Generic;
using System.Linq;
using Alrato.Grid;
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the scene through the host and runs its frames.
/// </summary>
public class GameTests
{
    private LevelGenerator generator;

    public GameTests()
    {
        Engine.Clear();
        Random.seed = 7;
        generator = Scene.Build();
        Engine.Frame();
    }

    private bool RunUntil(Func<bool> done, float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        while (!done() && Time.realtimeSinceStartup < end)
        {
            Engine.Frame();
        }
        return done();
    }

    private List<GameObject> Pieces(ModuleType type) { return generator.grid.gameObjects[type]; }

    private Transform Player { get { return generator.p.transform; } }

    private Room RoomOf(Door d) { return d.transform.parent.parent.GetComponent<Room>(); }

    private Corridor Grown()
    {
        Assert.True(RunUntil(() => Pieces(ModuleType.Corridor).Count > 0, 40));
        return Pieces(ModuleType.Corridor)[0].GetComponent<Corridor>();
    }

    private static bool Adjacent(Cell a, Cell b)
    {
        Vector3 d = a.gridPos - b.gridPos;
        return Mathf.Abs(d.x) + Mathf.Abs(d.y) + Mathf.Abs(d.z) == 1;
    }

    [Fact]
    public void TitleLowersEachLetterOnceThenThePlayerStandsInTheFirstRoom()
    {
        GUIText title = generator.transform.FindChild("text").GetComponent<GUIText>();
        Camera eyes = generator.p.GetComponentInChildren<Camera>();
        List<string> shown = new List<string>();
        RunUntil(() =>
        {
            if (title.enabled && (shown.Count == 0 || shown[shown.Count - 1] != title.text)) shown.Add(title.text);
            return eyes.enabled;
        }, 30);

        Assert.Equal("NO WAY OUT", shown[0]);
        Assert.Equal("no way out", shown[shown.Count - 1]);
        for (int i = 1; i < shown.Count; i++)
        {
            Assert.Single(shown[i].Where((c, k) => c != shown[i - 1][k]));
        }
        Assert.True(eyes.GetComponent<AudioSource>().volume >= 0.5f);
        Assert.False(generator.GetComponentInChildren<Camera>().enabled);
        Assert.Equal(Pieces(ModuleType.StartRoom)[0].transform.position, Player.position);
        Assert.Equal(generator.grid.origin, Player.position);
    }

    [Fact]
    public void LevelGrowsARoomJoinedByACorridorOfEmptyCells()
    {
        Corridor c = Grown();
        Grid grid = generator.grid;

        Assert.Single(Pieces(ModuleType.Room));
        Room first = Pieces(ModuleType.StartRoom)[0].GetComponent<Room>(), added = Pieces(ModuleType.Room)[0].GetComponent<Room>();
        Assert.Equal(new[] { added, first }, new[] { RoomOf(c.from), RoomOf(c.to) });
        List<Cell> run = new[] { c.from.gameObject }.Concat(c.modules).Concat(new[] { c.to.gameObject })
            .Select(g => grid.WorldPosToGridUnit(g.transform.position)).ToList();
        for (int i = 1; i < run.Count; i++)
        {
            Assert.True(Adjacent(run[i - 1], run[i]));
        }
        Assert.All(c.modules, m => Assert.Equal(c.gameObject, grid.WorldPosToGridUnit(m.transform.position).obj));
        Assert.All(new[] { first, added }, r => Assert.NotEqual(r.meshes.Values.First().name, r.GetComponentInChildren<MeshFilter>().sharedMesh.name));
        Assert.Equal(added.gameObject, c.modules[0].GetComponent<RoomHole>().roomToIgnore);
        Assert.Equal(first.gameObject, c.modules.Last().GetComponent<RoomHole>().roomToIgnore);

        // A room larger than the grid is given up.
        GameObject huge = (GameObject)Resources.Load("Prefabs/Modules/Rooms/Ultimate");
        huge.GetComponent<BoxCollider>().size = Vector3.one * 1000;
        GameObject placed = huge;
        generator.StartCoroutine(grid.AddRoomRandom(huge, g => placed = g));
        Assert.True(RunUntil(() => placed == null, 10));
        Assert.Single(Pieces(ModuleType.Room));
    }

    /// <summary>
    /// The player walks to the new room and turns its back on the first one.
    /// </summary>
    private Room LeaveFirstRoom()
    {
        Room added = RoomOf(Grown().from);
        Player.position = added.transform.position;
        Player.forward = added.transform.position - generator.grid.origin;
        return added;
    }

    [Fact]
    public void UnseenRoomGoesWithItsCorridorAndTheOtherGetsItsWallBack()
    {
        Corridor c = Grown();
        Room first = RoomOf(c.to);
        Assert.False(RunUntil(() => first == null, 5));
        List<Cell> cells = c.modules.Select(m => generator.grid.WorldPosToGridUnit(m.transform.position)).ToList();
        cells.Add(generator.grid.WorldPosToGridUnit(first.transform.position));

        Room added = RoomOf(c.from);
        added.reset();
        Assert.NotEqual(added.meshes.Values.First().name, added.GetComponentInChildren<MeshFilter>().sharedMesh.name);

        LeaveFirstRoom();
        Assert.True(RunUntil(() => first == null, 1));
        Assert.True(c == null);
        Assert.Empty(Pieces(ModuleType.Corridor));
        Assert.All(cells, cell => Assert.True(cell.empty));
        Assert.Empty(added.corridors);
        Assert.Equal(added.meshes.Values.First().name, added.GetComponentInChildren<MeshFilter>().sharedMesh.name);
    }

    [Fact]
    public void ShadowPhaseChangesTheLevelThenTheLastRoomEndsTheGame()
    {
        LeaveFirstRoom();
        // High above the grid the player sees no room, so any room may go.
        Player.position = Vector3.up * 500;
        Assert.True(RunUntil(() => generator.shadow.gameObject.activeSelf, 100));
        List<GameObject> rooms = Pieces(ModuleType.Room).ToList();
        Assert.True(RunUntil(() => rooms.Any(r => r == null), 100));
        Func<Room> last = () => Pieces(ModuleType.UltimateRoom).Select(r => r.GetComponent<Room>()).FirstOrDefault();
        Assert.True(RunUntil(() => last() != null && last().corridors.Count > 0, 200));
        Assert.True(Time.realtimeSinceStartup >= 300);

        Player.position = last().transform.position;
        // The ending starts a few frames later, once the calls that added the room have returned.
        Assert.False(RunUntil(() => generator.p.GetComponent<NoClipFirstPersonController>() != null, 9.5f));
        Assert.True(RunUntil(() => generator.p.GetComponent<NoClipFirstPersonController>() != null, 1));
        Assert.False(RunUntil(() => Application.quitCalled, 30));
        Assert.True(RunUntil(() => Application.quitCalled, 7));
        Assert.True(generator.guiTexture.color.a > 0.95f);
    }

    [Fact]
    public void ShadowAppearsFarthestFromThePlayerWalksLinksAndRunsWhereItSawThem()
    {
        LeaveFirstRoom();
        Player.position = Vector3.up * 500;
        ShadowMove shadow = generator.shadow;
        Vector3 parked = new Vector3(-1000, 0, 0);
        Assert.True(RunUntil(() => shadow.gameObject.activeSelf && shadow.transform.position != parked, 100));
        float farthest = UnityEngine.Object.FindObjectsOfType<WayPoint>().Max(w => Vector3.Distance(w.transform.position, Player.position));
        Assert.Equal(farthest, Vector3.Distance(shadow.transform.position, Player.position), 3);
        Assert.Equal(1 << LayerMask.NameToLayer("Shadow"), shadow.transform.FindChild("Dithered Shadow Projector").GetComponent<Projector>().ignoreLayers);

        List<WayPoint> reached = new List<WayPoint>();
        Assert.True(RunUntil(() =>
        {
            if (shadow.current != null && (reached.Count == 0 || reached[reached.Count - 1] != shadow.current)) reached.Add(shadow.current);
            return reached.Count == 5;
        }, 60));
        for (int i = 1; i < reached.Count; i++)
        {
            Assert.Contains(shadow.pathFinder.NodeList.First(n => n.Data == reached[i - 1]).Neighbors, n => n.Data == reached[i]);
        }

        // Seen for one frame from a spot 3 units off with nothing between, then gone: the shadow
        // runs to that spot.
        Vector3 seen = new[] { Vector3.up, Vector3.right, Vector3.forward, -Vector3.right, -Vector3.forward }
            .Select(d => shadow.transform.position + d * 3).First(p => !Physics.Linecast(shadow.transform.position, p, 1));
        Player.position = seen;
        Engine.Frame();
        Player.position = Vector3.up * 500;
        Assert.False(RunUntil(() => Vector3.Distance(shadow.transform.position, seen) < 2.9f, 1.9f));
        Assert.True(RunUntil(() => Vector3.Distance(shadow.transform.position, seen) < 0.5f, 1.5f));
        Assert.True(RunUntil(() => Vector3.Distance(shadow.transform.position, seen) > 2, 5));
    }

    [Fact]
    public void TouchingTheShadowBlackensTheScreenAndQuits()
    {
        generator.shadow.transform.position = Player.position;
        Engine.Frame();
        Assert.True(Application.quitCalled);
        Assert.Equal(Color.black, generator.guiTexture.color);
    }

    [Fact]
    public void RunningTiresThePlayerUntilRestedAndEscapeQuits()
    {
        FirstPersonDrifter drifter = generator.p.GetComponent<FirstPersonDrifter>();
        AudioSource[] sounds = generator.p.GetComponents<AudioSource>();
        Input.Hold("Vertical", 1);
        Input.Hold("Run", 1);
        Assert.False(RunUntil(() => drifter.runSpeed < 10, 9.9f));
        Assert.True(sounds[0].volume > 0);
        Assert.NotNull(sounds[1].clip);
        Assert.True(RunUntil(() => drifter.runSpeed == 3 && drifter.walkSpeed == 3, 3));
        Input.Hold("Run", 0);
        Assert.False(RunUntil(() => drifter.runSpeed == 10, 5));
        Assert.True(RunUntil(() => drifter.runSpeed == 10 && drifter.walkSpeed == 6, 10));
        Assert.False(Application.quitCalled);
        Input.Hold("Escape", 1);
        Engine.Frame();
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void NoClipFliesAlongTheCameraAndGivesTheControllerBack()
    {
        Transform eyes = generator.p.GetComponentInChildren<Camera>().transform;
        eyes.forward = new Vector3(0, 1, 1);
        Behaviour[] kit = { generator.p.GetComponent<FirstPersonDrifter>(), generator.p.GetComponent<HeadBob>() };
        CharacterController body = generator.p.GetComponent<CharacterController>();
        generator.p.GetComponent<Cheats>().noClip(true);
        Assert.False(body.enabled || kit.Any(b => b.enabled));
        Vector3 from = Player.position;
        Input.Hold("Vertical", 1);
        RunUntil(() => false, 1);
        Assert.Equal(eyes.forward, (Player.position - from).normalized);

        generator.p.GetComponent<Cheats>().noClip(false);
        Assert.True(body.enabled && kit.All(b => b.enabled));
        Assert.Null(generator.p.GetComponent<NoClipFirstPersonController>());
    }

    [Fact]
    public void InACorridorsEndModuleThePlayerDoesNotFall()
    {
        Corridor c = Grown();
        FirstPersonDrifter drifter = generator.p.GetComponent<FirstPersonDrifter>();
        // Facing the first room, which then stays.
        Player.position = c.modules[0].transform.position;
        Player.forward = RoomOf(c.to).transform.position - Player.position;
        Engine.Frame();
        Assert.True(drifter.noFall);
        Player.position = RoomOf(c.from).transform.position;
        Engine.Frame();
        Assert.False(drifter.noFall);
    }

    /// <summary>
    /// A piece with its zone two levels down, one unit from the piece along the way it faces.
    /// </summary>
    private static SnapZone Zone(Vector3 at, Vector3 facing)
    {
        GameObject piece = new GameObject("Piece"), zones = new GameObject("Zones"), zone = new GameObject("Zone");
        piece.transform.position = at;
        zones.transform.parent = piece.transform;
        zone.transform.parent = zones.transform;
        zone.transform.position = at + facing;
        zone.transform.forward = facing;
        return zone.AddComponent<SnapZone>();
    }

    [Fact]
    public void SnapZoneMovesItsPieceFaceToFaceAndSnappingAgainFreesTheOldPartners()
    {
        SnapZone a = Zone(Vector3.zero, Vector3.right), b = Zone(new Vector3(10, 0, 0), Vector3.forward), c = Zone(new Vector3(0, 0, -10), -Vector3.right);
        Transform piece = a.transform.parent.parent;
        a.snapTo(b);
        Assert.Equal(b.transform.position, a.transform.position);
        Assert.Equal(-b.transform.forward, a.transform.forward);
        Assert.Equal(a.transform.position - a.transform.forward, piece.position);
        Assert.True(a.linked == b && b.linked == a && !a.empty && !b.empty);

        a.snapTo(c);
        Assert.True(b.empty && b.linked == null && a.linked == c);
        b.snapTo(c);
        Assert.True(a.empty && a.linked == null && c.linked == b);
        b.detach();
        Assert.True(b.empty && c.empty && b.linked == null && c.linked == null);

        a.setPosition(new Vector3(5, 5, 5));
        Assert.Equal(new Vector3(5, 5, 5) - a.transform.forward, piece.position);
        a.setForward(Vector3.up);
        Assert.Equal(Vector3.up, a.transform.forward);
        Assert.Equal(new Vector3(5, 4, 5), piece.position);
    }

    [Fact]
    public void RemoveAllFreesEveryCellAndDestroysEveryPiece()
    {
        Corridor c = Grown();
        List<GameObject> pieces = generator.grid.gameObjects.Values.SelectMany(l => l).ToList();
        List<Cell> cells = pieces.Concat(c.modules).Select(g => generator.grid.WorldPosToGridUnit(g.transform.position)).ToList();
        generator.grid.removeAll();
        Assert.All(pieces, g => Assert.True(g == null));
        Assert.All(generator.grid.gameObjects.Values, Assert.Empty);
        Assert.All(cells, cell => Assert.True(cell.empty));
    }

    [Fact]
    public void PathRunsOnlyThroughEmptyCellsAndNotFromAFilledFrontCell()
    {
        Corridor c = Grown();
        Door[] others = RoomOf(c.from).GetComponentsInChildren<Door>().Where(d => generator.grid.getFrontCell(d).empty).ToArray();
        Door[] firsts = RoomOf(c.to).GetComponentsInChildren<Door>().Where(d => generator.grid.getFrontCell(d).empty).ToArray();
        List<Cell> ret = new List<Cell>(), none = new List<Cell>();
        generator.StartCoroutine(generator.grid.FindPath(ret, others[0], firsts[0]));
        generator.StartCoroutine(generator.grid.FindPath(none, c.from, firsts[0]));
        RunUntil(() => false, 1);

        Assert.NotEmpty(ret);
        Assert.All(ret.Skip(1).Take(ret.Count - 2), cell => Assert.True(cell.empty));
        Assert.Empty(none);
    }

    private static void Draw(Component c)
    {
        c.GetType().GetMethod("OnDrawGizmos", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(c, null);
    }

    [Fact]
    public void EditorDrawingGoesOverQueuedShapesCellsAndTheShadowsGraph()
    {
        Grown();
        Debugger.Instance.AddPoint(Color.magenta, Vector3.zero);
        Draw(Debugger.Instance);
        Assert.Equal(Color.magenta, Gizmos.color);
        Draw(generator.grid);
        Assert.Equal(0.1f, Gizmos.color.a);
        generator.shadow.StartCoroutine(generator.shadow.pathFinder.GenerateGraph());
        Engine.Frame();
        Draw(generator.shadow);
        Assert.Equal(Color.green, Gizmos.color);
    }
}
