using ClockStone;
using UnityEngine;

/// <summary>
/// The engine sound of the car the player drives: it plays while this is enabled.
/// </summary>
public class CarSound : MonoBehaviour
{
    [Header("Audio")]
    public string engineSound = "CarEngine";
    private AudioObject engine;

    void OnEnable()
    {
        engine = AudioController.Play(engineSound);
    }

    void OnDisable()
    {
        if (engine != null)
        {
            engine.Stop();
            engine = null;
        }
    }
}
