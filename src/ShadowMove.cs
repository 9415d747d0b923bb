/*
 * Drives a shadow that wanders between graph waypoints and chases the player on sight. Each Update
 * checks distance and an unblocked Default-layer line to the player. A first sighting stops all
 * coroutines and starts ChasePlayer, and later sightings only refresh the target point. Wandering
 * runs as a chain: StartWander rebuilds the graph and picks a random path, waits a second, and
 * then MoveOnPath walks it and calls StartWander again. Start only builds the PathGraph and does
 * not begin wandering.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShadowMove : MonoBehaviour {

    private enum Behavior { wandering, chasingPlayer };

    private WayPoint target;

    public WayPoint current { get; private set; }

    public List<WayPoint> path { get; private set; }
    public Vector3 offset = Vector3.zero;
    private float speed =3f;

    public PathGraph pathFinder;

    GameBehavior game;

    private Vector3 lastPlayerKnownPosition;

    private Behavior currentBehavior;

    
    private float animSpeed;

    private bool playerSeen = false;
    
    void Start()
    {
        Projector projector=transform.FindChild("Dithered Shadow Projector").GetComponent<Projector>();

        // The mask has only the Shadow layer bit set, so the projector skips objects on that
        // layer.
        projector.ignoreLayers = 1 << LayerMask.NameToLayer("Shadow");

        pathFinder = new PathGraph();
    }

    void Update()
    {
        if (Vector3.Distance(LevelGenerator.Instance.p.transform.position, transform.position) < viewingDistance)
        {
            // Linecast is true when a Default-layer collider lies between the points, so its
            // negation means a clear line of sight; colliders on other layers never block it.
            if (!Physics.Linecast(transform.position,LevelGenerator.Instance.p.transform.position, (1<<LayerMask.NameToLayer("Default"))))
            {
                playerSeen = true;
                lastPlayerKnownPosition = LevelGenerator.Instance.p.transform.position;
                if (currentBehavior != Behavior.chasingPlayer)
                {
                    StopEverything();

                    currentBehavior = Behavior.chasingPlayer;
                    StartCoroutine(ChasePlayer());
                }
            }
            else
            {
                Debug.Log("idontseeu");
            }
        }

        anim();
        if (currentBehavior == Behavior.chasingPlayer)
        {
            // speed is read each frame by ChasePlayer and MoveToWaypoint, so a mode switch changes
            // pace immediately.
            speed = 8;
        }
        else
        {
            speed = 4.5f;
        }
    }

    private void anim()
    {
        Transform quads= transform.FindChild("Quads");
        if (playerSeen)
        {
            // Rotation in degrees per second on each axis, applied to every child of Quads.
            animSpeed = 150;
        }
        else
        {
            animSpeed = 20;
        }

        foreach (Transform child in quads)
        {
            child.Rotate(new Vector3(animSpeed * Time.deltaTime, animSpeed * Time.deltaTime, animSpeed * Time.deltaTime));
        }
    }

    public void Resume()
    {
        
    }

    public void StopEverything()
    {
        
        StopAllCoroutines();
    }

    public void cleanPath()
    {
        // Truncates at the first null entry, e.g. [A, B, null, C] becomes [A, B].
        for (int i = 0; i < path.Count;i++)
        {
            if(path[i]==null)
            {
                path.RemoveRange(i, path.Count - i);
                break;
            }
        }
    }

    public IEnumerator StartWander(bool fromRandom)
    {
        
        yield return StartCoroutine(pathFinder.GenerateGraph());
        if (fromRandom)
        {
            // A random restart teleports to the waypoint that PathGraph picks opposite the player.
            transform.position = pathFinder.getWayPointOpposite(LevelGenerator.Instance.p.transform.position).transform.position;
        }

        path=getRandomPathFrom(pathFinder.getNearestFrom(transform.position));
        currentBehavior = Behavior.wandering;

        StartCoroutine(Wait(1,MoveOnPath()));
        
    }

    public List<WayPoint> getRandomPathFrom(Node<WayPoint> from)
    {
        // The destination index is redrawn until it differs from the start node's index, so the
        // path never targets its own start.
        int index1 = pathFinder.NodeList.IndexOf(from);
        int index2 = UnityEngine.Random.Range(0, pathFinder.NodeList.Count);
        while(index1 == index2)
        {
            index2 = UnityEngine.Random.Range(0, pathFinder.NodeList.Count);
        }
        Debugger.Instance.AddPoint(Color.magenta, from.Data.transform.position);
        Debugger.Instance.AddPoint(Color.cyan, pathFinder.NodeList[index2].Data.transform.position);
        return pathFinder.FindPath(from, pathFinder.NodeList[index2]);
    }

    /// <summary>
    /// Counts frame time instead of using WaitForSeconds; with time 1 at 60 fps it yields about 60
    /// frames before starting callback.
    /// </summary>
    private IEnumerator Wait(float time,IEnumerator callback)
    {
        float f=0;
        while (f < time)
        {
            f += Time.deltaTime;
            yield return 0;
        }
        StartCoroutine(callback);
    }

    IEnumerator MoveOnPath()
    {
        while (path.Count > 0)
        {
            if (path[0] != null)
            {
                yield return StartCoroutine(MoveToWaypoint(path[0]));
                // cleanPath empties the path when the waypoint being walked to was removed.
                if (path.Count > 0)
                    path.RemoveAt(0);
            }
            else
            {
                // A missing waypoint abandons the path and restarts wandering with a teleport.
                StopEverything();
                StartCoroutine(StartWander(true));
                yield break;
            }
        }

        StopAllCoroutines();
        StartCoroutine(StartWander(false));
    }
    public float viewingDistance=20;
    IEnumerator ChasePlayer()
    {
        // During this delay Update keeps refreshing lastPlayerKnownPosition, so the chase heads
        // for where the player was last seen.
        yield return new WaitForSeconds(2);
        // The loop ends once the target is within one step, e.g. speed 8 and deltaTime 0.02 give
        // 0.16 units.
        while (Vector3.Distance(transform.position, lastPlayerKnownPosition) >= speed * Time.deltaTime)
        {
            transform.position = Vector3.MoveTowards(transform.position, lastPlayerKnownPosition, speed * Time.deltaTime);
            yield return 0;
        }
        // currentBehavior stays chasingPlayer until StartWander finishes graph generation, so
        // Update does not restart a chase in between.
        playerSeen = false;
        StartCoroutine(StartWander(false));
    }

    
    IEnumerator MoveToWaypoint(WayPoint target)
    {
        // A destroyed waypoint compares equal to null and ends the walk early.
        while (target != null && Vector3.Distance(transform.position, target.transform.position) >= speed * Time.deltaTime)
        {
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
            yield return 0;
        }
        current = target;
    }

    void OnTriggerEnter(Collider col)
    {
    }

    void OnDrawGizmos()
    {
        
        if (pathFinder != null)
        {
            foreach (Node<WayPoint> node in pathFinder.NodeList)
            {
                foreach (Node<WayPoint> neig in node.Neighbors)
                {
                    // A node with no data skips all its edges, while a neighbor with no data skips
                    // only that one edge.
                    if(node.Data==null)
                    {
                        break;
                    }
                    if(neig.Data==null)
                    {
                        continue;
                    }
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(node.Data.transform.position, neig.Data.transform.position);
                }
            }
        }
        
    }
}
