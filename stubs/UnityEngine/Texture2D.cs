// Stand-in for UnityEngine.Texture2D, loaded from the bytes of an image file (friends' avatars).
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }

        // The picture is not decoded (missing art is a blank placeholder). False for no bytes.
        public bool LoadImage(byte[] data)
        {
            return data != null && data.Length > 0;
        }
    }
}
