/*
 * Keeps a pool of twelve buff UI rows cloned from defaultBuff and hands them out for buff display.
 * AddBuff takes a free or soonest-expiring row, wraps its UI references in a new BuffUIInstance
 * that replaces the old entry in the list, and fills it through UpdateBuff. RemoveBuff hides the
 * row so it counts as free again.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BuffStackHandler : MonoBehaviour
{
    public GameObject defaultBuff;
    public List<BuffUIInstance> buffs = new List<BuffUIInstance>();
    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < 12; i++)
        {
            var newBuff = Instantiate(defaultBuff, defaultBuff.transform.position, defaultBuff.transform.rotation, defaultBuff.transform.parent);
            BuffUIInstance buffUIInstance = new BuffUIInstance();
            buffUIInstance.currentUIObject = newBuff;
            // The clone must have children at indices 1, 3 and 4 holding the fill image, the
            // amount text and the name text.
            buffUIInstance.buffAmountText = newBuff.transform.GetChild(3).GetComponent<TextMeshProUGUI>();
            buffUIInstance.buffNameText = newBuff.transform.GetChild(4).GetComponent<TextMeshProUGUI>();
            buffUIInstance.fillImage = newBuff.transform.GetChild(1).GetComponent<Image>();
            
            buffs.Add(buffUIInstance);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    BuffUIInstance GetLowestBuff() {
        BuffUIInstance closestInstance = null;
        for (int i = 0; i < buffs.Count; i++)
        {
            // An inactive row is taken at once; otherwise the row with the least secondsLeft wins,
            // so a new buff replaces the one closest to expiring.
            if (!buffs[i].currentUIObject.activeSelf)
            {
                closestInstance = buffs[i];
                break;
            }

            if (closestInstance == null || buffs[i].secondsLeft < closestInstance.secondsLeft) {
                closestInstance = buffs[i];
            }
        }

        return closestInstance;
    }

    public BuffUIInstance AddBuff(string buffName, string buffAmount, float secondsLeft, float maxSeconds) {

        BuffUIInstance newBuff = GetLowestBuff();

        BuffUIInstance instance = new BuffUIInstance();

        instance.secondsLeft = secondsLeft;
        instance.currentUIObject = newBuff.currentUIObject;
        instance.buffAmountText = newBuff.buffAmountText;
        instance.buffNameText = newBuff.buffNameText;
        instance.fillImage = newBuff.fillImage;


        instance.currentUIObject.SetActive(true);

        UpdateBuff(instance, buffName, buffAmount, secondsLeft, maxSeconds);

        buffs.Add(instance);

        // The old wrapper loses its object and leaves the list, so the list keeps twelve entries.
        newBuff.currentUIObject = null;
        buffs.Remove(newBuff);

        return instance;
    }

    public void RemoveBuff(BuffUIInstance target) {
        target.secondsLeft = 0;
        target.currentUIObject.SetActive(false);
    }

    public void UpdateBuff(BuffUIInstance targetBuff, string buffName, string buffAmount, float secondsLeft, float maxSeconds) {

        targetBuff.buffAmountText.text = buffAmount;
        targetBuff.buffNameText.text = buffName;
        // Fill shows the remaining fraction: 3 of 12 seconds gives 0.25.
        targetBuff.fillImage.fillAmount = secondsLeft / maxSeconds;
        targetBuff.secondsLeft = secondsLeft;

    }

}
