/*
 * Cuts doorway openings into room walls where corridors end. MakeHole handles each corridor end
 * whose flag is still false: it runs MakeHoleBetween on that end's module and door, parents the
 * cutter under the corridor, then sets the flag so later calls skip that end. MakeHoleBetween
 * sizes and aims a copy of the Hole prefab from the door and module grid cells, subtracts it from
 * the door's wall through BooleanRT, then hides it. init must run first to load that prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HoleMaker
{

    private static GameObject hole;

    public static void init()
    {
        hole = Resources.Load("Prefabs/Modules/Misc/Hole") as GameObject;
    }

	public static IEnumerator MakeHole(Corridor c, List<GameObject> ret= null){
		if (!c.fromHasHole) {
            yield return LevelGenerator.Instance.StartCoroutine(MakeHoleBetween(c.modules[0], c.from.gameObject, delegate(GameObject value) { value.transform.parent = c.gameObject.transform; }));
            c.fromHasHole = true;
		}
        if (!c.toHasHole)
        {
            yield return LevelGenerator.Instance.StartCoroutine(MakeHoleBetween(c.modules[c.modules.Count - 1], c.to.gameObject, delegate(GameObject value) { value.transform.parent = c.gameObject.transform; }));
            c.toHasHole = true;
		} 
	}

    public static IEnumerator MakeHoleBetween(GameObject module, GameObject door, Action<GameObject> callback = null)
    {
        Alrato.Grid.Cell moduleCell = LevelGenerator.Instance.grid.WorldPosToGridUnit(module.transform.position);
        Alrato.Grid.Cell doorCell = LevelGenerator.Instance.grid.WorldPosToGridUnit(door.transform.position);
        // The wall is looked up under the door's grandparent, so a door must sit two levels below
        // an object with a Wall child.
        GameObject wall = door.transform.parent.parent.GetComponentInChildren<Wall>().gameObject;
        GameObject cube = (GameObject)GameObject.Instantiate(hole);
        cube.transform.localScale = Vector3.Scale(doorCell.bounds.size, new Vector3(0.99f, 1.05f, 0.5f));
        cube.transform.forward = moduleCell.bounds.center - doorCell.bounds.center;
        // Lerp with t = 0 returns the door cell center, so the cutter sits on the door, then drops
        // 0.2 below it.
        cube.transform.position = Vector3.Lerp(doorCell.bounds.center, moduleCell.bounds.center, 0);
        cube.transform.position = new Vector3(cube.transform.position.x, cube.transform.position.y - 0.2f, cube.transform.position.z);

        cube.transform.GetChild(0).renderer.material = wall.renderer.material;

        BooleanRT b = wall.AddComponent<BooleanRT>();
        b.obj2 = cube.transform.GetChild(0);
        b.type = BooleanRTLib.BooleanType.Subtraction;
        b.obj1 = wall.transform;
        b.smoothTransition = true;
        b.ExecuteNow();
        
        cube.SetActive(false);

        if (callback != null) callback(cube);

        yield break;
    }

}
