// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices, which MonoGame lacks. Sign-in and
// store services are not rebuilt: a local profile is signed in, the storage selector completes
// at once, nothing is bought and the game stays in trial (IsTrialMode is true unless a test sets it).
using System;
using System.Threading;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get { return true; } }
    }

    /// <summary>A signed-in profile.</summary>
    public class SignedInGamer
    {
        private GamerPrivileges _privileges = new GamerPrivileges();

        public GamerPrivileges Privileges { get { return _privileges; } }
    }

    /// <summary>The signed-in profiles, by pad: the local profile on whichever pad asks.</summary>
    public class SignedInGamerCollection
    {
        private SignedInGamer _local = new SignedInGamer();

        public SignedInGamer this[PlayerIndex index]
        {
            get { return _local; }
        }
    }

    public static class Gamer
    {
        private static SignedInGamerCollection _signedInGamers = new SignedInGamerCollection();

        public static SignedInGamerCollection SignedInGamers { get { return _signedInGamers; } }
    }

    /// <summary>A finished operation.</summary>
    internal class CompletedResult : IAsyncResult
    {
        private ManualResetEvent _event = new ManualResetEvent(true);

        public CompletedResult(object state)
        {
            AsyncState = state;
        }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _event; } }
        public bool CompletedSynchronously { get { return true; } }
        public bool IsCompleted { get { return true; } }
    }

    /// <summary>The system guide: never shown; trial until a test says otherwise.</summary>
    public static class Guide
    {
        private static bool _isTrialMode = true;

        public static bool IsVisible { get { return false; } }

        public static bool IsTrialMode { get { return _isTrialMode; } }

        /// <summary>For tests only: nothing in the game or the stand-ins calls this.</summary>
        public static void SetTrialModeForTest(bool trial)
        {
            _isTrialMode = trial;
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(state);
            if (callback != null)
            {
                callback(result);
            }
            return result;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return new StorageDevice();
        }
    }
}
