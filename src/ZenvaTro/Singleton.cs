/*
 * Gives any MonoBehaviour subclass a static handle to its first live instance. Awake registers
 * that instance, later duplicates are only logged and stay alive, and OnDestroy clears the handle
 * only when the registered instance goes away.
 */
using UnityEngine;

namespace ZenvaTro
{
	/** 
	 * The idea of this singleton is to allow easy globalish access controlled by
	 * the programmer instead of using tags and loading times.
	 * 
	 * This is a a base class that can be used for any generic Singleton.
	 *
	 * Must use with:
	 * public class MyClassName : Singleton<MyClassName> {}
	 */
	public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
	{
		// Properties.
		protected static Singleton<T> _instance;
		/// <summary>
		/// Null until some instance has run Awake, and null again after that instance is destroyed.
		/// </summary>
		public static T Instance => _instance as T;

		// Functions to override.
		protected virtual void Awake()
		{
			// Keep the first instance of the script and only report any other one.
			if (_instance != null)
			{
				Debug.Log(string.Format("Multiple instances of script {0}!", GetType()), gameObject);
				Debug.Log("Other instance: " + _instance?.ToString(), _instance);
				return;
			}
			_instance = this;
		}

		// WARNING: This must be called in derived classes, i.e. protected override void OnDestroy() {
		//	 base.OnDestroy();
		// }
		protected virtual void OnDestroy()
		{
			// Only clear the instance if it is this instance of the script.
			if (_instance == this)
			{
				_instance = null;
			}
		}
	}
}
