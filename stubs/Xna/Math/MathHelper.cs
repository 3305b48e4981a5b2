// Stand-in for XNA 1.0's Microsoft.Xna.Framework.MathHelper (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
        public const float TwoPi = (float)(System.Math.PI * 2.0);
        public const float PiOver2 = (float)(System.Math.PI / 2.0);
        public const float PiOver4 = (float)(System.Math.PI / 4.0);

        public static float Lerp(float value1, float value2, float amount) => value1 + (value2 - value1) * amount;

        public static float ToRadians(float degrees) => degrees * (Pi / 180f);
    }
}
