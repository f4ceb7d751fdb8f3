// Stand-in for UnityEngine.Texture2D: a picture made from the bytes of an image file (friends' avatars).
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        // Keeps the bytes; the picture is not decoded (missing art is a blank placeholder). False for no bytes.
        public bool LoadImage(byte[] data)
        {
            mData = data;
            return data != null && data.Length > 0;
        }

        byte[] mData;
    }
}
