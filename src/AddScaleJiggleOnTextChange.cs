/*
 * Checks a TextMeshProUGUI every frame and kicks the ScaleJiggle on the same object when its text
 * changes: up for a numeric rise, down otherwise, and harder for non-numeric text.
 */
using TMPro;
using UnityEngine;

public class AddScaleJiggleOnTextChange : MonoBehaviour
{

    ScaleJiggle scaleJiggle;
    TextMeshProUGUI text;
    string lastText;

    bool first = true;
    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        scaleJiggle = GetComponent<ScaleJiggle>();

        lastText = text.text;
    }

    void Update()
    {
        if(text.text != lastText)
        {
            // The first change after Start is skipped without a jiggle.
            if(first)
            {
                first = false;
            }
            else
            {
                int newValue;
                int oldValue;

                bool numeric = int.TryParse(text.text, out newValue);
                //Get the old value and if its unnumeric then make it default to 0.
                int.TryParse(lastText, out oldValue);

                //Numeric?
                if (numeric)
                {
                    // Only the sign of the difference counts. Going from 5 to 6 or from 5 to 500
                    // both give 3, while "05" after "5" parses as equal and gives -3.
                    float mult = (newValue - oldValue) * 0.2f;
                    mult = mult > 0 ? 3 : -3;

                    scaleJiggle.AddForce(mult * 1);
                }
                else
                {
                    scaleJiggle.AddForce(10);
                }
            }
        }

        lastText = text.text;
    }
}
