/*
 * Ties FMOD bank loading to the component's lifetime. OnEnable loads every listed bank and
 * OnDisable unloads the same list, so each enable is matched by one unload.
 */
using FMODUnity;
using UnityEngine;

namespace Sonigon
{
	/// <summary>
	/// Manages banks
	/// </summary>
	public class SonigonFmodBankManager : MonoBehaviour 
	{
		[BankRefAttribute]
		[SerializeField]
		private string[] banksToPreload;

        void OnEnable()
        {
            LoadBanks();
        }

        void OnDisable()
        {
            UnloadBanks();
        }

		/// <summary>
		/// Loads the banks when the component is enabled.
		/// This is necessary to make sparated programmer sounds work.
		/// </summary>
		public void LoadBanks()
        {
			foreach (var bankPath in this.banksToPreload)
			{
				// The true argument asks RuntimeManager to load the bank's sample data as well,
				// not just its metadata.
				RuntimeManager.LoadBank(bankPath, true);
			}
		}

		/// <summary>
		/// Unload the banks when the component is disabled.
		/// </summary>
		public void UnloadBanks()
		{
			foreach (var bankPath in this.banksToPreload)
			{
				// Unloading walks the same paths, so the list must not change while the component
				// is enabled.
				RuntimeManager.UnloadBank(bankPath);
			}
		}
    }
}
