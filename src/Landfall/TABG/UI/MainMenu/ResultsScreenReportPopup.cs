/*
 * Shows the report panel for one player by activating this object and setting up the report UI.
 * The completion callback deactivates the panel whatever boolean it receives.
 */
using UnityEngine;

namespace Landfall.TABG.UI.MainMenu
{
    public class ResultsScreenReportPopup : MonoBehaviour
    {
        public ReportPopupUI reportPopup;

        public void Show(string playerName, string steamID)
        {
            gameObject.SetActive(true);

            reportPopup.Setup(playerName, steamID, (b) => {
                Close();
            });
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
