/*
 * Popup form for reporting one player: Setup fills the header and a dropdown built from
 * ReportTypes, and SubmitReport sends the chosen incident, the comment, both Steam IDs and the
 * last room to KudosAPIManager, passing the caller's callback through.
 */
using System.Collections.Generic;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI {
	public class ReportPopupUI : MonoBehaviour {
		[System.Serializable]
		public struct ReportType {
			public IncidentType incidentType;
			public string displayName;
		}


		public ReportType[] ReportTypes = new ReportType[0];

		public TextMeshProUGUI reportPlayerHeader;
		public TMP_Dropdown typeDropdown;
		public TMP_InputField commentField;

		System.Action<bool> onReport;

		string steamID;
		public void Setup(string playerName, string steamID, System.Action<bool> onReport) {
			this.steamID = steamID;
			reportPlayerHeader.text = "REPORT PLAYER: " + playerName;

			// Options follow ReportTypes order, so SubmitReport maps the dropdown value straight
			// back to an entry.
			typeDropdown.options = new List<TMP_Dropdown.OptionData>();
			for (int i = 0; i < ReportTypes.Length; i++) {
				typeDropdown.options.Add(new TMP_Dropdown.OptionData(ReportTypes[i].displayName));
			}

			this.onReport = onReport;
		}

		public void SubmitReport() {
			var localTABGPlayer = PhotonServerHandler.instance.LocalPlayer;
			var incidentType = ReportTypes[typeDropdown.value].incidentType;

			KudosAPIManager.SubmitReportCloudScript(steamID, localTABGPlayer.SteamID, PhotonServerConnector.LastRoom,
				incidentType, commentField.text,
				onReport);
		}
	}
}
