// Stand-in for ImageGear's core SDK (not served by any registry): geometry, colours, errors,
// orientation and the licence check, written from what parts 002 and 037 call.
using System;

namespace ImageGear.Core
{
    /// <summary>A point in image or screen pixels.</summary>
    public struct ImGearPoint
    {
        public int X;
        public int Y;

        public ImGearPoint(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A rectangle with inclusive edges: Right = Left + width - 1.</summary>
    public struct ImGearRectangle
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public ImGearRectangle(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Right = left + width - 1;
            Bottom = top + height - 1;
        }

        public bool Intersect(ImGearRectangle other)
        {
            return Left <= other.Right && other.Left <= Right && Top <= other.Bottom && other.Top <= Bottom;
        }
    }

    public struct ImGearSize
    {
        public int cX;
        public int cY;
    }

    public struct ImGearRGBQuad
    {
        private readonly int red;
        private readonly int green;
        private readonly int blue;

        public ImGearRGBQuad(int red, int green, int blue)
        {
            this.red = red;
            this.green = green;
            this.blue = blue;
        }

        internal System.Drawing.Color ToColor(int alpha)
        {
            return System.Drawing.Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), red & 255, green & 255, blue & 255);
        }
    }

    public enum ImGearErrorCodes
    {
        ERR_FileDoesntExist = 1,
        ERR_InvalidFormat = 2,
        ERROR_COLOR_PROFILE_ERROR = 3,
        /// <summary>The stand-in has no codec for this format (PDF, JPEG 2000, camera raw, ART data).</summary>
        FormatNotSupported = 4,
        /// <summary>The licence check refused the key.</summary>
        LicenseRefused = 5,
        FileAlreadyExists = 14
    }

    public class ImGearException : Exception
    {
        public ImGearException(ImGearErrorCodes errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public ImGearErrorCodes ErrorCode { get; private set; }

        public static void ThrowError(ImGearErrorCodes errorCode, string message)
        {
            throw new ImGearException(errorCode, message);
        }
    }

    /// <summary>
    /// The licence check stays in force: this stand-in has no licence to give, so every key is refused.
    /// Nothing else in the stand-in depends on a licence.
    /// </summary>
    public static class ImGearLicense
    {
        private static string solutionName;

        public static void SetSolutionName(string name)
        {
            solutionName = name;
        }

        public static void SetSolutionKey(int key1, int key2, int key3, int key4)
        {
            Refuse("solution key");
        }

        public static void SetOEMLicenseKey(string key)
        {
            Refuse("OEM licence key");
        }

        private static void Refuse(string what)
        {
            ImGearException.ThrowError(ImGearErrorCodes.LicenseRefused,
                string.Format("The {0} for solution '{1}' is refused: the ImageGear stand-in accepts no licence key.", what, solutionName));
        }
    }

    /// <summary>The eight TIFF orientations, numbered as in the TIFF Orientation tag.</summary>
    public enum ImGearOrientationModes
    {
        ORIENT_TOP_LEFT = 1,
        ORIENT_TOP_RIGHT = 2,
        ORIENT_BOTTOM_RIGHT = 3,
        ORIENT_BOTTOM_LEFT = 4,
        ORIENT_LEFT_TOP = 5,
        ORIENT_RIGHT_TOP = 6,
        ORIENT_RIGHT_BOTTOM = 7,
        ORIENT_LEFT_BOTTOM = 8
    }

    public class ImGearOrientation
    {
        // x' = a x + b y, y' = c x + d y for each mode, in enum order.
        private static readonly int[][] matrices =
        {
            new[] { 1, 0, 0, 1 }, new[] { -1, 0, 0, 1 }, new[] { -1, 0, 0, -1 }, new[] { 1, 0, 0, -1 },
            new[] { 0, 1, 1, 0 }, new[] { 0, -1, 1, 0 }, new[] { 0, -1, -1, 0 }, new[] { 0, 1, -1, 0 }
        };

        public ImGearOrientation(ImGearOrientationModes value)
        {
            Value = value;
        }

        public ImGearOrientationModes Value { get; set; }

        /// <summary>The orientation that applies <paramref name="first"/> and then <paramref name="second"/>.</summary>
        public static ImGearOrientation Combine(ImGearOrientation first, ImGearOrientation second)
        {
            int[] a = matrices[(int)first.Value - 1];
            int[] b = matrices[(int)second.Value - 1];
            int[] m = { b[0] * a[0] + b[1] * a[2], b[0] * a[1] + b[1] * a[3], b[2] * a[0] + b[3] * a[2], b[2] * a[1] + b[3] * a[3] };
            for (int i = 0; i < matrices.Length; i++)
            {
                if (matrices[i][0] == m[0] && matrices[i][1] == m[1] && matrices[i][2] == m[2] && matrices[i][3] == m[3])
                    return new ImGearOrientation((ImGearOrientationModes)(i + 1));
            }
            return new ImGearOrientation(ImGearOrientationModes.ORIENT_TOP_LEFT);
        }
    }
}

namespace ImageGear.Utilities
{
    public enum ImGearScrollBarType
    {
        Horizontal,
        Vertical
    }
}
