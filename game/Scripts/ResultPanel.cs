/*
 * Drives a result screen: a plain number, two optional rows (bonusL/bonus/bonusC and
 * sBonusL/sBonus/sBonusC) whose three objects are shown or hidden together, and a numbers panel.
 * When enabled, each row is visible only if its middle text is non-empty. The setters reveal a row
 * and write its number.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultPanel : MonoBehaviour
{
    public Text normal;

    public GameObject bonusL;
    public GameObject bonus;
    public GameObject bonusC;

    public GameObject sBonusL;
    public GameObject sBonus;
    public GameObject sBonusC;

    public CasinoNumbersPanel result;

    private void OnEnable()
    {
        // The text is not cleared here, so a value set earlier keeps its row visible on later
        // enables.
        if (bonus.GetComponent<Text>().text.Length == 0)
        {
            bonusL.SetActive(false);
            bonus.SetActive(false);
            bonusC.SetActive(false);
        }
        else
        {
            bonusL.SetActive(true);
            bonus.SetActive(true);
            bonusC.SetActive(true);
        }

        if (sBonus.GetComponent<Text>().text.Length == 0)
        {
            sBonusL.SetActive(false);
            sBonus.SetActive(false);
            sBonusC.SetActive(false);
        }
        else
        {
            sBonusL.SetActive(true);
            sBonus.SetActive(true);
            sBonusC.SetActive(true);
        }
    }

    public void SetNormal(int num)
    {
        normal.text = num.ToString();
    }

    public void SetBonus(int num)
    {
        // Activating first makes the row show even when OnEnable has just hidden it.
        this.bonusL.SetActive(true);
        this.bonus.SetActive(true);
        this.bonusC.SetActive(true);
        Text comp = this.bonus.GetComponent<Text>();
        comp.text = num.ToString();
    }

    public void SetSBonus(int num)
    {
        this.sBonusL.SetActive(true);
        this.sBonus.SetActive(true);
        this.sBonusC.SetActive(true);
        Text comp = this.sBonus.GetComponent<Text>();
        comp.text = num.ToString();
    }

    public void SetResult(int num)
    {
        result.SetNumbers(num);
    }
}
