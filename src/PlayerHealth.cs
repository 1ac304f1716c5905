using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's health and armour bars (0 to 100). It sits on the HUD, which stays active while the
/// player object rides inactive in a car.
/// </summary>
public class PlayerHealth : MonoBehaviour
{
    [Header("Bars")]
    public Slider HealthBar;
    public Slider ArmorVest;

    [Header("Player")]
    public GameObject player;

    [Header("Variables")]
    public float damageDealing;
    public float DeathTimer = 5f;
    public bool isDead;

    /// <summary>
    /// Armour takes the whole hit while it holds any; after that the health does.
    /// </summary>
    public void Damage()
    {
        if (ArmorVest.value > 0)
        {
            ArmorVest.value -= damageDealing;
        }
        else
        {
            HealthBar.value -= damageDealing;
        }

        if (HealthBar.value <= 0 && !isDead)
        {
            DeathMethod();
        }
    }

    public void DeathMethod()
    {
        if (!isDead)
        {
            isDead = true;
            player.GetComponent<Animator>().SetBool("Death", true);
            player.GetComponent<Animator>().SetBool("Shooting", false);
            StartCoroutine(EndGame());
        }
    }

    IEnumerator EndGame()
    {
        yield return new WaitForSeconds(DeathTimer);
        SceneManager.LoadScene("MainMenuScene");
    }
}
