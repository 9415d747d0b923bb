using UnityEngine;
using System.Collections.Generic;
using Alrato.Grid;

/// <summary>
/// A corridor between two doors. Its modules are kept in path order, the first at the from door.
/// </summary>
public class Corridor : Element
{
    public Door from;
    public Door to;

    // Set by HoleMaker once the doorway at that end is cut.
    public bool fromHasHole;
    public bool toHasHole;

    public List<GameObject> modules;

    protected override void Init()
    {
        base.Init();
        moduleType = ModuleType.Corridor;
        modules = new List<GameObject>();
    }
}
