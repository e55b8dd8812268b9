// Stand-in for the Xbox 360 GamerServices (Xbox LIVE sign-in, Guide, Marketplace) that MonoGame lacks.
// One local gamer is signed in on PlayerIndex.One when the GamerServicesComponent starts; the gamertag comes
// from the environment variable GRAVITY_GAMERTAG (default: the OS user name). The gamer picture is a blank
// white texture, there are no friends, messages are not sent and the Marketplace sells nothing: the game
// stays in trial mode (Guide.IsTrialMode answers Guide.SimulateTrialMode, which defaults to true).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>The Xbox Guide: trial state, Marketplace, messages and the storage device selector.</summary>
    public static class Guide
    {
        private static bool ms_bSimulateTrialMode = true;

        /// <summary>True while the game is unpaid. It answers SimulateTrialMode (true unless a test sets it).</summary>
        public static bool IsTrialMode
        {
            get { return ms_bSimulateTrialMode; }
        }

        /// <summary>The trial state IsTrialMode answers; true by default. Only tests set it.</summary>
        public static bool SimulateTrialMode
        {
            get { return ms_bSimulateTrialMode; }
            set { ms_bSimulateTrialMode = value; }
        }

        /// <summary>The Guide overlay never opens here.</summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>Opens nothing and buys nothing: trial mode stays in force.</summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
        }

        /// <summary>Sends nothing.</summary>
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients)
        {
        }

        /// <summary>Chooses the one storage device of this machine at once; the callback runs before this returns.</summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(AsyncCallback callback, object state)
        {
            CompletedResult oResult = new CompletedResult(state, new StorageDevice());
            if (callback != null)
            {
                callback(oResult);
            }
            return oResult;
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult result)
        {
            return (StorageDevice)CompletedResult.GetValue(result);
        }
    }

    /// <summary>A gamer: a name and a profile.</summary>
    public abstract class Gamer
    {
        private static readonly SignedInGamerCollection ms_oSignedInGamers = new SignedInGamerCollection();

        private readonly string m_szGamertag;
        internal Game m_oGame;
        private GamerProfile m_oProfile;

        internal Gamer(string szGamertag, Game oGame)
        {
            m_szGamertag = szGamertag;
            m_oGame = oGame;
        }

        /// <summary>The gamers signed in on this machine (here at most one, on PlayerIndex.One).</summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return ms_oSignedInGamers; }
        }

        public string Gamertag
        {
            get { return m_szGamertag; }
        }

        /// <summary>Reads the profile at once; the callback runs before this returns.</summary>
        public IAsyncResult BeginGetProfile(AsyncCallback callback, object state)
        {
            if (m_oProfile == null)
            {
                m_oProfile = new GamerProfile(m_oGame);
            }
            CompletedResult oResult = new CompletedResult(state, m_oProfile);
            if (callback != null)
            {
                callback(oResult);
            }
            return oResult;
        }

        public GamerProfile EndGetProfile(IAsyncResult result)
        {
            return (GamerProfile)CompletedResult.GetValue(result);
        }
    }

    /// <summary>A gamer signed in on this machine.</summary>
    public class SignedInGamer : Gamer
    {
        private readonly PlayerIndex m_ePlayerIndex;
        private readonly GamerPrivileges m_oPrivileges = new GamerPrivileges();
        private readonly FriendCollection m_oFriends = new FriendCollection();

        internal SignedInGamer(string szGamertag, PlayerIndex ePlayerIndex, Game oGame)
            : base(szGamertag, oGame)
        {
            m_ePlayerIndex = ePlayerIndex;
        }

        public static event EventHandler<SignedInEventArgs> SignedIn;
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex
        {
            get { return m_ePlayerIndex; }
        }

        public GamerPrivileges Privileges
        {
            get { return m_oPrivileges; }
        }

        /// <summary>No friends: always an empty collection.</summary>
        public FriendCollection GetFriends()
        {
            return m_oFriends;
        }

        internal static void RaiseSignedIn(SignedInGamer oGamer)
        {
            EventHandler<SignedInEventArgs> oHandler = SignedIn;
            if (oHandler != null)
            {
                oHandler(null, new SignedInEventArgs(oGamer));
            }
        }
    }

    /// <summary>A friend of a signed-in gamer (there are none here).</summary>
    public sealed class FriendGamer : Gamer
    {
        private FriendGamer(string szGamertag)
            : base(szGamertag, null)
        {
        }
    }

    /// <summary>What a signed-in gamer may do.</summary>
    public sealed class GamerPrivileges
    {
        internal GamerPrivileges()
        {
        }

        /// <summary>True: the purchase prompt opens (ShowMarketplace still buys nothing).</summary>
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    /// <summary>A gamer's profile: only the picture, a blank white texture.</summary>
    public sealed class GamerProfile
    {
        private const int PICTURE_SIZE = 64;

        private readonly Game m_oGame;
        private Texture2D m_oGamerPicture;

        internal GamerProfile(Game oGame)
        {
            m_oGame = oGame;
        }

        /// <summary>A small white texture on the game's GraphicsDevice (null while there is no device).</summary>
        public Texture2D GamerPicture
        {
            get
            {
                if (m_oGamerPicture == null || m_oGamerPicture.IsDisposed)
                {
                    m_oGamerPicture = null;
                    IGraphicsDeviceService oService = null;
                    if (m_oGame != null)
                    {
                        oService = m_oGame.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                    }
                    if (oService != null && oService.GraphicsDevice != null)
                    {
                        Color[] aoPixels = new Color[PICTURE_SIZE * PICTURE_SIZE];
                        for (int i = 0; i < aoPixels.Length; i++)
                        {
                            aoPixels[i] = Color.White;
                        }
                        m_oGamerPicture = new Texture2D(oService.GraphicsDevice, PICTURE_SIZE, PICTURE_SIZE);
                        m_oGamerPicture.SetData(aoPixels);
                    }
                }
                return m_oGamerPicture;
            }
        }
    }

    /// <summary>A read-only list of gamers.</summary>
    public class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal readonly List<T> m_oList;

        internal GamerCollection(List<T> oList)
            : base(oList)
        {
            m_oList = oList;
        }
    }

    /// <summary>The signed-in gamers, by position (int) or by controller (PlayerIndex).</summary>
    public sealed class SignedInGamerCollection : GamerCollection<SignedInGamer>
    {
        internal SignedInGamerCollection()
            : base(new List<SignedInGamer>())
        {
        }

        /// <summary>The gamer signed in on that controller, or null.</summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer oGamer in m_oList)
                {
                    if (oGamer.PlayerIndex == index)
                    {
                        return oGamer;
                    }
                }
                return null;
            }
        }
    }

    /// <summary>A gamer's friends (always empty here).</summary>
    public sealed class FriendCollection : GamerCollection<FriendGamer>
    {
        internal FriendCollection()
            : base(new List<FriendGamer>())
        {
        }
    }

    public class SignedInEventArgs : EventArgs
    {
        private readonly SignedInGamer m_oGamer;

        public SignedInEventArgs(SignedInGamer gamer)
        {
            m_oGamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return m_oGamer; }
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        private readonly SignedInGamer m_oGamer;

        public SignedOutEventArgs(SignedInGamer gamer)
        {
            m_oGamer = gamer;
        }

        public SignedInGamer Gamer
        {
            get { return m_oGamer; }
        }
    }

    /// <summary>
    /// Starts the gamer services: when it starts (Initialize, or else its first Update) one local gamer is
    /// signed in on PlayerIndex.One and SignedInGamer.SignedIn is raised.
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        private const string GAMERTAG_SETTING = "GRAVITY_GAMERTAG";

        private bool m_bStarted = false;
        private SignedInGamer m_oSignedInGamer = null;

        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Start();
        }

        public override void Update(GameTime gameTime)
        {
            Start();
            base.Update(gameTime);
        }

        private void Start()
        {
            if (m_bStarted)
            {
                return;
            }
            m_bStarted = true;

            // Only one gamer may hold a controller: a second component signs in nobody.
            if (Gamer.SignedInGamers[PlayerIndex.One] != null)
            {
                return;
            }
            m_oSignedInGamer = new SignedInGamer(ReadGamertag(), PlayerIndex.One, Game);
            Gamer.SignedInGamers.m_oList.Add(m_oSignedInGamer);
            SignedInGamer.RaiseSignedIn(m_oSignedInGamer);
        }

        private static string ReadGamertag()
        {
            string szGamertag = Environment.GetEnvironmentVariable(GAMERTAG_SETTING);
            if (string.IsNullOrWhiteSpace(szGamertag))
            {
                szGamertag = Environment.UserName;
            }
            if (string.IsNullOrWhiteSpace(szGamertag))
            {
                szGamertag = "Player 1";
            }
            return szGamertag.Trim();
        }
    }

    /// <summary>An asynchronous call that completed at once, carrying its value.</summary>
    internal sealed class CompletedResult : IAsyncResult
    {
        private readonly object m_oState;
        private readonly object m_oValue;
        private ManualResetEvent m_oWaitHandle;

        internal CompletedResult(object oState, object oValue)
        {
            m_oState = oState;
            m_oValue = oValue;
        }

        public object AsyncState
        {
            get { return m_oState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (m_oWaitHandle == null)
                {
                    m_oWaitHandle = new ManualResetEvent(true);
                }
                return m_oWaitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }

        internal static object GetValue(IAsyncResult oResult)
        {
            CompletedResult oCompleted = oResult as CompletedResult;
            if (oCompleted == null)
            {
                throw new ArgumentException("The IAsyncResult does not come from this call.", "result");
            }
            return oCompleted.m_oValue;
        }
    }
}
