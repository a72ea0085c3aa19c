/*
 * Marks a challenge's start (this object's position) and an optional end Transform, drawing them
 * as green and red wire spheres of radius 0.1 in the editor and returning both positions to
 * callers.
 */
using UnityEngine;

public class ChallengeInfo : MonoBehaviour {

    Vector3 startPos;
    public Transform endPos;

    // Use this for initialization
    void Start()
    {
        if (!endPos)
        {
            Debug.Log("Please assign all the variables");
        }
    }

    void OnDrawGizmos ()
    {
        // The editor draws the start marker here; GetStartPos reads the position itself.
        startPos = transform.position;

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(startPos, 0.1f);
        Gizmos.color = Color.red;
        if (endPos)
        {
            Gizmos.DrawWireSphere(endPos.position, 0.1f);
        }
	}

    public Vector3 GetStartPos()
    {
        return transform.position;
    }

    public Vector3 GetEndPos()
    {
        if (endPos)
        {
            return endPos.position;
        }
        // With no end assigned the result is the world origin, which callers cannot tell apart
        // from an end placed at the origin.
        return Vector3.zero;
    }
}
