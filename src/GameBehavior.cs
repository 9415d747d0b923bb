/*
 * Runs one play session as a chain of coroutines. Start launches the title animation and the first
 * room generation side by side, and Loading waits for both flags before init moves the player to
 * the start room and swaps cameras. firstRoom, preLoop and loop then follow in turn, adding,
 * removing and relinking rooms through the LevelGenerator on timers. Once 300 seconds have passed
 * since Start, an ultimate room is added, and entering it leads to end, which turns on no-clip,
 * fades to black and quits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Alrato.Grid;
using Random = UnityEngine.Random;

public class GameBehavior : MonoBehaviour
{
    private LevelGenerator generator;
    PlayState currentState;
    /// <summary>
    /// Weighted seconds gathered in loop; once it passes 60 the level is reshaped and it is reset
    /// to 0.
    /// </summary>
    float changeCounter;
    /// <summary>
    /// loop runs until 300 real seconds after this moment, so the title and earlier phases count
    /// toward it.
    /// </summary>
    float startTime;

    GUIText text;

    bool generateDone;
    bool titleDone;
    // Use this for initialization
    void Start()
    {
        Debug.Log("start behavior");
        generator = GetComponent<LevelGenerator>();
        currentState = PlayState.first;
        startTime = Time.realtimeSinceStartup;
        HoleMaker.init();
        // A child named text with a GUIText must exist, or this line throws.
        text = transform.FindChild("text").GetComponent<GUIText>();
        text.enabled = false;
        StartCoroutine(titleScreen());
        StartCoroutine(GenerateLevel());
        StartCoroutine(Loading());
    }

    public IEnumerator Loading()
    {
        while (!generateDone || !titleDone)
        {
            yield return null;
        }
        init();
    }

    public IEnumerator GenerateLevel() {

        GameObject go1 = null;
        yield return StartCoroutine(generator.addFirstRoom(
            (value) =>
            {
                go1 = value;
            }));
        // init reads the first StartRoom entry, so the generator must have registered it by the
        // time this flag is set.
        generateDone = true;
    }

    private IEnumerator titleScreen()
    {
        yield return new WaitForSeconds(2);

        text.enabled = true;
        string s = text.text;

        // Holds every character position; positions are drawn without replacement, so each
        // character is lowercased exactly once.
        List<int> indexes = new List<int>();

        int i = 0;
        while (i < s.Length)
        {
            indexes.Add(i);
            i++;
        }

        AudioSource bgm = LevelGenerator.Instance.p.GetComponentInChildren<Camera>().GetComponent<AudioSource>();
        StartCoroutine(bgmFadeIn(bgm));

        yield return new WaitForSeconds(2);

        while (indexes.Count > 0)
        {
            int rd = UnityEngine.Random.Range(0, indexes.Count);
            int ind = indexes[rd];
            indexes.RemoveAt(rd);

            char c = s[ind];
            c = char.ToLower(c);

                char[] sc = s.ToCharArray();
                sc[ind] = c;
                s = new String(sc);
            

            text.text = s;

            // Waits between 0.15 and 0.45 seconds per character.
            yield return new WaitForSeconds(0.3f * UnityEngine.Random.Range(0.5f, 1.5f));
        }
        yield return new WaitForSeconds(1);
        text.enabled = false;
        yield return null;
        titleDone = true;
    }

    private IEnumerator bgmFadeIn(AudioSource bgm)
    {
        bgm.volume = 0;
        bgm.Play();
        // Adds 0.01 per frame, reaching 0.5 after about 50 frames.
        while (bgm.volume < 0.5f)
        {
            bgm.volume += 0.01f;
            yield return null;
        }
    }

    private void init()
    {
        generator.p.transform.position = generator.grid.gameObjects[ModuleType.StartRoom][0].transform.position;
        generator.shadow.gameObject.SetActive(false);

        generator.transform.GetComponentInChildren<Camera>().enabled = false;
        generator.p.GetComponentInChildren<Camera>().enabled = true;

        StartCoroutine(firstRoom());
    }



    public void Update() { }

    public IEnumerator firstRoom()
    {//normal play, do nothing for a while
        currentState = PlayState.first;
        // Ten quiet seconds, then one added room, then the start room is removed once it is out of
        // sight.
        yield return new WaitForSeconds(10);
        yield return StartCoroutine(generator.addAndLink(1));//ajoute une chambre

        Debug.Log("ok");
        yield return StartCoroutine(generator.removeRoomWhenNotSeen(generator.grid.gameObjects[ModuleType.StartRoom][0].GetComponent<Room>()));
        yield return StartCoroutine(preLoop());
    }

    private IEnumerator preLoop()
    {//encore une petite période de calme
        currentState = PlayState.normal;
        yield return new WaitForSeconds(20);
        yield return StartCoroutine(generator.addAndLink(1));
        yield return new WaitForSeconds(20);
        yield return StartCoroutine(generator.addAndLink(1));
        yield return new WaitForSeconds(20);
        yield return StartCoroutine(CorrectLinks());
        yield return new WaitForSeconds(20);

        yield return StartCoroutine(loop());
    }

    private IEnumerator loop()
    {
        Debug.Log("loop");
        generator.shadow.gameObject.SetActive(true);
        generator.shadow.transform.position = new Vector3(-1000, 0, 0);
		StartCoroutine(generator.shadow.StartWander(true));
        generator.shadow.GetComponent<AudioSource>().Play();
        currentState = PlayState.shadowTime;
        while (Time.realtimeSinceStartup - startTime < 300)
        {
            // Closer distance raises the rate: beyond 50 it is 1, below 20 it is 3, and between
            // them it goes straight from 1 to 3; at 35 it is 1 + 2*0.5 = 2. At exactly 50 or 20 no
            // branch matches and nothing is added that frame. So a far player sees a change after
            // 60 seconds and a near one after 20.
            float distance = Vector3.Distance(generator.shadow.transform.position, generator.p.transform.position);
            if (distance > 50)
            {
                changeCounter += Time.deltaTime * (1f);
            }
            if (distance < 50 && distance > 20)
            {
                changeCounter += Time.deltaTime * (1 + 2 * ((distance - 50) / -30f));
            }
            if (distance < 20)
            {
                changeCounter += Time.deltaTime * (3f);
            }

            if (changeCounter > 60)
            {
                yield return StartCoroutine(generator.removeRandomRoomWhenNotSeen());
                yield return StartCoroutine(generator.addAndLink(2));
                yield return StartCoroutine(CorrectLinks());
                changeCounter = 0;
            }
            yield return null;
        }

        yield return StartCoroutine(generator.addAndLinkUltimate());

        yield return StartCoroutine(waitForPlayerInUltimate());

    }

    private IEnumerator waitForPlayerInUltimate()
    {
        // The colliders are read once, and each frame the player's position is tested against
        // their boxes.
        Collider[] ultimateColliders = generator.grid.gameObjects[ModuleType.UltimateRoom][0].GetComponentsInChildren<Collider>();
        bool isIn = false;

        while (!isIn)
        {
            foreach (Collider col in ultimateColliders)
            {
                if (col.bounds.Contains(generator.p.transform.position))
                {
                    isIn = true;
                    break;
                }
            }
            yield return null;
        }
        yield return StartCoroutine(end());
    }

    private IEnumerator end()
    {
        yield return new WaitForSeconds(10);

        // After ten seconds in the ultimate room, no-clip is turned on, followed by 30 seconds, a
        // 5-second fade and a final second before quitting.
        generator.p.GetComponentInChildren<Cheats>().noClip(true);
        yield return new WaitForSeconds(30);
        yield return StartCoroutine(
            generator.GetComponent<ScreenFade>().FadeToBlack(5f));
        yield return new WaitForSeconds(1);
        generator.Quit();
    }

    private IEnumerator AddRoom()
    {
        // Every 5 seconds, endlessly: remove a hidden room, add and link two, then relink and
        // check corridors.
        while (true)
        {
            yield return new WaitForSeconds(5);
            yield return StartCoroutine(generator.removeRandomRoomWhenNotSeen());
            yield return StartCoroutine(generator.addAndLink(2));
            yield return StartCoroutine(CorrectLinks());
            showDoors();

        }
    }

    private void showDoors()
    {
        Debug.Log("are any door null");
        foreach (GameObject cor in generator.grid.gameObjects[ModuleType.Corridor])
        {
            Corridor c = cor.GetComponent<Corridor>();
            // A corridor with a missing end has its known end marked in cyan, and Debug.Break
            // pauses the editor.
            if (c.from == null || c.to == null)
            {
                if (c.from != null)
                {
                    Debugger.Instance.AddPoint(Color.cyan, c.from.transform.position, 5);
                }
                if (c.to != null)
                {
                    Debugger.Instance.AddPoint(Color.cyan, c.to.transform.position, 5);
                }
                Debug.Break();
            }
        }
    }

    private IEnumerator CorrectLinks()
    {
        foreach (GameObject r in generator.grid.gameObjects[ModuleType.Room])
        {
            Room room = r.GetComponent<Room>();
            // A room with exactly one corridor is linked into the level again.
            if (room.corridors.Count == 1)
            {
                yield return StartCoroutine(generator.linkToLevel(room.gameObject));
            }
        }
    }

    private enum PlayState
    {
        first,
        normal,
        shadowTime,
        ultime
    }
}
