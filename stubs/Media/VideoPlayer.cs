// Stand-in for the Xbox 360 media library and player: no video plays here, so the video player stays Stopped and has no frame.
namespace Microsoft.Xna.Framework.Media
{
    public sealed class VideoPlayer
    {
        public MediaState State
        {
            get { return MediaState.Stopped; }
        }

        /// <summary>Always null: there is never a video frame.</summary>
        public Microsoft.Xna.Framework.Graphics.Texture2D GetTexture()
        {
            return null;
        }
    }
}
