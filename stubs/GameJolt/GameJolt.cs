// Stand-in for the GameJolt API and its UI (GameJolt.API, GameJolt.UI): plain stand-in; scores kept in memory, no user ever signs in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameJolt.API.Core
{
    public class MonoSingleton<T> where T : MonoSingleton<T>, new()
    {
        public static T Instance { get; } = new T();
    }
}

namespace GameJolt.API.Objects
{
    public sealed class Score
    {
        public int Value;
        public string PlayerName;
    }

    public sealed class User
    {
        public bool IsAuthenticated { get { return false; } }

        public void SignOut() { }
    }
}

namespace GameJolt.API
{
    using GameJolt.API.Objects;

    public sealed class Manager : Core.MonoSingleton<Manager>
    {
        /// <summary>Always null: sign-in never succeeds here.</summary>
        public User CurrentUser { get { return null; } }
    }

    public static class Scores
    {
        /// <summary>The game's primary table, asked for with table id 0.</summary>
        public const int PrimaryTable = 290481;

        static readonly List<(int table, Score score)> stored = new List<(int, Score)>();

        /// <summary>Adds a score for the signed-in user; nobody is signed in, so it fails.</summary>
        public static void Add(int value, string text, int tableID, string extraData, Action<bool> callback) { callback(false); }

        /// <summary>Adds a guest's score; an empty guest name fails.</summary>
        public static void Add(int value, string text, string guestName, int tableID = 0, string extraData = "", Action<bool> callback = null)
        {
            bool success = !string.IsNullOrEmpty(guestName);
            if (success) stored.Add((tableID == 0 ? PrimaryTable : tableID, new Score { Value = value, PlayerName = guestName }));
            callback?.Invoke(success);
        }

        /// <summary>Hands the callback the table's scores, best (or with ascending, lowest) first, at most limit of them.</summary>
        public static void Get(Action<Score[]> callback, int table, int limit, bool ascending)
        {
            callback(Table(table, ascending).Take(limit).ToArray());
        }

        /// <summary>Host: forgets every stored score.</summary>
        public static void Clear() { stored.Clear(); }

        internal static IEnumerable<Score> Table(int table, bool ascending)
        {
            var scores = stored.Where(s => s.table == (table == 0 ? PrimaryTable : table)).Select(s => s.score);
            return ascending ? scores.OrderBy(s => s.Value) : scores.OrderByDescending(s => s.Value);
        }
    }
}

namespace GameJolt.UI
{
    using GameJolt.API;
    using GameJolt.API.Objects;

    public sealed class Manager : API.Core.MonoSingleton<Manager>
    {
        /// <summary>Nobody can sign in here: it always ends as "failed or dismissed", the user never fetched.</summary>
        public void ShowSignIn(Action<bool> signedInCallback, Action<bool> userFetchedCallback)
        {
            Console.Out.WriteLine("[gamejolt] sign-in window: no user signed in");
            signedInCallback(false);
        }

        /// <summary>Shows the primary table: one line per score, best first.</summary>
        public void ShowLeaderboards()
        {
            Score[] scores = Scores.Table(0, false).ToArray();
            Console.Out.WriteLine("[leaderboard] table " + Scores.PrimaryTable + ", " + scores.Length + " score(s)");
            foreach (Score score in scores) Console.Out.WriteLine(score.PlayerName + " - " + score.Value);
        }
    }
}
