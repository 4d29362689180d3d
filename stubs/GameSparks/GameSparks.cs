// Stand-in for the GameSparks online service and its SDK (GameSparks.Core, GameSparks.Api):
// in memory. Device sign-in succeeds, GS.GameSparksAvailable is raised on the first frame after a
// script subscribes, SUBMIT_SCORE keeps each player's best score, HIGHSCORE_LEADERBOARD answers
// the top rows ranked from 1. Requests are answered once the scripts' Update calls of a frame are
// done: a request sent by then (in Start or Update) in the same frame, a later one in the next
// frame. Backend.Fails makes every answer carry errors.
using System;
using System.Collections.Generic;
using GameSparks.Api;
using UnityEngine;

namespace GameSparks
{
    // Not SDK API: the service's side, as the host sets it up and reads it.
    public static class Backend
    {
        class Row { public string player; public string name; public long score; public int order; }

        static readonly List<Row> rows = new List<Row>();
        static readonly List<Action> answers = new List<Action>();
        static int submissions;

        // Every request answers with errors while this is set.
        public static bool Fails;
        // The player that this device signs in as.
        public static string PlayerId = "player";

        static Backend()
        {
            Host.Updating += (scaled, unscaled) => AnswerPending();
            Host.Resetting += () => { rows.Clear(); answers.Clear(); Fails = false; PlayerId = "player"; };
        }

        internal static void Answer(Action answer) { answers.Add(answer); }

        static void AnswerPending()
        {
            foreach (Action answer in answers.ToArray())
            {
                answers.Remove(answer);
                try { answer(); }
                catch (Exception e) { Host.LogException(e); }
            }
        }

        internal static void Submit(string name, long score)
        {
            Row row = rows.Find(r => r.player == PlayerId);
            if (row == null) rows.Add(row = new Row { player = PlayerId });
            else if (score <= row.score) return;
            row.name = name;
            row.score = score;
            row.order = submissions++;
        }

        internal static List<KeyValuePair<string, long>> Top(long count)
        {
            List<Row> sorted = new List<Row>(rows);
            sorted.Sort((a, b) => a.score != b.score ? b.score.CompareTo(a.score) : a.order.CompareTo(b.order));
            List<KeyValuePair<string, long>> top = new List<KeyValuePair<string, long>>();
            for (int i = 0; i < sorted.Count && i < count; i++) top.Add(new KeyValuePair<string, long>(sorted[i].name, sorted[i].score));
            return top;
        }
    }
}

namespace GameSparks.Core
{
    public static class GS
    {
        static Action<bool> available;
        static bool pending;

        static GS()
        {
            Host.Updating += (scaled, unscaled) => RaiseAvailable();
            Host.Resetting += () => { available = null; pending = false; };
        }

        // Raised with true on the first frame after a script subscribes.
        public static event Action<bool> GameSparksAvailable
        {
            // Each subscribe arms one raise, and that raise reaches every handler subscribed by
            // then, so a handler added later makes the earlier ones hear true again. The real SDK
            // raises this event when its connection changes, and with false when the connection is
            // lost.
            add { available += value; pending = true; }
            remove { available -= value; }
        }

        static void RaiseAvailable()
        {
            if (!pending) return;
            pending = false;
            if (available != null) available(true);
        }
    }
}

namespace GameSparks.Api
{
    public abstract class GSTypedResponse
    {
        public bool HasErrors { get; internal set; }
    }

    public abstract class GSTypedRequest<TRequest, TResponse> where TResponse : GSTypedResponse, new()
    {
        internal abstract void Fill(TResponse response);

        public void Send(Action<TResponse> callback)
        {
            // The answer is built when it is answered, not when it is sent, so Backend.Fails is
            // read at that moment. With errors, Fill is skipped and a leaderboard answer keeps its
            // empty Data.
            Backend.Answer(() =>
            {
                TResponse response = new TResponse { HasErrors = Backend.Fails };
                if (!response.HasErrors) Fill(response);
                callback(response);
            });
        }
    }
}

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse { }

    public class LogEventResponse : GSTypedResponse { }

    public class LeaderboardDataResponse : GSTypedResponse
    {
        public class LeaderboardData
        {
            internal Dictionary<string, object> values = new Dictionary<string, object>();

            public long? Rank { get; internal set; }
            public IDictionary<string, object> JSONData { get { return values; } }

            public long? GetNumberValue(string name)
            {
                object value;
                return values.TryGetValue(name, out value) && value is long ? (long?)value : null;
            }
        }

        public IEnumerable<LeaderboardData> Data { get; internal set; } = new List<LeaderboardData>();
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Api.Responses;

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        internal override void Fill(AuthenticationResponse response) { }
    }

    public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
    {
        string shortCode;
        long entryCount;

        public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { this.shortCode = shortCode; return this; }
        public LeaderboardDataRequest SetEntryCount(long entryCount) { this.entryCount = entryCount; return this; }

        internal override void Fill(LeaderboardDataResponse response)
        {
            List<LeaderboardDataResponse.LeaderboardData> data = new List<LeaderboardDataResponse.LeaderboardData>();
            if (shortCode == "HIGHSCORE_LEADERBOARD")
            {
                List<KeyValuePair<string, long>> top = Backend.Top(entryCount);
                for (int i = 0; i < top.Count; i++)
                {
                    LeaderboardDataResponse.LeaderboardData row = new LeaderboardDataResponse.LeaderboardData { Rank = i + 1 };
                    row.values["NAME"] = top[i].Key;
                    row.values["SCORE"] = top[i].Value;
                    data.Add(row);
                }
            }
            response.Data = data;
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        string eventKey;
        readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public LogEventRequest SetEventKey(string eventKey) { this.eventKey = eventKey; return this; }
        public LogEventRequest SetEventAttribute(string name, string value) { attributes[name] = value; return this; }
        public LogEventRequest SetEventAttribute(string name, long value) { attributes[name] = value; return this; }

        internal override void Fill(LogEventResponse response)
        {
            object name, score;
            if (eventKey == "SUBMIT_SCORE" && attributes.TryGetValue("NAME", out name) && attributes.TryGetValue("SCORE", out score))
                Backend.Submit((string)name, (long)score);
        }
    }
}
