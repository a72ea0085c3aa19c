/*
 * Each LateUpdate eases the camera toward the target's x and y while keeping its own z, after the
 * target has moved that frame.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {

    public float lerp = 5f;
    public Transform target;

    // Update is called once per frame
    void LateUpdate()
    {
        if (target)
        {
            // t is deltaTime * lerp: at 60 fps with lerp 5 it is about 0.083, so the camera closes
            // roughly 8% of the remaining gap per frame; Lerp clamps t, so a t above 1 lands
            // exactly on the target.
            transform.position = Vector3.Lerp(transform.position, new Vector3(target.position.x, target.position.y, transform.position.z), Time.deltaTime * lerp);
        }
        else
        {
            Debug.LogError("Please Assign all the variables");
        }
    }
}
