// Stand-in for the PlayFab SDK (PlayFab): the in-process service behind the API classes. There is no
// network: every call is answered from the state in PlayFab/playfab-state.json (see PlayFabState), and
// its result or error reaches the callbacks in a later frame through UnityEngine.StandIn.Engine.Post, as
// from the service. Calls other than logging in answer NotAuthenticated until a login has been answered.
//
// It is a billing service that takes no payment: every purchase (StartPurchase, PayForPurchase,
// ConfirmPurchase, the cloud-script function buyStock) answers unpaid with a PlayFab error.
//   PurchasesArePaid  - false by default. Only tests (code under tests/) may set it to true, to have
//                       payments go through; no setting file, environment variable or start option turns
//                       it on, and nothing in src/ or stubs/ sets it.
//   CloudScriptCalls  - every ExecuteCloudScript call that the service received after login, in order, as
//                       (FunctionName, FunctionParameter).
//   Reset()           - for tests: reloads the state file, logs out, forgets orders and recorded calls
//                       and turns PurchasesArePaid off; answers still on their way are dropped.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using UnityEngine.StandIn;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        public static bool PurchasesArePaid;

        public static readonly List<(string FunctionName, object FunctionParameter)> CloudScriptCalls = new List<(string FunctionName, object FunctionParameter)>();

        private static PlayFabState s_state;
        private static PlayerAccount s_player;
        private static int s_generation;
        private static int s_nextId;

        public static void Reset()
        {
            s_generation++;
            s_state = null;
            s_player = null;
            PurchasesArePaid = false;
            CloudScriptCalls.Clear();
            Purchases.Clear();
        }

        internal static PlayFabState State
        {
            get
            {
                if (s_state == null)
                {
                    s_state = PlayFabState.Load();
                }
                return s_state;
            }
        }

        internal static bool IsLoggedIn
        {
            get { return s_player != null; }
        }

        /// <summary>The logged-in player; answering a call that needs a login fails without one.</summary>
        internal static PlayerAccount Player
        {
            get
            {
                if (s_player == null)
                {
                    throw NotAuthenticated();
                }
                return s_player;
            }
        }

        internal static PlayerAccount LogIn(string steamTicket)
        {
            if (string.IsNullOrEmpty(steamTicket))
            {
                throw Fail(PlayFabErrorCode.InvalidSteamTicket, "The Steam ticket is empty");
            }
            PlayerAccount player = State.FindPlayer(State.LocalPlayer);
            if (player == null)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            s_player = player;
            return player;
        }

        /// <summary>A new id in the service's style (16 hexadecimal digits), for orders and tokens.</summary>
        internal static string NewId()
        {
            s_nextId++;
            return (0x5E00000000000000L + s_nextId).ToString("X16");
        }

        /// <summary>
        /// Sends a request to the service: the login check is made now, with the session the call is made
        /// in; the service serves it in a later frame and one of the callbacks gets the answer.
        /// </summary>
        internal static void Send<TResult>(string endpoint, bool needsLogin, Func<TResult> serve, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            bool authenticated = !needsLogin || IsLoggedIn;
            int generation = s_generation;
            Engine.Post(delegate
            {
                if (generation != s_generation)
                {
                    return;
                }

                TResult result = default(TResult);
                PlayFabError error = null;
                try
                {
                    if (!authenticated)
                    {
                        throw NotAuthenticated();
                    }
                    result = serve();
                }
                catch (ServiceException e)
                {
                    error = new PlayFabError
                    {
                        ApiEndpoint = endpoint,
                        HttpCode = e.HttpCode,
                        HttpStatus = e.HttpStatus,
                        Error = e.Code,
                        ErrorMessage = e.Message
                    };
                }

                if (error != null)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke(result);
                }
            });
        }

        internal static ServiceException Fail(PlayFabErrorCode code, string message)
        {
            return new ServiceException(code, 400, "BadRequest", message);
        }

        internal static ServiceException NotAuthenticated()
        {
            return new ServiceException(PlayFabErrorCode.NotAuthenticated, 401, "Unauthorized", "Must be logged in to call this method");
        }

        /// <summary>A copy for a result, so that what the game does with a result leaves the state alone.</summary>
        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        internal static void RecordCloudScript(ExecuteCloudScriptRequest request)
        {
            CloudScriptCalls.Add((request.FunctionName, request.FunctionParameter));
        }
    }

    internal class ServiceException : Exception
    {
        public readonly PlayFabErrorCode Code;
        public readonly int HttpCode;
        public readonly string HttpStatus;

        public ServiceException(PlayFabErrorCode code, int httpCode, string httpStatus, string message) : base(message)
        {
            Code = code;
            HttpCode = httpCode;
            HttpStatus = httpStatus;
        }
    }
}
