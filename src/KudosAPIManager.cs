/*
 * Sends a player report to the reportPlayer cloud script through PlayFabManager. The call passes
 * the reported and reporting player IDs, the match ID, the incident type name and a comment. A
 * function result that parses to 200 counts as success. Any other result resubmits with the
 * iteration raised by one, so after six unsuccessful attempts OnComplete receives false.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Networking;

public static class KudosAPIManager
{
    #region Report Player

    public static void SubmitReportCloudScript(string playerID, string localPlayerID, string matchID, IncidentType type, string comment, System.Action<bool> OnComplete = null, int iteration = 0)
    {
        // Iterations 0 through 5 are the six real attempts; the call made with iteration 6 stops
        // here.
        if (iteration > 5)
        {
            OnComplete?.Invoke(false);
            return;
        }

        PlayFabManager.RunCloudScript("reportPlayer", new { playerID = playerID, userID = localPlayerID, matchID = matchID, type = type.ToString(), comment = comment },
        (result) =>
        {
            foreach (var l in result.Logs)
            {
                if (l != null)
                    Debug.Log(l.Message);
            }

            if (result.Error != null)
            {
                Debug.Log(result.Error.Error + " : " + result.Error.StackTrace);
            }

            // A missing or non-integer function result counts as an unsuccessful attempt.
            int code;
            if (result.FunctionResult != null && int.TryParse(result.FunctionResult.ToString(), out code) && code == 200)
            {
                Debug.Log("Report Success");
                OnComplete?.Invoke(true);
                return;
            }

            SubmitReportCloudScript(playerID, localPlayerID, matchID, type, comment, OnComplete, iteration + 1);

        },
        (error) =>
        {
            // A request-level error is logged and reported as a failure: there is no retry.
            Debug.Log(error.ErrorMessage);
            OnComplete?.Invoke(false);
            return;
        }
        );
    }
    #endregion
}
