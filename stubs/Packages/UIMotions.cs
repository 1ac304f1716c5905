// Stand-in for the UI motion package's EMOpenCloseMotion and EMSimpleMotion (no tweening): open and close at once, a highlight flag.
using UnityEngine;

public class EMOpenCloseMotion : MonoBehaviour
{
    public bool isOpen { get { return gameObject.activeSelf; } }

    public void Open(bool forced)
    {
        gameObject.SetActive(true);
    }

    public void Close(bool forced)
    {
        gameObject.SetActive(false);
    }
}

public class EMSimpleMotion : MonoBehaviour
{
    public bool isPlaying;

    public void PlayMotion()
    {
        isPlaying = true;
    }

    public void Reset()
    {
        isPlaying = false;
    }
}
