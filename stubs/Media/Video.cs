// Stand-in for the Xbox 360 media library and player: a video asset type (the game only names it; no video is ever loaded or played).
namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video()
        {
        }
    }
}
