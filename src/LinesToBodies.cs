/*
 * Draws a line from this object to the connected body of every ConfigurableJoint it had at Start.
 * Each joint is paired with its own copy of a blueprint LineRenderer. Every frame each pair
 * updates its two endpoints, and a pair whose joint, connected body or line is gone destroys its
 * line and drops out of the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class LinesToBodies : MonoBehaviour
{
    /// <summary>
    /// Holds one joint and the line that shows it. UpdateLine reports false once the pair can no
    /// longer be drawn.
    /// </summary>
    private class LineInfo
    {
        public ConfigurableJoint mJoint;

        public LineRenderer mLine;

        public LineInfo(ConfigurableJoint cj, LineRenderer line)
        {
            mJoint = cj;
            mLine = line;
        }

        public bool UpdateLine(Vector3 start)
        {
            if (mJoint == null || mJoint.connectedBody == null || mLine == null)
            {
                // The line object is destroyed here, so the caller only has to remove the entry.
                KillLine();
                return false;
            }
            mLine.SetPosition(0, start);
            mLine.SetPosition(1, mJoint.connectedBody.transform.position);
            return true;
        }

        public void KillLine()
        {
            if (mLine != null)
            {
                Object.Destroy(mLine.gameObject);
            }
        }
    }

    public LineRenderer mLineBlueprint;

    private List<LineInfo> mLines;

    private void Start()
    {
        ConfigurableJoint[] components = GetComponents<ConfigurableJoint>();
        mLines = new List<LineInfo>();
        for (int i = 0; i < components.Length; i++)
        {
            // Lines are placed under the parent, not this object, so they are not moved by this
            // object's transform. Joints added after Start get no line.
            mLines.Add(new LineInfo(components[i], Object.Instantiate(mLineBlueprint, base.transform.parent)));
        }
    }

    private void UpdateLines()
    {
        // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
        for (int num = mLines.Count - 1; num >= 0; num--)
        {
            if (!mLines[num].UpdateLine(base.transform.position))
            {
                mLines.RemoveAt(num);
            }
        }
    }

    private void Update()
    {
        UpdateLines();
    }
}
