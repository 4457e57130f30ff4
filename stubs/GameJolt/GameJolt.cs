// Stand-in for the GameJolt API and its UI (GameJolt.API, GameJolt.UI): plain stand-in; scores kept in memory, no user ever signs in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameJolt.API.Core
{
    /// <summary>One shared instance per type, made on first use.</summary>
    public class MonoSingleton<T> where T : MonoSingleton<T>, new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new T();
                }
                return instance;
            }
        }
    }
}

namespace GameJolt.API.Objects
{
    public sealed class Score
    {
        public int Value { get; set; }

        public string Text { get; set; }

        public string Extra { get; set; }

        public string PlayerName { get; set; }
    }

    public sealed class User
    {
        public bool IsAuthenticated { get; private set; }

        public void SignOut()
        {
            IsAuthenticated = false;
        }
    }
}

namespace GameJolt.API
{
    using GameJolt.API.Objects;

    public sealed class Manager : Core.MonoSingleton<Manager>
    {
        /// <summary>The signed-in user: always null, since sign-in never succeeds here.</summary>
        public User CurrentUser
        {
            get { return null; }
        }
    }

    public static class Scores
    {
        /// <summary>The game's primary table: the one asked for with table id 0.</summary>
        public const int PrimaryTable = 290481;

        private static readonly List<KeyValuePair<int, Score>> stored = new List<KeyValuePair<int, Score>>();

        /// <summary>Adds a score for the signed-in user. No user is ever signed in, so it fails.</summary>
        public static void Add(int value, string text, int tableID = 0, string extraData = "", Action<bool> callback = null)
        {
            if (callback != null)
            {
                callback(false);
            }
        }

        /// <summary>Adds a guest's score to the table (0: the primary table). An empty guest name fails.</summary>
        public static void Add(int value, string text, string guestName, int tableID = 0, string extraData = "", Action<bool> callback = null)
        {
            bool success = !string.IsNullOrEmpty(guestName);
            if (success)
            {
                Score score = new Score { Value = value, Text = text, Extra = extraData, PlayerName = guestName };
                stored.Add(new KeyValuePair<int, Score>(tableID == 0 ? PrimaryTable : tableID, score));
            }
            if (callback != null)
            {
                callback(success);
            }
        }

        /// <summary>Hands the callback the table's scores (0: the primary table), best first
        /// (lowest first when ascending), at most limit of them.</summary>
        public static void Get(Action<Score[]> callback, int table = 0, int limit = 10, bool ascending = false)
        {
            Score[] scores = Table(table, ascending);
            if (limit >= 0 && scores.Length > limit)
            {
                Array.Resize(ref scores, limit);
            }
            if (callback != null)
            {
                callback(scores);
            }
        }

        /// <summary>Host: forgets every stored score.</summary>
        public static void Clear()
        {
            stored.Clear();
        }

        internal static Score[] Table(int table, bool ascending)
        {
            int id = table == 0 ? PrimaryTable : table;
            List<Score> scores = new List<Score>();
            foreach (KeyValuePair<int, Score> entry in stored)
            {
                if (entry.Key == id)
                {
                    scores.Add(entry.Value);
                }
            }
            // OrderBy is stable: equal values keep the order they were added in.
            return ascending
                ? scores.OrderBy(s => s.Value).ToArray()
                : scores.OrderByDescending(s => s.Value).ToArray();
        }
    }
}

namespace GameJolt.UI
{
    using GameJolt.API;
    using GameJolt.API.Objects;

    public sealed class Manager : API.Core.MonoSingleton<Manager>
    {
        /// <summary>Opens the sign-in window. Nobody can sign in here, so it always ends as
        /// "failed or dismissed": signedInCallback(false); the user is never fetched.</summary>
        public void ShowSignIn(Action<bool> signedInCallback = null, Action<bool> userFetchedCallback = null)
        {
            Console.Out.WriteLine("[gamejolt] sign-in window: no user signed in");
            if (signedInCallback != null)
            {
                signedInCallback(false);
            }
        }

        /// <summary>Shows the primary table: one line per score, best first.</summary>
        public void ShowLeaderboards()
        {
            Score[] scores = Scores.Table(0, false);
            Console.Out.WriteLine("[leaderboard] table " + Scores.PrimaryTable + ", " + scores.Length + " score(s)");
            foreach (Score score in scores)
            {
                Console.Out.WriteLine(score.PlayerName + " - " + score.Value);
            }
        }
    }
}
