// Stand-in for the Xbox 360 media library and player: the states of MediaPlayer (and of the VideoPlayer stand-in).
namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped,
        Playing,
        Paused
    }
}
