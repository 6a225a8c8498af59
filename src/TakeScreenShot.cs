/*
 * Captures layered map images by showing one group of scene objects at a time. GetRefs fills four
 * groups from the scene: map objects plus the terrain's root, areas as POIs, road pieces, and the
 * altar's root. Each Prepare method hides all four groups and then shows one again, and the
 * matching Go method saves a screenshot of that view under persistentDataPath. EnableAll shows
 * everything again. GetRefs must run before any Prepare method; otherwise the groups hold only
 * what the Inspector set.
 */
using EasyRoads3Dv3;
using System.Collections.Generic;
using UnityEngine;

public class TakeScreenShot : MonoBehaviour
{
    public GameObject[] map;
    public GameObject[] POI;
    public GameObject[] roads;
    public GameObject[] altars;

    GameObject[] allObjects;

    public void GetRefs()
    {
        // FindObjectsOfType returns only active objects, so GetRefs needs the groups visible, for
        // example after EnableAll.
        TABG_Area[] areas = FindObjectsOfType<TABG_Area>();

        List<GameObject> temp = new List<GameObject>();

        for (int i = 0; i < areas.Length; i++)
        {
            temp.Add(areas[i].gameObject);
        }

        POI = temp.ToArray();


        MapObject[] objects = FindObjectsOfType<MapObject>();
        temp = new List<GameObject>();

        for (int i = 0; i < objects.Length; i++)
        {
            temp.Add(objects[i].gameObject);
        }

        // Needs a TerrainCollider in the scene; the root of its hierarchy is added so the whole
        // terrain is toggled with the map group.
        temp.Add(FindObjectOfType<TerrainCollider>().transform.root.gameObject);
        map = temp.ToArray();


        ERModularBase[] road = FindObjectsOfType<ERModularBase>();
        temp = new List<GameObject>();

        for (int i = 0; i < road.Length; i++)
        {
            temp.Add(road[i].gameObject);
        }

        roads = temp.ToArray();


        altars = new GameObject[1];
        // Needs an Altar in the scene; only the root of the one found is kept, so altars holds
        // exactly one entry after GetRefs.
        altars[0] = FindObjectOfType<Altar>().transform.root.gameObject;
    }

    void PrepareMap()
    {
        List<GameObject> temp = new List<GameObject>();
        temp.AddRange(map);
        temp.AddRange(POI);
        temp.AddRange(roads);
        temp.AddRange(altars);

        // allObjects is rebuilt on each call so that it matches the current group arrays.
        allObjects = temp.ToArray();

        for (int i = 0; i < allObjects.Length; i++)
        {
            allObjects[i].SetActive(false);
        }

        for (int i = 0; i < map.Length; i++)
        {
            // Because everything is hidden first, an object listed in two groups ends up visible
            // when either of those groups is chosen.
            map[i].SetActive(true);
        }
    }

    void GoMap()
    {
        //Screenshot
        string path = Application.persistentDataPath;

        Debug.Log(path);

        // A supersize factor of 4 saves the image at four times the screen resolution, e.g.
        // 1920x1080 becomes 7680x4320; a later capture under the same name replaces the file.
        ScreenCapture.CaptureScreenshot(path + "/Map_Image.png", 4);
    }

    void PreparePOI()
    {
        List<GameObject> temp = new List<GameObject>();
        temp.AddRange(map);
        temp.AddRange(POI);
        temp.AddRange(roads);
        temp.AddRange(altars);

        allObjects = temp.ToArray();

        for (int i = 0; i < allObjects.Length; i++)
        {
            allObjects[i].SetActive(false);
        }

        for (int i = 0; i < POI.Length; i++)
        {
            POI[i].SetActive(true);
        }
    }

    void GoPOI()
    {
        //Screenshot
        string path = Application.persistentDataPath;

        // Same capture as GoMap but saved as POI_Image.png; it shows only the areas when run after
        // PreparePOI.
        ScreenCapture.CaptureScreenshot(path + "/POI_Image.png", 4);
    }

    void PrepareRoads()
    {
        List<GameObject> temp = new List<GameObject>();
        temp.AddRange(map);
        temp.AddRange(POI);
        temp.AddRange(roads);
        temp.AddRange(altars);

        allObjects = temp.ToArray();

        for (int i = 0; i < allObjects.Length; i++)
        {
            allObjects[i].SetActive(false);
        }

        for (int i = 0; i < roads.Length; i++)
        {
            roads[i].SetActive(true);
        }
    }

    void GoRoads()
    {
        //Screenshot
        string path = Application.persistentDataPath;

        ScreenCapture.CaptureScreenshot(path + "/Roads_Image.png", 4);
    }

    void PrepareAltars()
    {
        List<GameObject> temp = new List<GameObject>();
        temp.AddRange(map);
        temp.AddRange(POI);
        temp.AddRange(roads);
        temp.AddRange(altars);

        allObjects = temp.ToArray();

        for (int i = 0; i < allObjects.Length; i++)
        {
            allObjects[i].SetActive(false);
        }

        for (int i = 0; i < altars.Length; i++)
        {
            altars[i].SetActive(true);
        }
    }

    void GoAltars()
    {
        //Screenshot
        string path = Application.persistentDataPath;

        ScreenCapture.CaptureScreenshot(path + "/Altars_Image.png", 4);
    }

    void EnableAll()
    {
        List<GameObject> temp = new List<GameObject>();
        temp.AddRange(map);
        temp.AddRange(POI);
        temp.AddRange(roads);
        temp.AddRange(altars);

        allObjects = temp.ToArray();

        for (int i = 0; i < allObjects.Length; i++)
        {
            // Makes every group visible again after the layered captures.
            allObjects[i].SetActive(true);
        }
    }
}
