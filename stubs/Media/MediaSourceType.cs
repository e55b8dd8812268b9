// Stand-in for the Xbox 360 media library and player: the kinds of media source (only LocalDevice is ever listed here).
namespace Microsoft.Xna.Framework.Media
{
    public enum MediaSourceType
    {
        LocalDevice,
        WindowsMediaConnect
    }
}
