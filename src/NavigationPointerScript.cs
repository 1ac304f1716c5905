/*
 * Turns this pointer about the vertical axis toward targetPosition[Index] every frame. When it
 * touches an object named PointOfInterest while Index is 2, it activates every gang waypoint and
 * hides itself, which also stops its Update.
 */
using UnityEngine;

public class NavigationPointerScript : MonoBehaviour
{
    public Transform[] targetPosition;
    public int Index;
    public float rotationSpeed;
    public GameObject[] gangWayPoints; 

    public void ActivateWayPoints()
    {
        for (int i = 0; i < gangWayPoints.Length; i++)
        {
            gangWayPoints[i].SetActive(true);
        }
    }
    public void DeActivateWayPoints()
    {
        for (int i = 0; i < gangWayPoints.Length; i++)
        {
            gangWayPoints[i].SetActive(false);
        }
    }
    public void OnTriggerEnter(Collider other)
    {
        if (other.name=="PointOfInterest" && Index==2)
        {
            ActivateWayPoints();
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Index must be a valid slot of targetPosition.
        Vector3 dir = (targetPosition[Index].position - transform.position).normalized;

        Quaternion q = Quaternion.LookRotation(dir);
        // Clearing x and z keeps the turn about the vertical axis; Lerp normalizes the result.
        q.x = 0;
        q.z = 0;

        transform.rotation = Quaternion.Lerp(transform.rotation, q, rotationSpeed * Time.deltaTime);
    }
}
