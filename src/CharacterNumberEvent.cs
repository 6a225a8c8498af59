/*
 * Each frame compares the CharacterNumber on this object to a threshold. It fires correctEvent or
 * falseEvent when the result flips, but only once more than minStayTime has passed since the last
 * flip.
 */
using UnityEngine;
using UnityEngine.Events;

public class CharacterNumberEvent : MonoBehaviour
{
        CharacterNumber num;
    public Condition condition;
    public enum Condition
    {
        Equals, LessThan, MoreThan
    }

    public float number = 5;
    public float minStayTime = 0.3f;

    public UnityEvent correctEvent;
    public UnityEvent falseEvent;
    /// <summary>
    /// Seconds since the last flip. It is not reset while the state holds, so after a long steady
    /// stretch a change fires on the very next frame.
    /// </summary>
    float c;

    public bool wasCorrect;
    public bool correctThisFrame;

    // Start is called before the first frame update
    void Start()
    {
        num = GetComponent<CharacterNumber>();
    }

    // Update is called once per frame
    void Update()
    {
        c += Time.deltaTime;
        if (condition == Condition.Equals)
            correctThisFrame = (int)num.GetNumber() == (int)number;
        if (condition == Condition.LessThan)
            correctThisFrame = num.GetNumber() < number;
        if (condition == Condition.MoreThan)
            correctThisFrame = num.GetNumber() > number;


        if (wasCorrect)
        {
            if (!correctThisFrame && c > minStayTime)
            {
                wasCorrect = false;
                c = 0;
                falseEvent.Invoke();
            }
        }
        else
        {
            if (correctThisFrame && c > minStayTime)
            {
                wasCorrect = true;
                c = 0;
                correctEvent.Invoke();
            }
        }
    }
}
