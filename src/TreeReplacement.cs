/*
 * Holds serializable settings for one kind of placed object, matched by exact name among the
 * children of each terrain's first child. Its actions cull, sink, collide or smooth the ground
 * under every match. Each action rebuilds the terrain list, which also puts every terrain on layer
 * 12. Every terrain must have at least one child.
 */
using UnityEngine;

[System.Serializable]
public class TreeReplacement
{
    public string replaceWithName = "";
    public string tag = "";
    public GameObject[] objectsToPlace;
    public float sizeMulti = 1f;
    /// <summary>
    /// Defaults to a constant 1 across the range 0 to 1.
    /// </summary>
    public AnimationCurve sizeCurve = AnimationCurve.Constant(0, 1, 1);
    public Vector3 collisionSize = new Vector3(5, 5, 5);
    public float burrowAmmount = 0;
    public bool collide;
    public bool moveAround;
    public int destructionPower;
    public bool destroyOnOtherRoot;
    
    public float cullChance;

    /// <summary>
    /// Defaults to a constant 0, so PlantMe moves nothing until this curve is edited.
    /// </summary>
    public AnimationCurve moveDownPerScaleCurve = AnimationCurve.Constant(0, 1, 0);

    public Vector3 smoothingOffset;
    public float smoothingMultiplier = 1;

    public Material[] randomMats;

    Terrain[] terrains;

    public void ReplaceMe()
    {
        GetTerrains();

        // Requires a TerrainFixer in the scene. Each child is handed to its ReplaceLayer together
        // with this entry.
        TerrainFixer tf = Object.FindObjectOfType<TerrainFixer>();
        for (int i = 0; i < terrains.Length; i++)
        {
            for (int j = terrains[i].transform.GetChild(0).childCount - 1; j >= 0; j--)
            {
                tf.ReplaceLayer(terrains[i].transform.GetChild(0).GetChild(j), this);
            }
        }
    }

    public void CollideMe()
    {
        GetTerrains();
        for (int i = 0; i < terrains.Length; i++)
        {
            for (int j = terrains[i].transform.GetChild(0).childCount - 1; j >= 0; j--)
            {
                Transform child = terrains[i].transform.GetChild(0).GetChild(j);

                if (child.name == replaceWithName)
                {
                    TerrainCollidable tc = child.GetComponent<TerrainCollidable>();
                    if (tc)
                    {
                        tc.Collide();
                    }
                }
            }
        }
    }

    public void Cull()
    {
        GetTerrains();

        for (int i = 0; i < terrains.Length; i++)
        {
            // Walking from last to first keeps DestroyImmediate from shifting the indexes of
            // children not yet visited.
            for (int j = terrains[i].transform.GetChild(0).childCount - 1; j >= 0; j--)
            {
                Transform child = terrains[i].transform.GetChild(0).GetChild(j);

                if (child.name == replaceWithName)
                {
                    // Random.value lies between 0 and 1, so a cullChance of 0.3 removes about 30%
                    // of matches. A value of 0 or less removes none.
                    if (UnityEngine.Random.value < cullChance)
                        GameObject.DestroyImmediate(child.gameObject);
                }
            }
        }
    }

    public void PlantMe()
    {
        GetTerrains();

        for (int i = 0; i < terrains.Length; i++)
        {
            for (int j = terrains[i].transform.GetChild(0).childCount - 1; j >= 0; j--)
            {
                Transform child = terrains[i].transform.GetChild(0).GetChild(j);

                if (child.name == replaceWithName)
                {
                    // Sinks each match by the curve evaluated at its x scale. For example, if the
                    // curve gives 0.4 at scale 2, a match with that scale moves down 0.4 units.
                    child.position += Vector3.down * moveDownPerScaleCurve.Evaluate(child.localScale.x);
                }
            }
        }
    }

    public void SmoothGroundForMe()
    {
        // Adds one temporary smoother to the TerrainFixer object and configures it once. It is
        // moved onto each match before Go runs.
        var smoother = Object.FindObjectOfType<TerrainFixer>().gameObject.AddComponent<SmoothTerrainUnderBuilding>();

        smoother.rangeMultiplier = smoothingMultiplier;
        smoother.offset = smoothingOffset;

        GetTerrains();

        for (int i = 0; i < terrains.Length; i++)
        {
            for (int j = terrains[i].transform.GetChild(0).childCount - 1; j >= 0; j--)
            {
                Transform child = terrains[i].transform.GetChild(0).GetChild(j);

                if (child.name == replaceWithName)
                {
                    smoother.transform.position = child.position;
                    smoother.Go();
                }
            }
        }

        // Removes only the temporary component, not the TerrainFixer object.
        GameObject.DestroyImmediate(smoother);
    }

    void GetTerrains()
    {
        terrains = Object.FindObjectsOfType<Terrain>();
        for (int i = 0; i < terrains.Length; i++)
        {
            terrains[i].gameObject.layer = 12;
        }
    }
}
