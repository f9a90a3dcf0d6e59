/*
 * Picks a set of distinct buffs from GameManager's list each time the panel is enabled, puts their
 * sprites on the child buttons, and shows a buff's name and description while it is hovered.
 * Button index i always refers to randomBuffs[i], so the hover, leave and click handlers must pass
 * that same index.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;

public class BuffSelectionUI : MonoBehaviour
{
    public Text buffName;
    public Text buffDescription;
    public int numBuffsToDisplay;

    private List<Buff> allBuffs;
    private List<Buff> randomBuffs;

    private Button[] buffButtons;

    // Start is called before the first frame update
    void Start()
    {
        RandomizeBuffs();
    }

    /// <summary>
    /// Picks without repeats: each pick is removed from a copy of the full list, so no buff can
    /// appear twice. With 5 buffs and 3 shown, the picks come from 5, then 4, then 3 entries.
    /// </summary>
    public void RandomizeBuffs()
    {
        allBuffs = new List<Buff>(GameManager.instance.allBuffs);
        randomBuffs = new List<Buff>();
        for (int i = 0; i < numBuffsToDisplay; i++)
        {
            int randBuffIndex = Random.Range(0, allBuffs.Count);
            randomBuffs.Add(allBuffs[randBuffIndex]);
            allBuffs.RemoveAt(randBuffIndex);
        }

        // Buttons are matched to buffs by their order under this object, so that order sets the
        // index each button stands for.
        buffButtons = transform.GetComponentsInChildren<Button>();

        for (int i = 0; i < numBuffsToDisplay; i++)
        {
            buffButtons[i].image.sprite = randomBuffs[i].image;
        }

    }

    public void MouseOverBuff(int buttonIndex)
    {
        buffName.text = randomBuffs[buttonIndex].name;
        buffDescription.text = randomBuffs[buttonIndex].description;
    }

    public void MouseOffBuff()
    {
        buffName.text = buffDescription.text = "";
    }

    public void ActivateBuff(int buttonIndex)
    {
        randomBuffs[buttonIndex].active = true;
        randomBuffs[buttonIndex].ApplyBuff();
    }
    /// <summary>
    /// Each time the panel is reopened, a new set of buffs is picked.
    /// </summary>
    private void OnEnable()
    {
        RandomizeBuffs();
    }
    private void Reset()
    {
        allBuffs = new List<Buff>();
        randomBuffs = new List<Buff>();

        buffName.text = "";
        buffDescription.text = "";
    }
}
