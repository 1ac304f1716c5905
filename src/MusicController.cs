/*
 * Chooses background music on each scene load. The menu scene gets the first track. Blockburg
 * picks one of two tracks from the saved playerLocation string, and "Home" gets its own track.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MusicController : MonoBehaviour
{
    private string playerLocation;

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name=="MainMenuScene")
        {
            PlayMainTrack();
        }
        if (scene.name=="Blockburg")
        {
            playerLocation = PlayerPrefs.GetString("playerLocation");

            if (playerLocation != "Home")
            {
                AudioController.PlayMusic("MusicTrack_2", 1f, 0, 0);
            }
            if (playerLocation == "Home")
            {
                AudioController.PlayMusic("MusicTrack_3", 1f, 0, 0);
            }
        }
    }

    public void PlayMainTrack()
    {
        // When PlayMusic reports false, the same call is made once more.
        if (!AudioController.PlayMusic("MusicTrack_1", 1f, 0, 0))
        {
            AudioController.PlayMusic("MusicTrack_1", 1f, 0, 0);
        }
    }
}
