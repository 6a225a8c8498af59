/*
 * Shows a radial casting ring that fills over a given duration and can block the player's attacks
 * for that duration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CastingTimer : MonoBehaviour
{
    public Image ring;
    Player player;
    private void Awake()
    {
        player = GetComponentInParent<Player>();
    }
    public void ShowCounter(Color color, float duration, bool stopAttack)
    {
        if(stopAttack)
        {
            player.DontAttackFor(duration);
        }
        // Stopping every coroutine first means a new call restarts the fill instead of running two
        // at once.
        StopAllCoroutines();
        StartCoroutine(DoCounter(duration));
        ring.color = color;
    }
    public void StopTimer()
    {
        StopAllCoroutines();
        ring.fillAmount = 0;
    }

    IEnumerator DoCounter(float duration)
    {
        float counter = 0f;
        while (counter < 1f)
        {
            // With a 2 second duration at 60 fps, fillAmount rises by about 0.0083 per frame.
            counter += Time.deltaTime / duration;
            ring.fillAmount = counter;
            yield return null;
        }
        // The full ring stays visible for 0.2 seconds before it is cleared.
        yield return new WaitForSeconds(0.2f);
        ring.fillAmount = 0;
    }
}
