/*
 * Counts a territory's income up to 200, adding multiplier once per second, and shows it on a
 * TextMeshPro label as "$:N/200". Once the cap is reached, it blinks the icon. AdjustToZero drains
 * the count back to zero in steps of 10 and then restarts the income.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class TerritoryIncomeCounter : MonoBehaviour
{
    public GameObject textMeshPro;
    public GameObject TextBubble;
    private TextMeshPro m_textMeshPro;
    public float income;
    public int multiplier;
    const string label = "$:{0}/200";
    public GameObject icon;
    private SpriteRenderer m_SpriteRenderer;
    public float alpha;

    void Start()
    {
        m_SpriteRenderer = icon.GetComponent<SpriteRenderer>();
        m_textMeshPro = textMeshPro.GetComponent<TextMeshPro>();
        StartCoroutine("StartIncome");
    }

    public void SetTerritoryToDefault()    {
        m_SpriteRenderer.color = new Color(255f, 255f, 255f, 1f);
    }

    public void ActivateKeeper()
    {
        icon.SetActive(true);
        textMeshPro.SetActive(true);
        TextBubble.SetActive(true);
    }

    IEnumerator StartIncome()
    {
        // The loop stops at 200 or above, but the blink starts only on an exact 200. With
        // multiplier 30 the count goes from 180 to 210 and ends without blinking.
        while (income < 200)
        {
            yield return new WaitForSeconds(1f);
            income += multiplier;
            m_textMeshPro.SetText(label, income);
            if (income == 200)
            {
                StartCoroutine("IconBlink");
            }
        }
    }

    IEnumerator AdjustToZero()
    {
        // From 200 the count reaches 0 after 20 steps, two seconds in all, and the income
        // coroutine starts again.
        while (income > 1)
        {
            yield return new WaitForSeconds(0.1f);
            income -= 10;
            m_textMeshPro.SetText(label, income);
            SetTerritoryToDefault();
            if (income == 0)
            {
                StartCoroutine("StartIncome");
            }
        }
    }

    IEnumerator IconBlink()
    {
        // Runs every frame while income stays at 200; the alpha goes from 0 to 1 and back once a
        // second.
        while (income == 200)
        {
            yield return new WaitForSeconds(0);
            alpha = Mathf.PingPong((Time.time / 0.5f), 1f);
            m_SpriteRenderer.color = new Color(1, 1, 1, alpha);
        }
    }
}
