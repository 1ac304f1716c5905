/*
 * Shows a speech bubble while an object tagged "Player" is inside this trigger, hides it when that
 * object leaves, and turns the keeper to face the player during the stay.
 */
using UnityEngine;
using TMPro;

public class KeeperScript : MonoBehaviour
{
    /// <summary>
    /// Must be assigned; OnTriggerStay reads its position for every frame the player is inside.
    /// </summary>
    public Transform player;

    public float rotationSpeed;
    public GameObject bubble;

    public void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        { 
            bubble.GetComponent<Animator>().SetTrigger("Appear");
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        { 
            bubble.GetComponent<Animator>().SetTrigger("Disappear");
        }

    }
    public void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player")) 
        {
        Vector3 _direction = (player.position - transform.position).normalized;
        Quaternion _turn = Quaternion.LookRotation(_direction);
        _turn.x = 0;
        _turn.z = 0;


        // Blends by rotationSpeed * deltaTime per frame, so higher values turn faster, e.g. 5 at
        // 60 fps closes about 8% of the turn each frame.
        transform.rotation = Quaternion.Lerp(transform.rotation, _turn, rotationSpeed * Time.deltaTime);
        }
    }
}
