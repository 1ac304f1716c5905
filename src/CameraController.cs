/*
 * Each frame, puts the camera straight above the player at cameraHeight, with no smoothing.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public GameObject player;
    public float cameraHeight;

    // Update is called once per frame
    void Update()
    {
            Vector3 position = player.transform.position;
            position.y += cameraHeight;
            transform.position = position;
    }
}
