// Stand-in for Android.Graphics (Mono.Android): the ARGB colour value.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }
        public byte R => (byte)(Argb >> 16);
        public byte G => (byte)(Argb >> 8);
        public byte B => (byte)Argb;

        public static Color Rgb(int red, int green, int blue) => new Color(unchecked((int)0xFF000000) | (red & 0xFF) << 16 | (green & 0xFF) << 8 | (blue & 0xFF));

        public override string ToString() => "#" + ((uint)Argb).ToString("X8");
    }
}

namespace Android.Graphics.Drawables
{
    // Imported by the head's MainActivity; none of its members are called.
    public class Drawable : Java.Lang.Object
    {
    }
}
