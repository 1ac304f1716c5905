/*
 * Marks a map territory as owned by the player's gang and saves that in PlayerPrefs under the
 * GameObject's name. Start restores the owned state when the saved value is 1.
 */
using UnityEngine;

public class TerritoryScript : MonoBehaviour
{
    public SpriteRenderer m_SpriteRenderer;
    public Sprite[] sprites;
    public GameObject incomeKepper;
    public int spriteIndex;
    public float alpha;
   
    void Start()
    {
        m_SpriteRenderer = GetComponent<SpriteRenderer>();
        spriteIndex = PlayerPrefs.GetInt(gameObject.name);
        if (spriteIndex == 1)
        {
            TerritoryStatus();
        }
    }

    /// <summary>
    /// Sets the alpha for the current time only, so it must be called every frame to blink. The
    /// alpha rises from 0 to 0.5 over one second and falls back over the next.
    /// </summary>
    public void BlinkTerritory()
    {
        alpha = Mathf.PingPong((Time.time / 2), 0.5f);
        m_SpriteRenderer.color = new Color(1, 1, 1, alpha);        
    }

    public void SetTerritoryToDefault()
    {
        m_SpriteRenderer.color = new Color(255f, 255f, 255f, 0.3f);
    }    

    /// <summary>
    /// Claiming saves 1, switches to sprites[1], retags the object, turns on the income keeper and
    /// hides all direct children.
    /// </summary>
    public void TerritoryStatus()
    {
        PlayerPrefs.SetInt(gameObject.name, 1);
        spriteIndex = 1;
        m_SpriteRenderer.sprite = sprites[spriteIndex];
        tag = "PlayersGangTerritory";
        incomeKepper.SetActive(true);
        incomeKepper.GetComponent<TerritoryIncomeCounter>().ActivateKeeper();
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }
    }
}
