/*
 * Forwards every 2D trigger entry as an Over message to the hierarchy root, which must have a
 * receiver.
 */
using UnityEngine;

public class CollisionSensor : MonoBehaviour {

    void OnTriggerEnter2D ()
    {
        transform.root.SendMessage("Over", SendMessageOptions.RequireReceiver);

    }
}
