/*
 * Lets the local player pick a nearby player and report them. OnEnable gathers other players with
 * a live player object within 50 units of the local torso, and DrawUI switches between a rebuilt
 * list of ReportUIPlayerCell rows and the ReportPopupUI form, going back to the list when a report
 * finishes.
 */
using System.Collections.Generic;
using Landfall.Network;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Landfall.TABG.UI {
	public class ReportUI : MonoBehaviour {
		enum State {
			List, Report
		}

		public GameObject listState;
		public GameObject reportState;


		public Transform listParent;

		public GameObject cellPrefab;

		List<TABGPlayerBase> TABGPlayers = new List<TABGPlayerBase>();

		List<GameObject> spawnedObjects = new List<GameObject>();

		void OnEnable() {
			// The list is a snapshot taken each time the panel opens; players who come into range
			// later appear only after reopening.
			TABGPlayers.Clear();
			var photonServer = FindObjectOfType<PhotonServerHandler>();
			var allPlayers = photonServer.AllPlayers;
			for (int i = 0; i < allPlayers.Length; i++) {
				if (allPlayers[i].PlayerObject != null && allPlayers[i] != photonServer.LocalPlayer &&
				    Vector3.Distance(allPlayers[i].PlayerPosition, Player.localPlayer.Torso.transform.position) < 50f)
					TABGPlayers.Add(allPlayers[i]);
			}
			DrawUI(State.List);
		}

		public void ReportPlayer(TABGPlayerBase player) {
			DrawUI(State.Report, player);
		}

		void DrawUI(State state, TABGPlayerBase tabgPlayer = null) {
			switch (state) {
				case State.List: {
					// Old rows are destroyed first so repeated draws don't stack duplicates.
					for (int i = 0; i < spawnedObjects.Count; i++) {
						Destroy(spawnedObjects[i]);
					}

					spawnedObjects.Clear();
					foreach (var player in TABGPlayers) {
						var obj = Instantiate(cellPrefab, listParent);
						obj.SetActive(true);
						obj.GetComponent<ReportUIPlayerCell>().Setup(player, this);

						spawnedObjects.Add(obj);
					}

					break;
				}
				case State.Report:
					// The callback ignores whether the report succeeded and always returns to the
					// list.
					reportState.GetComponent<ReportPopupUI>().Setup(tabgPlayer.PlayerName, tabgPlayer.SteamID, (bool successful) => {
						DrawUI(State.List);
					});
					break;
			}


			bool isListState = state == State.List;
			listState.SetActive(isListState);
			reportState.SetActive(!isListState);
		}
	}
}
