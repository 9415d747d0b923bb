/*
 * Keeps a 3D array of cells centred on origin, converts between world positions, rounded grid
 * positions and array indexes, and records which placed rooms and corridors fill which cells.
 * Start must run first: it builds the cells, the cell graph and the outer bounds that every other
 * method reads. Rooms are placed either at a given spot or by random tries, each checked against
 * the grid bounds and against the colliders of objects already registered. postAdd then marks the
 * covered cells and stores them per object, so remove and removeAll can free them. Path requests
 * turn door or world positions into cells and hand them to the CellGraph coroutine.
 */
using Alrato.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.CompilerServices;


namespace Alrato.Grid
{
    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// World size of one cell on each axis; cell centres sit one unitSize apart, and each
        /// cell's bounds has exactly this size.
        /// </summary>
        public Vector3 unitSize;
        /// <summary>
        /// Cell count per axis as set in the inspector; Start rewrites it to an odd count, so later
        /// reads see the real array size.
        /// </summary>
        public Vector3 size;
        /// <summary>
        /// World position of the centre cell, which has grid position (0,0,0).
        /// </summary>
        public Vector3 origin;
        private Cell[,,] units;
        /// <summary>
        /// Set to -0.2 in Start and used as a Bounds.Expand amount, so it shrinks a box by 0.2
        /// world units per axis, 0.1 on each side.
        /// </summary>
        private Vector3 expandRatio;
        /// <summary>
        /// One list per ModuleType value, created in Start; CollideWithGridContent tests new rooms
        /// only against objects listed here.
        /// </summary>
        public Dictionary<ModuleType, List<GameObject>> gameObjects;

        /// <summary>
        /// Extra margin, in cells per axis, that getCorrectedBounds adds around a collider before
        /// the fit and overlap tests.
        /// </summary>
        public Vector3 padding;

        public CellGraph graph;
        /// <summary>
        /// Cells each registered object occupies, filled by postAdd and freed by remove and
        /// removeAll.
        /// </summary>
        private Dictionary<GameObject, List<Cell>> objToUnit;

        /// <summary>
        /// Whole-number half size per axis; adding it to a grid position gives the array index, and
        /// subtracting it goes back.
        /// </summary>
        private Vector3 intHalfSize;
        private Bounds bounds;

		private ModuleManager manager;

        // Use this for initialization
        void Start()
        {
            manager = GetComponent<ModuleManager>();
            gameObjects = new Dictionary<ModuleType, List<GameObject>>();
            foreach (ModuleType key in Enum.GetValues(typeof(ModuleType)))
            {
                List<GameObject> objects = new List<GameObject>();
                gameObjects[key] = objects;
            }
            objToUnit = new Dictionary<GameObject, List<Cell>>();

            expandRatio = new Vector3(-0.2f, -0.2f, -0.2f);
            // Integer division drops odd remainders: size.x 7 gives 3, and size.x 8 gives 4.
            size.x = (int)size.x / 2;
            size.y = (int)size.y / 2;
            size.z = (int)size.z / 2;
            intHalfSize = size;
            size = size * 2;

            // Doubling and adding one yields an odd count with a centre cell: half size 3 gives 7
            // cells, spanning grid positions -3 to 3 and indexes 0 to 6.
            size.x = size.x + 1;
            size.y = size.y + 1;
            size.z = size.z + 1;
            units = new Cell[(int)size.x, (int)size.y, (int)size.z];
            for (int x = 0; x < units.GetLength(0); x++)
            {
                for (int y = 0; y < units.GetLength(1); y++)
                {
                    for (int z = 0; z < units.GetLength(2); z++)
                    {
                        Cell c = new Cell();
                        c.gridPos = new Vector3(x, y, z) - intHalfSize;
                        c.bounds = new Bounds(GridPosToWorldPos(c.gridPos), unitSize);
                        units[x, y, z] = c;
                    }
                }
            }

            // The graph is built from the finished array, so every cell must exist before this
            // call.
            GenerateGraph();
            // Cell centres run from -h to h and the outer faces lie half a cell beyond, so the box
            // spans 2h+1 cells, which is size times unitSize.
            bounds = new Bounds(this.origin, Vector3.Scale(size, unitSize));

        }

        private void GenerateGraph()
        {
            graph = new CellGraph();
            graph.GenerateGraph(units);
        }


        public IEnumerator FindPath(List<Cell> ret, Door fromDoor, Door toDoor)
        {
            // Door positions become array indexes; each outside point is one step along the door's
            // forward, and GetGridUnitFromIndex rounds it to the nearest cell.
            Vector3 fromInside = WorldToUnitsArrayIndex(fromDoor.transform.position);
            Vector3 toInside = WorldToUnitsArrayIndex(toDoor.transform.position);
            Vector3 fromOutside = fromInside + fromDoor.transform.forward.normalized;
            Vector3 toOutside = toInside + toDoor.transform.forward.normalized;

            yield return StartCoroutine(FindPath(ret, fromInside, toInside, fromOutside, toOutside));
        }

        public IEnumerator FindPathFromWorldPoints(List<Cell> ret, Vector3 first, Vector3 last, Vector3 second, Vector3 penul)
        {
            Vector3 fromInside = WorldToUnitsArrayIndex(first);
            Vector3 toInside = WorldToUnitsArrayIndex(last);
            // Same as the door version, but all four points come in as world positions and are
            // converted directly.
            Vector3 fromOutside = WorldToUnitsArrayIndex(second);
            Vector3 toOutside = WorldToUnitsArrayIndex(penul);

            yield return StartCoroutine(FindPath(ret, fromInside, toInside, fromOutside, toOutside));
        }


        private IEnumerator FindPath(List<Cell> ret, Vector3 first, Vector3 last, Vector3 second, Vector3 penul)
        {
            // Rounds the four index vectors to cells and runs graph.FindPath as a nested
            // coroutine; ret is handed through and not written here.
            yield return StartCoroutine(graph.FindPath(ret, GetGridUnitFromIndex(first), GetGridUnitFromIndex(last), GetGridUnitFromIndex(second), GetGridUnitFromIndex(penul)));
        }

        public Cell getFrontCell(Door d)
        {
            return GetGridUnitFromIndex(WorldToUnitsArrayIndex(d.transform.position) + d.transform.forward.normalized);
        }

        public void remove(GameObject obj)
        {
            Element elem = obj.GetComponent<Element>();
            if (elem == null)
            {
                return;
            }
            ModuleType type = elem.moduleType;
            // The object must have been registered by postAdd, otherwise this lookup throws
            // KeyNotFoundException.
            List<Cell> cells = objToUnit[obj];

            foreach (Cell c in cells)
            {
                c.empty = true;
            }
            objToUnit.Remove(obj);
            DestroyImmediate(obj);

            gameObjects[type].Remove(obj);
        }

        public void removeAll()
        {
            foreach (KeyValuePair<ModuleType, List<GameObject>> entry in gameObjects)
            {
                // Each list is only read in this loop and cleared after it, since removing from a
                // list during its foreach would throw InvalidOperationException.
                foreach (GameObject obj in entry.Value)
                {
                    List<Cell> cells = objToUnit[obj];

                    foreach (Cell c in cells)
                    {
                        c.empty = true;
                    }
                    objToUnit.Remove(obj);
                    DestroyImmediate(obj);
                }
                entry.Value.Clear();
            }
        }

        public Cell GetGridUnitFromIndex(Vector3 indexes)
        {
            // Each component is rounded to the nearest whole index; an index outside the array
            // throws IndexOutOfRangeException.
            return units[Mathf.RoundToInt(indexes.x), Mathf.RoundToInt(indexes.y), Mathf.RoundToInt(indexes.z)];
        }

        public Vector3 UnitsArrayIndexToWorld(Vector3 indexes)
        {
            Vector3 startPos = indexes - intHalfSize;
            return GridPosToWorldPos(startPos);
        }

        public Vector3 WorldToUnitsArrayIndex(Vector3 wPos)
        {
            Vector3 gridPos = WorldPosToGridPos(wPos);
            // Example with origin (0,0,0), unitSize (2,2,2) and intHalfSize (3,3,3): world
            // (4,0,-2) becomes grid (2,0,-1) and then index (5,3,2).
            return gridPos + intHalfSize;
        }

        public Cell WorldPosToGridUnit(Vector3 pos)
        {
            return GetGridUnitFromIndex(WorldToUnitsArrayIndex(pos));
        }

        public Vector3 WorldPosToGridPos(Vector3 wPos)
        {
            // Dividing by unitSize per component gives fractional grid coordinates, and rounding
            // snaps them to the nearest cell centre; Mathf.Round sends exact halves to the even
            // integer.
            Vector3 v = Vector3.Scale(wPos - origin, new Vector3(1 / unitSize.x, 1 / unitSize.y, 1 / unitSize.z));
            v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            return v;
        }

        public Vector3 GridPosToWorldPos(Vector3 gPos)
        {
            return origin + Vector3.Scale(gPos, unitSize);
        }


        public GameObject AddCorridorModule(GameObject obj, Vector3 position)
        {
            // Only instantiates and positions the module; nothing is marked or listed until
            // AddCorridor is called with it.
            GameObject instance = Instantiate(obj) as GameObject;
            instance.transform.position = GridPosToWorldPos(position);
            return instance;
        }

        public GameObject AddCorridor(GameObject corridor)
        {
            // Marks the cells the corridor covers, then lists it, so later room placement tests
            // collide with it.
            postAdd(corridor);
            gameObjects[ModuleType.Corridor].Add(corridor);
            return corridor;
        }


        public IEnumerator AddRoomRandom(GameObject obj, Vector3 gridSizeDivider, Action<GameObject> callback)
        {
            DateTime t = DateTime.Now;

            GameObject instance = Instantiate(obj) as GameObject;
            // The divider argument is replaced here, so the first try samples near the centre:
            // with size.x 61, (int)(61/60) gives bounds -1 and 1, and Random.Range with int bounds
            // excludes the max, so x is -1 or 0.
            gridSizeDivider = new Vector3(30, 30, 30);
            Vector3 randomPos = new Vector3(UnityEngine.Random.Range((int)(-size.x / (2 * gridSizeDivider.x)), (int)(size.x / (2 * gridSizeDivider.x))),
                UnityEngine.Random.Range((int)(-size.y / (2 * gridSizeDivider.y)), (int)(size.y / (2 * gridSizeDivider.y))),
                UnityEngine.Random.Range((int)(-size.z / (2 * gridSizeDivider.z)), (int)(size.z / (2 * gridSizeDivider.z))));
            float randomRot = getRandomRotation();
            instance.transform.position = GridPosToWorldPos(randomPos);
            instance.transform.rotation = Quaternion.Euler(new Vector3(0, randomRot, 0));

            int i = 0;
            int maxIt = 50;
       
            int numberOfFrames = 0;

            // Keeps trying until the room fits. After every 11 failed attempts it yields a frame
            // with the unplaced room hidden, so the search does not stall the game. After maxIt
            // frames the room is dropped and the callback gets null.
            while (!InGrid(instance) || CollideWithGridContent(instance) != null)
            {
                // Each failed try widens the range by dividing less; on the 33rd try the divider,
                // 30 times 0.9 to that power, drops below 1 and is reset to one, which for size 61
                // allows cells -30 to 29. All three components shrink together, so checking x is
                // enough.
                gridSizeDivider *= 0.9f;
                if (gridSizeDivider.x < 1)
                {
                    gridSizeDivider = Vector3.one;
                }
                randomPos = new Vector3(UnityEngine.Random.Range((int)(-size.x / (2 * gridSizeDivider.x)), (int)(size.x / (2 * gridSizeDivider.x))),
              UnityEngine.Random.Range((int)(-size.y / (2 * gridSizeDivider.y)), (int)(size.y / (2 * gridSizeDivider.y))),
              UnityEngine.Random.Range((int)(-size.z / (2 * gridSizeDivider.z)), (int)(size.z / (2 * gridSizeDivider.z))));
                randomRot = getRandomRotation();
                instance.transform.position = GridPosToWorldPos(randomPos);
                instance.transform.rotation = Quaternion.Euler(new Vector3(0, randomRot, 0));

                i++;
                // i passes 10 on the eleventh failed try, so at most 50 times 11, 550, placements
                // are tried before giving up.
                if (i > 10)
                {
                    instance.SetActive(false);
                    yield return null;
                    instance.SetActive(true);
                    i = 0;
                    numberOfFrames++;
                    if (numberOfFrames >= maxIt)
                    {
                        Destroy(instance);
                        callback(null);
                        yield break;
                    }
                }
            }

            // The prefab must carry a Room component, whose moduleType picks the registry list;
            // the instance is listed only after it fits, so the overlap test in the loop never
            // meets the room itself.
            gameObjects[instance.GetComponent<Room>().moduleType].Add(instance);
            
            postAdd(instance);

            callback(instance);

            Debug.Log("ADD ROM TIM " + (DateTime.Now - t).TotalMilliseconds);
        }

        public IEnumerator AddRoomAt(GameObject obj, Vector3 pos, float yRot, Action<GameObject> callback)
        {
            GameObject instance = Instantiate(obj) as GameObject;
            // Snaps the world position to the nearest grid point; no fit or overlap test runs
            // before the room's cells are marked.
            Vector3 gridPos = WorldPosToGridPos(pos);
            instance.transform.position = GridPosToWorldPos(gridPos);
            instance.transform.rotation = Quaternion.Euler(new Vector3(0, yRot, 0));
            gameObjects[instance.GetComponent<Room>().moduleType].Add(instance);

            postAdd(instance);

            callback(instance);
            yield return 0;
        }
		
		public IEnumerator AddRoomRandom(GameObject obj, Action<GameObject> callback)
		{
			float t = Time.realtimeSinceStartup;
			
			GameObject ret = null;
			// The lambda catches the result in ret, either the placed room or null, and it is
			// passed on once the inner coroutine ends.
			yield return StartCoroutine(AddRoomRandom(obj, Vector3.one, 
				(value) => 
				{
					ret = value;
				}));
			
			Debug.Log("ADD ROM TIM iqsdknflqnskdf " + (Time.realtimeSinceStartup-t));
			
			callback(ret);
		}

        private void postAdd(GameObject obj)
        {
            
            foreach (Collider col in getColliders(obj))
            {
                Bounds b = col.bounds;
                b.Expand(expandRatio);
                // Shrinking first keeps a face that lies exactly on a cell border from spilling
                // into the next cell; WorldToUnitsArrayIndex returns whole numbers, so the int
                // casts below are exact.
                Vector3 min = WorldToUnitsArrayIndex(b.min);
                Vector3 max = WorldToUnitsArrayIndex(b.max);

                for (int x = (int)min.x; x <= max.x; x++)
                {
                    for (int y = (int)min.y; y <= max.y; y++)
                    {
                        for (int z = (int)min.z; z <= max.z; z++)
                        {
                            // The collider must lie inside the grid, because an index outside the
                            // array throws here; a cell covered by more than one collider is added
                            // to the object's list once for each.
                            Cell cell = units[x, y, z];
                            cell.empty = false;
                            cell.obj = obj;
                            if (!objToUnit.ContainsKey(obj)) objToUnit.Add(obj, new List<Cell>());
                            objToUnit[obj].Add(cell);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Random.Range with int bounds returns 0 to 4; 4 matches no case and keeps 0, so 0 degrees
        /// comes up two times in five and each other angle one in five.
        /// </summary>
        private float getRandomRotation()
        {
            float ret = 0;
            int i = UnityEngine.Random.Range(0, 5);

            switch (i)
            {
                case 0: ret = 0; break;

                case 1: ret = 90; break;

                case 2: ret = -90; break;

                case 3: ret = 180; break;
            }

            return ret;
        }

        private Bounds getCorrectedBounds(Bounds b)
        {
            Bounds ret = b;
            // Bounds.Expand grows the total size, so doubling unitSize times padding adds one
            // margin per side: unitSize 4 and padding 1 add 8 to the size, 4 on each side, before
            // the 0.2 shrink.
            ret.Expand(Vector3.Scale(unitSize, padding) * 2);
            ret.Expand(expandRatio);
            return ret;
        }

        private Bounds getContainerBounds(GameObject container)
        {
            Bounds ret = new Bounds();
            Collider[] colliders = getColliders(container);

            foreach (Collider col in colliders)
            {
                // The empty starting box sits at the world origin; the first collider's box
                // replaces it instead of being encapsulated, so that point stays out. With no
                // colliders, a zero box at the origin is returned.
                if (ret.size == Vector3.zero)
                {
                    ret = col.bounds;
                }
                else
                {
                    ret.Encapsulate(col.bounds);
                }
            }
            return ret;
        }

        private Collider[] getColliders(GameObject instance)
        {
            // Box colliders on the root come first; only when there are none are all colliders in
            // the children used, minus those on objects named Door.
            Collider[] ret = instance.GetComponents<BoxCollider>();
            if (ret.Length == 0)
            {
                List<Collider> list = new List<Collider>();
                list.AddRange(instance.GetComponentsInChildren<Collider>());
                list.RemoveAll((value) => value.gameObject.name == "Door");
                ret = list.ToArray();
            }
            return ret;
        }

        private bool InGrid(GameObject instance)
        {
            Collider[] colliders = getColliders(instance);

            foreach (Collider col in colliders)
            {
                Bounds b = getCorrectedBounds(col.bounds);

                // Checking both corners is enough because the grid box is axis-aligned; an object
                // with no colliders counts as inside.
                if (!bounds.Contains(b.min) || !bounds.Contains(b.max))
                {
                    return false;
                }
            }
            return true;
        }

        private GameObject CollideWithGridContent(GameObject instance)
        {
            Collider[] colliders = getColliders(instance);

            foreach (Collider col in colliders)
            {
                // Only the new object's bounds get padding; placed objects' collider bounds are
                // tested as they are, and the first object hit is returned.
                Bounds b = getCorrectedBounds(col.bounds);

                foreach (KeyValuePair<ModuleType, List<GameObject>> entry in gameObjects)
                {
                    foreach (GameObject g in entry.Value)
                    {
                        Collider[] cols = getColliders(g);

                        foreach (Collider c in cols)
                        {
                            if (c.bounds.Intersects(b))
                            {
                                return g;
                            }
                        }

                    }
                }
            }
            return null;
        }


        // Update is called once per frame
        void Update()
        {

        }

        void OnDrawGizmos()
        {
            // units stays null until Start runs, so nothing is drawn before play.
            if (units != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireCube(bounds.center, bounds.size);

                foreach (Cell c in units)
                {
                    
                    // Occupied cells are drawn as half-transparent red cubes; empty cells only set
                    // a faint white colour and draw nothing.
                    if (!c.empty)
                    {
                        Color tmp = Color.red;
                        tmp.a = 0.5f;
                        Gizmos.color = tmp;
                        Gizmos.DrawCube(c.bounds.center, unitSize);
                    }
                    else if (c.empty)
                    {
                        Color tmp = Color.white;
                        tmp.a = 0.1f;
                        Gizmos.color = tmp;
                    }
                }
            }
        }
    }
}
