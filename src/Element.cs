using UnityEngine;
using System.Collections.Generic;
using Alrato.Grid;

/// <summary>
/// A placed level piece: its type for the grid, the corridors joined to it and the saved copies of
/// its wall meshes.
/// </summary>
public abstract class Element : Module
{
    public ModuleType moduleType;

    public List<Corridor> corridors;

    // Each wall MeshFilter with an untouched copy of its mesh, filled by Room.Init.
    public Dictionary<MeshFilter, Mesh> meshes;

    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Runs when the piece is created, before any doorway is cut. The lists are made here so that
    /// every copy of a prefab gets its own.
    /// </summary>
    protected virtual void Init()
    {
        corridors = new List<Corridor>();
        meshes = new Dictionary<MeshFilter, Mesh>();
    }

    /// <summary>
    /// Gives every MeshFilter a fresh copy of its saved mesh, so the walls are whole again.
    /// </summary>
    public virtual void reset()
    {
        foreach (KeyValuePair<MeshFilter, Mesh> entry in meshes)
        {
            entry.Key.sharedMesh = (Mesh)Instantiate(entry.Value);
        }
    }
}
