/*
 * A level element that clones its wall meshes at Init and re-cuts its doorway holes on reset.
 * reset clears a corridor end's flag only when that end's door belongs to this room, so MakeHole
 * then re-cuts only those ends. Instantiate on a Mesh yields a separate copy per filter.
 */
using System.Collections.Generic;
using UnityEngine;


public class Room : Element
{

    protected override void Init()
    {
        base.Init();
        MeshFilter[] wallFilters = transform.GetComponentInChildren<Wall>().gameObject.GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter meshfilter_instance in wallFilters)
        {
            meshes.Add(meshfilter_instance, (Mesh)Instantiate(meshfilter_instance.sharedMesh));
        }

    }

    public override void reset()
    {
        base.reset();
        foreach (Corridor c in corridors)
        {
            foreach(Door d in GetComponentsInChildren<Door>()){
                if(c.from == d)
                    c.fromHasHole = false;
                if(c.to == d)
                    c.toHasHole = false;
            }
            List<GameObject> ret = new List<GameObject>();
            StartCoroutine(HoleMaker.MakeHole(c, ret));
        }
    }
    
}
