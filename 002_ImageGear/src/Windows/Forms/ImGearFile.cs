using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	/// <summary>An ImGearFile class is a base type for various root dialog boxes in ImageGear's 
	/// standard user-interfaces. An ImGearFile object contains a path pointing to the file.
	/// <see cref="ImageGear.Windows.Forms.ImGearOpenFile">ImGearOpenFile</see>
	/// derives directly from this type</summary>
	public class ImGearFile
	{
		/// <summary>File name.</summary>
		public string Path;

		/// <summary>Creates ImGearFile object.</summary>
		/// <param name="path">File name.</param>
		protected ImGearFile(string path)
		{
			// Stored as given, with no check for null or whether the file exists; only derived
			// types can call this constructor.
			Path = path;
		}
	}
}
