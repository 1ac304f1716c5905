/*
 * Shows the sewers object and hides the entrance marker when an object named Player enters this
 * trigger; it matches by name, not by tag.
 */
using UnityEngine;

public class SewersActivator : MonoBehaviour
{
    public GameObject sewers;
    public GameObject enterancePointer;

    void Start()
    {

    }
    private void OnTriggerEnter(Collider other)
    {
        if(other.name == "Player")
        {
            sewers.SetActive(true);
            enterancePointer.SetActive(false);
        }
    }
}
