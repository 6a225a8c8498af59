using UnityEngine;

/// <summary>
/// Alternates the stepping foot while the character moves; isLeft is the foot stepping forward.
/// </summary>
public class StepHandler : MonoBehaviour
{
    public bool isLeft;

    public float stepTime = 0.3f;

    public float sprintStepMultiplier = 1.5f;

    private InputHandler input;

    private float counter;

    private void Start()
    {
        input = GetComponent<InputHandler>();
    }

    private void Update()
    {
        if (input.inputMovementDirection.magnitude < 0.1f)
        {
            return;
        }
        counter += Time.deltaTime * (input.isSpringting ? sprintStepMultiplier : 1f);
        if (counter > stepTime)
        {
            counter = 0f;
            isLeft = !isLeft;
        }
    }
}
