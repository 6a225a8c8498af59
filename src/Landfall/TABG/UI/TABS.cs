/*
 * Simple tab strip: Start numbers every child TabButton, hides all tab objects and selects tab 0;
 * SelectButton then swaps the active object and the buttons' selected flags and fires the matching
 * UnityEvent.
 */
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI
{
	public class TABS : MonoBehaviour
	{
		[Space(10f)]
		public bool useTabObjects = true;
		public GameObject[] tabObjects = new GameObject[0];
	
		public UnityEvent[] onTabSelectedEvent = new UnityEvent[0];
		public int defaultTab = 0;
		
		TabButton[] m_buttons;

		int selected = 0;
		void Start()
		{
			m_buttons = GetComponentsInChildren<TabButton>();
			for (int i = 0; i < m_buttons.Length; i++)
			{
				m_buttons[i].tabs = this;
				m_buttons[i].index = i;
			}

			if(useTabObjects)
				for (int i = 0; i < tabObjects.Length; i++) {
					tabObjects[i].SetActive(false);
				}
			SelectButton(0);
		}

		public void SelectButton(int index)
		{
			// selected still holds the previous index here, so its object and button are turned
			// off before the switch.
			if(useTabObjects)
				tabObjects[selected].SetActive(false);
			m_buttons[selected].UnSelect();
			selected = index;
			if(useTabObjects)
				tabObjects[selected].SetActive(true);
			m_buttons[selected].Select();
			// Fewer events than tabs is allowed; tabs past the array end fire nothing.
			if(onTabSelectedEvent.Length > selected)
				onTabSelectedEvent[selected]?.Invoke();
		}
	}
}
