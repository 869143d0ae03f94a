// Stands in for XNA's Microsoft.Xna.Framework.GamerServices (Xbox LIVE sign-in, Guide and marketplace),
// which MonoGame lacks. Nobody signs in, the game stays a trial, and the storage selector picks the one local device.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        /// <summary>
        /// True: the game is unpaid. Only a test's own call may set it otherwise.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// No Guide overlay exists here, so it is never on screen.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// There is only one device, so the selection completes at once: the callback runs before this returns.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            TaskCompletionSource<StorageDevice> selection = new TaskCompletionSource<StorageDevice>(state);
            selection.SetResult(new StorageDevice());
            if (callback != null)
                callback(selection.Task);
            return selection.Task;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return ((Task<StorageDevice>)result).Result;
        }

        /// <summary>
        /// There is no marketplace: nothing is bought and the game stays a trial.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class Gamer
    {
        /// <summary>
        /// Empty: there is no sign-in here, so the game's "Guest" fallbacks apply.
        /// </summary>
        public static IReadOnlyList<SignedInGamer> SignedInGamers { get; } = Array.Empty<SignedInGamer>();

        public string Gamertag { get; }
    }

    public class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; }

        public bool IsSignedInToLive
        {
            get { return false; }
        }
    }
}
