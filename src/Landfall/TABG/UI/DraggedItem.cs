/*
 * Draws the icon that follows the mouse while an item is dragged. It springs in from zero scale on
 * Show and springs back toward zero on Hide, and all of it runs on unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
namespace Landfall.TABG.UI
{
    public class DraggedItem : MonoBehaviour
    {
        public Image icon;
        /// <summary>
        /// Quantity label; it is shown only for stackable items.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI quanitityText;
        private float velocity;

        public Pickup Item;

        public float targetScale = 1;

        [SerializeField]
        private float drag = 8;

        [SerializeField]
        private float spring = 40;

        public void Show(Pickup item, int amount)
        {
            Item = item;
            this.transform.position = Input.mousePosition;
            icon.sprite = item.icon;
            this.gameObject.SetActive(true);
            // The icon starts at zero size and resting, so each new drag grows in from nothing.
            transform.localScale = Vector3.zero;
            targetScale = 1;
            velocity = 0;
            quanitityText.enabled = InventoryUtility.IsStackable(item);
            quanitityText.text = amount.ToString();
        }

        /// <summary>
        /// Only changes the spring target; the object stays active and shrinks toward zero scale.
        /// </summary>
        public void Hide()
        {
            targetScale = 0;
        }

        public void LateUpdate()
        {
            // Capping the step at 0.016 s keeps a long frame from throwing the spring past its
            // target. With scale 0, target 1, spring 40 and drag 8, one step sets velocity to 0.64
            // and then about 0.558 after damping, which grows the scale by about 0.009.
            float dt = Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.016F);
            velocity += (targetScale - transform.localScale.x) * dt * spring;
            velocity -= velocity * dt * drag;

            transform.localScale += Vector3.one * velocity * dt;
            // Eases toward the cursor by a per-frame fraction of 25 times the frame time, so the
            // icon trails the mouse a little.
            this.transform.position = Vector3.Lerp(transform.position, Input.mousePosition, Time.unscaledDeltaTime * 25);
        }

        public void SetAmount(int draggingAmount)
        {
            quanitityText.text = draggingAmount.ToString();
        }
    }

}
