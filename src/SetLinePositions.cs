using UnityEngine;

public class SetLinePositions : MonoBehaviour
{
	public Transform[] positions;
	LineRenderer line;
	// Start is called before the first frame update
	void Start()
    {
		line = GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
		// The LineRenderer must already have at least positions.Length points; SetPosition does
		// not grow the line.
		for (int i = 0; i < positions.Length; i++)
		{
			line.SetPosition(i, positions[i].position);
		}
    }
}
