using Rg.Forms.Enumerables.Device;

namespace Rg.Forms.Extensions.Device
{
    public static class OrientationExtensions
    {
        /// <summary>
        /// True when the request allows portrait or reverse portrait.
        /// </summary>
        public static bool HasPortrait(this RequestScreenOrientation orientation)
        {
            return (orientation & RequestScreenOrientation.UserPortrait) != 0;
        }

        /// <summary>
        /// True when the device lies flat, face up or face down.
        /// </summary>
        public static bool IsFace(this DeviceOrientation orientation)
        {
            return orientation == DeviceOrientation.FaceUp || orientation == DeviceOrientation.FaceDown;
        }
    }
}
