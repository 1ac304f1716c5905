/*
 * Keeps this object above the player every frame while holding its own height fixed.
 */
using UnityEngine;

public class MinimapScript : MonoBehaviour
{
    public Transform player;

    void Update()
    {
        Vector3 newPosition = player.position;
        newPosition.y = transform.position.y;
        transform.position = newPosition;
    }
}
