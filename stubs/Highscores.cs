// Stands in for the Highscores component that shared scores over Xbox LIVE. There is no LIVE here, so the
// "global" table holds the scores set on this machine, kept in a file in the component's storage container.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Highscores
{
    public struct Highscore
    {
        public string Gamer;
        public int Score;
    }

    public class HighscoreComponent : GameComponent
    {
        /// <summary>
        /// The component created last.
        /// </summary>
        public static HighscoreComponent Global;

        public StorageDevice storage_;
        /// <summary>
        /// Set once storage_ may be used.
        /// </summary>
        public bool GoodToGetStorage;
        /// <summary>
        /// Set to have the next GetHighscores read the table from storage again.
        /// </summary>
        public bool userWantsToLoad_;

        readonly string name_;
        readonly List<Highscore> scores_ = new List<Highscore>();

        public HighscoreComponent(Game game, StorageDevice storage, string name)
            : base(game)
        {
            storage_ = storage;
            name_ = name;
            Global = this;
        }

        /// <summary>
        /// Adds a score under the player's gamertag ("Guest" when nobody is signed in on that pad) and saves
        /// the table. The message is not kept.
        /// </summary>
        public void SetNewScore(PlayerIndex player, int score, string message)
        {
            SignedInGamer gamer = Gamer.SignedInGamers.FirstOrDefault(g => g.PlayerIndex == player);
            lock (scores_)
            {
                Load();
                int at = scores_.FindIndex(s => s.Score < score);
                scores_.Insert(at < 0 ? scores_.Count : at, new Highscore { Gamer = gamer != null ? gamer.Gamertag : "Guest", Score = score });
                if (CanUseStorage())
                    File.WriteAllLines(FilePath(), scores_.Select(s => s.Score + "\t" + s.Gamer));
            }
        }

        /// <summary>
        /// Copies the best scores, best first, into highscores and returns how many were copied.
        /// </summary>
        public int GetHighscores(Highscore[] highscores)
        {
            lock (scores_)
            {
                if (userWantsToLoad_)
                {
                    Load();
                    userWantsToLoad_ = false;
                }
                int count = Math.Min(highscores.Length, scores_.Count);
                scores_.CopyTo(0, highscores, 0, count);
                return count;
            }
        }

        bool CanUseStorage()
        {
            return GoodToGetStorage && storage_ != null && storage_.IsConnected;
        }

        string FilePath()
        {
            using (StorageContainer container = storage_.OpenContainer(name_))
                return Path.Combine(container.Path, "Highscores.txt");
        }

        void Load()
        {
            if (!CanUseStorage() || !File.Exists(FilePath()))
                return;
            scores_.Clear();
            foreach (string line in File.ReadAllLines(FilePath()))
            {
                string[] fields = line.Split('\t', 2);
                scores_.Add(new Highscore { Score = int.Parse(fields[0]), Gamer = fields[1] });
            }
        }
    }
}
