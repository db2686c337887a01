/*
 * Plays a sound file by handing its name to the Windows multimedia PlaySound function.
 */
using System.Runtime.InteropServices;

namespace ImageGear.ART.Forms
{
	internal class Sound
	{
        [DllImport("winmm.dll")] static extern int PlaySound(string FileName, int Handle, int Mode);
		public static void Play(string FileName)
		{
			PlaySound(FileName, 0, 0x00020000);
		}
	}
}
