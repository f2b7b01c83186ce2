// Stand-in for the Xbox LIVE sign-in service: the local gamers signed in on each pad.
// A gamer is signed in only through Guide.ShowSignIn; nothing is read from or sent to a LIVE server.
using System.IO;

namespace Microsoft.Xna.Framework.GamerServices
{
    #region Gamer

    /// <summary>
    /// A gamer: the signed-in gamers, one place per controller.
    /// </summary>
    public abstract class Gamer
    {
        static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection();

        /// <summary>
        /// The gamers signed in on this machine, by controller (null where nobody is).
        /// </summary>
        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }

        /// <summary>
        /// The gamer's name.
        /// </summary>
        public string Gamertag { get; protected set; }
    }

    /// <summary>
    /// The signed-in gamers, looked up by controller.
    /// </summary>
    public class SignedInGamerCollection
    {
        internal readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index]
        {
            get { return gamers[(int)index]; }
        }
    }

    /// <summary>
    /// A gamer signed in on one of this machine's controllers.
    /// </summary>
    public class SignedInGamer : Gamer
    {
        readonly GamerPresence presence = new GamerPresence();

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex)
        {
            Gamertag = gamertag;
            PlayerIndex = playerIndex;
        }

        /// <summary>
        /// The controller the gamer signed in on.
        /// </summary>
        public PlayerIndex PlayerIndex { get; private set; }

        /// <summary>
        /// What the gamer is shown doing to friends.
        /// </summary>
        public GamerPresence Presence
        {
            get { return presence; }
        }

        /// <summary>
        /// The gamer's profile (the gamer picture).
        /// </summary>
        public GamerProfile GetProfile()
        {
            return new GamerProfile();
        }
    }

    #endregion

    #region Presence and profile

    /// <summary>
    /// The presence a gamer shows.
    /// </summary>
    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
    }

    /// <summary>
    /// The presence modes that the game sets.
    /// </summary>
    public enum GamerPresenceMode
    {
        None,
        AtMenu,
        InCombat,
        Paused,
        WaitingInLobby,
        WatchingCredits,
        WatchingCutscene,
    }

    /// <summary>
    /// A gamer's profile: here only the gamer picture, a blank 64x64 placeholder.
    /// </summary>
    public class GamerProfile
    {
        const int PictureSize = 64;

        /// <summary>
        /// The gamer picture as an image file (a plain grey 24-bit BMP).
        /// </summary>
        public Stream GetGamerPicture()
        {
            int rowSize = PictureSize * 3;
            int pixelBytes = rowSize * PictureSize;
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + pixelBytes);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(PictureSize);
            writer.Write(PictureSize);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(0);
            writer.Write(pixelBytes);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            for (int i = 0; i < pixelBytes; i++)
            {
                writer.Write((byte)128);
            }
            writer.Flush();
            stream.Position = 0;
            return stream;
        }
    }

    #endregion
}
