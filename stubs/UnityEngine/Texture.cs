// Plain stand-in for Unity's Texture, Texture2D and Sprite: a texture knows its PNG's size and gives its bytes back.

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Unlike Unity, which decodes PNG or JPG pixels, this reads only a PNG header's size and
        /// keeps the bytes; JPG gives false.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[12] != 'I' || data[15] != 'R')
            {
                return false;
            }
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            png = data;
            return true;
        }

        public byte[] EncodeToPNG()
        {
            return png;
        }

        private static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }
}
