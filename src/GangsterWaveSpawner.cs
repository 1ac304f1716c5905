/*
 * Runs gang-war waves once the GameManagerScript on the same object sets gangWarStart: whenever no
 * spawned gangsters remain, it starts the next wave, spawns its gangsters beyond the camera's view
 * and fades in the wave label. Each dying gangster calls CallWaveSpawner, lowering the count that
 * triggers the next wave.
 */
using UnityEngine;

public class GangsterWaveSpawner : MonoBehaviour
{
    //VARIABLES
    public int waveNumber;
    public int enemiesAmount;
    //REFERENCES
    public GameObject gangsters;
    public Camera cam;
    private GameManagerScript gameManager;

	// Use this for initialization
	void Start ()
    {
        cam = Camera.main;
        enemiesAmount = 0;
        gameManager = GetComponent<GameManagerScript>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (gameManager.gangWarStart == true)
        {
            //GET CAM HEIGHT AND WIDTH
            float camHeight = cam.orthographicSize;
            float camWidth = cam.orthographicSize * cam.aspect;
            //WHAWE SPAWNER
            if (enemiesAmount == 0)
            {
                waveNumber++;
                gameManager.currentWave.text = "Wave:" + waveNumber.ToString();
                // Spawns waveNumber + 1 gangsters (wave 1: 2, wave 3: 4), each within the camera's
                // half-width in x and 10 to 29 units past its orthographic half-height in z.
                for (int i = 2; i < waveNumber + 3; i++)
                {
                    Instantiate(gangsters, new Vector3(cam.transform.position.x + Random.Range(-camWidth, camWidth),
                        3, cam.transform.position.z + camHeight + Random.Range(10, 30)), Quaternion.identity);
                    enemiesAmount++;
                }

                gameManager.currentWave.color = new Color(255f,255f, 255f, 0.0f);
                gameManager.currentWave.gameObject.SetActive(true);
                gameManager.currentWaveTimer = 1;
                StartCoroutine(gameManager.AppearWavetext());
            }
        }
	}
    /// <summary>
    /// With both counters at 0, the next Update during a gang war begins wave 1.
    /// </summary>
    public void ResetWaveSpawner()
    {
        enemiesAmount = 0;
        waveNumber = 0;
    }
    public void CallWaveSpawner()
    {
        enemiesAmount--;
        gameManager.TerritoryStatus();
    }
}
