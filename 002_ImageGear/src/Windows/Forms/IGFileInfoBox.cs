/*
 * Shows a read-only summary of one image file in a fixed dialog: its path, size, detected format
 * and page count, and then details and a thumbnail for the page picked in the drop-down. The
 * constructor reads the whole-file facts and fills the page list; selecting index 0 there raises
 * SelectedIndexChanged, which runs UpdatePageInfo for the first page. Each page selection reopens
 * the file from the path shown in the filePath box and loads only that page. currPageNumber is
 * shared between selections so that a page already shown is not loaded again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	internal class IGFileInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.ComboBox pageNumbers;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label filePathHead;
		private System.Windows.Forms.Label fileFormatHead;
		private System.Windows.Forms.TextBox fileFormat;
		private System.Windows.Forms.Label pageCountHead;
		private System.Windows.Forms.TextBox pageCount;
		private System.Windows.Forms.TextBox fileSize;
		private System.Windows.Forms.Label fileSizeHead;
		private System.Windows.Forms.GroupBox pageBox;
		private System.Windows.Forms.Label pageSizeHead;
		private System.Windows.Forms.Label pageBitDepthHead;
		private System.Windows.Forms.Label pageResolutionHead;
		private System.Windows.Forms.TextBox pageBitDepth;
		private System.Windows.Forms.TextBox pageSize;
		private System.Windows.Forms.TextBox pageResolution;
		private System.Windows.Forms.PictureBox pagePreviewBox;
		private System.Windows.Forms.TextBox pageColorSpace;
		private System.Windows.Forms.Label pageSpaceHead;
		private System.Windows.Forms.TextBox pageChannelDepths;
		private System.Windows.Forms.Label pageChannelDepthsHead;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pageCompression;
        private Label label3;
        private TextBox pageResolutionCount;

		/// <summary>
		/// Index of the page currently displayed; -1 means none yet, so the first selection always
		/// loads. It is set only after a page loads fully.
		/// </summary>
		int currPageNumber = -1;

		public IGFileInfoBox(string filePath)
		{
			InitializeComponent();

			// This check sits outside the try below, so whatever ThrowError raises here reaches
			// the caller instead of the "Unknown" fallback.
			if(!File.Exists(filePath))
				ImGearException.ThrowError(ImGearErrorCodes.ERR_FileDoesntExist, string.Format("Path '{0}' doesn't exists.", filePath));

			this.filePath.Text = filePath;
			try
			{
				using(FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// Bytes shown in kilobytes with one decimal, e.g. 1536 bytes gives "1.5 Kb".
					fileSize.Text = string.Format("{0:F1} Kb", file.Length/1024.0);

					IImGearFormat format = ImGearFileFormats.Detect(file);
					if(format.ID == ImGearFormats.UNKNOWN)
						ImGearException.ThrowError(ImGearErrorCodes.ERR_InvalidFormat, "Failed to detect file format.");
					fileFormat.Text = format.FullName;

					int num = ImGearFileFormats.GetPageCount(file, format.ID);
					pageCount.Text = num.ToString();
					// Page numbers 0 to num-1 go into the list; UpdatePageInfo parses the selected
					// item back to an int.
					for(int i = 0; i < num; i++)
						this.pageNumbers.Items.Add(i);
				}
				// Done after the stream is closed because the resulting UpdatePageInfo opens its
				// own stream. With zero pages, index 0 is out of range and control lands in the
				// catch below.
				this.pageNumbers.SelectedIndex = 0;
			}
			catch
			{
				fileFormat.Text = "Unknown";
				pageBox.Enabled = false;
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.close = new System.Windows.Forms.Button();
			this.pageNumbers = new System.Windows.Forms.ComboBox();
			this.filePath = new System.Windows.Forms.TextBox();
			this.filePathHead = new System.Windows.Forms.Label();
			this.fileFormatHead = new System.Windows.Forms.Label();
			this.fileFormat = new System.Windows.Forms.TextBox();
			this.pageCountHead = new System.Windows.Forms.Label();
			this.pageCount = new System.Windows.Forms.TextBox();
			this.fileSize = new System.Windows.Forms.TextBox();
			this.fileSizeHead = new System.Windows.Forms.Label();
			this.pageBox = new System.Windows.Forms.GroupBox();
			this.pageSizeHead = new System.Windows.Forms.Label();
			this.pageBitDepthHead = new System.Windows.Forms.Label();
			this.pageResolutionHead = new System.Windows.Forms.Label();
			this.pageBitDepth = new System.Windows.Forms.TextBox();
			this.pageSize = new System.Windows.Forms.TextBox();
			this.pageResolution = new System.Windows.Forms.TextBox();
			this.pagePreviewBox = new System.Windows.Forms.PictureBox();
			this.pageColorSpace = new System.Windows.Forms.TextBox();
			this.pageSpaceHead = new System.Windows.Forms.Label();
			this.pageChannelDepths = new System.Windows.Forms.TextBox();
			this.pageChannelDepthsHead = new System.Windows.Forms.Label();
			this.pageCompression = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pageResolutionCount = new System.Windows.Forms.TextBox();
			this.pageBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(442, 323);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(90, 27);
			this.close.TabIndex = 0;
			this.close.Text = " Close";
			// 
			// pageNumbers
			// 
            this.pageNumbers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageNumbers.Location = new System.Drawing.Point(55, 106);
			this.pageNumbers.Name = "pageNumbers";
			this.pageNumbers.Size = new System.Drawing.Size(67, 24);
			this.pageNumbers.TabIndex = 9;
			this.pageNumbers.SelectedIndexChanged += new System.EventHandler(this.UpdatePageInfo);
			// 
			// filePath
			// 
			this.filePath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.filePath.Location = new System.Drawing.Point(67, 18);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(442, 15);
			this.filePath.TabIndex = 2;
			this.filePath.Text = "";
            this.filePath.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// filePathHead
			// 
			this.filePathHead.Location = new System.Drawing.Point(19, 18);
			this.filePathHead.Name = "filePathHead";
			this.filePathHead.Size = new System.Drawing.Size(48, 19);
			this.filePathHead.TabIndex = 1;
			this.filePathHead.Text = "Path:";
			// 
			// fileFormatHead
			// 
			this.fileFormatHead.Location = new System.Drawing.Point(19, 55);
			this.fileFormatHead.Name = "fileFormatHead";
			this.fileFormatHead.Size = new System.Drawing.Size(58, 19);
			this.fileFormatHead.TabIndex = 5;
			this.fileFormatHead.Text = "Format:";
			// 
			// fileFormat
			// 
			this.fileFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileFormat.Location = new System.Drawing.Point(77, 55);
			this.fileFormat.Name = "fileFormat";
			this.fileFormat.ReadOnly = true;
			this.fileFormat.Size = new System.Drawing.Size(432, 15);
			this.fileFormat.TabIndex = 6;
			this.fileFormat.Text = "";
            this.fileFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageCountHead
			// 
			this.pageCountHead.Location = new System.Drawing.Point(19, 74);
			this.pageCountHead.Name = "pageCountHead";
			this.pageCountHead.Size = new System.Drawing.Size(87, 18);
			this.pageCountHead.TabIndex = 7;
			this.pageCountHead.Text = "Page Count:";
			// 
			// pageCount
			// 
			this.pageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCount.Location = new System.Drawing.Point(106, 74);
			this.pageCount.Name = "pageCount";
			this.pageCount.ReadOnly = true;
			this.pageCount.Size = new System.Drawing.Size(403, 15);
			this.pageCount.TabIndex = 8;
			this.pageCount.Text = "";
            this.pageCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSize
			// 
			this.fileSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileSize.Location = new System.Drawing.Point(67, 37);
			this.fileSize.Name = "fileSize";
			this.fileSize.ReadOnly = true;
			this.fileSize.Size = new System.Drawing.Size(442, 15);
			this.fileSize.TabIndex = 4;
			this.fileSize.Text = "";
            this.fileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSizeHead
			// 
			this.fileSizeHead.Location = new System.Drawing.Point(19, 37);
			this.fileSizeHead.Name = "fileSizeHead";
			this.fileSizeHead.Size = new System.Drawing.Size(48, 18);
			this.fileSizeHead.TabIndex = 3;
			this.fileSizeHead.Text = "Size:";
			// 
			// pageBox
			// 
			this.pageBox.Controls.Add(this.pageSizeHead);
			this.pageBox.Controls.Add(this.pageBitDepthHead);
			this.pageBox.Controls.Add(this.pageResolutionHead);
			this.pageBox.Controls.Add(this.pageBitDepth);
			this.pageBox.Controls.Add(this.pageSize);
			this.pageBox.Controls.Add(this.pageResolution);
			this.pageBox.Controls.Add(this.pagePreviewBox);
			this.pageBox.Controls.Add(this.pageColorSpace);
			this.pageBox.Controls.Add(this.pageSpaceHead);
			this.pageBox.Controls.Add(this.pageChannelDepths);
			this.pageBox.Controls.Add(this.pageChannelDepthsHead);
			this.pageBox.Controls.Add(this.pageCompression);
			this.pageBox.Controls.Add(this.label1);
            this.pageBox.Controls.Add(this.label3);
            this.pageBox.Controls.Add(this.pageResolutionCount);
			this.pageBox.Location = new System.Drawing.Point(10, 111);
			this.pageBox.Name = "pageBox";
            this.pageBox.Size = new System.Drawing.Size(518, 203);
			this.pageBox.TabIndex = 10;
			this.pageBox.TabStop = false;
			this.pageBox.Text = "Page";
			// 
			// pageSizeHead
			// 
			this.pageSizeHead.Location = new System.Drawing.Point(269, 28);
			this.pageSizeHead.Name = "pageSizeHead";
			this.pageSizeHead.Size = new System.Drawing.Size(86, 18);
			this.pageSizeHead.TabIndex = 0;
			this.pageSizeHead.Text = "Dimensions:";
			// 
			// pageBitDepthHead
			// 
			this.pageBitDepthHead.Location = new System.Drawing.Point(269, 86);
			this.pageBitDepthHead.Name = "pageBitDepthHead";
			this.pageBitDepthHead.Size = new System.Drawing.Size(96, 19);
			this.pageBitDepthHead.TabIndex = 6;
			this.pageBitDepthHead.Text = "Bit Depth:";
			// 
			// pageResolutionHead
			// 
			this.pageResolutionHead.Location = new System.Drawing.Point(269, 106);
			this.pageResolutionHead.Name = "pageResolutionHead";
			this.pageResolutionHead.Size = new System.Drawing.Size(96, 18);
			this.pageResolutionHead.TabIndex = 8;
			this.pageResolutionHead.Text = "Resolution:";
			// 
			// pageBitDepth
			// 
			this.pageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageBitDepth.Location = new System.Drawing.Point(365, 85);
			this.pageBitDepth.Name = "pageBitDepth";
			this.pageBitDepth.ReadOnly = true;
			this.pageBitDepth.Size = new System.Drawing.Size(134, 15);
			this.pageBitDepth.TabIndex = 7;
			this.pageBitDepth.Text = "";
			this.pageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSize
			// 
			this.pageSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageSize.Location = new System.Drawing.Point(355, 28);
			this.pageSize.Name = "pageSize";
			this.pageSize.ReadOnly = true;
			this.pageSize.Size = new System.Drawing.Size(144, 15);
			this.pageSize.TabIndex = 1;
			this.pageSize.Text = "";
			this.pageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolution
			// 
			this.pageResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolution.Location = new System.Drawing.Point(365, 104);
			this.pageResolution.Name = "pageResolution";
			this.pageResolution.ReadOnly = true;
			this.pageResolution.Size = new System.Drawing.Size(134, 15);
			this.pageResolution.TabIndex = 9;
			this.pageResolution.Text = "";
			this.pageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pagePreviewBox
			// 
			this.pagePreviewBox.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreviewBox.Location = new System.Drawing.Point(19, 28);
			this.pagePreviewBox.Name = "pagePreviewBox";
			this.pagePreviewBox.Size = new System.Drawing.Size(240, 157);
			this.pagePreviewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pagePreviewBox.TabIndex = 2;
			this.pagePreviewBox.TabStop = false;
			// 
			// pageColorSpace
			// 
			this.pageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorSpace.Location = new System.Drawing.Point(355, 47);
			this.pageColorSpace.Name = "pageColorSpace";
			this.pageColorSpace.ReadOnly = true;
			this.pageColorSpace.Size = new System.Drawing.Size(144, 15);
			this.pageColorSpace.TabIndex = 3;
			this.pageColorSpace.Text = "";
			this.pageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSpaceHead
			// 
			this.pageSpaceHead.Location = new System.Drawing.Point(269, 47);
			this.pageSpaceHead.Name = "pageSpaceHead";
			this.pageSpaceHead.Size = new System.Drawing.Size(86, 19);
			this.pageSpaceHead.TabIndex = 2;
			this.pageSpaceHead.Text = "ColorSpace:";
			// 
			// pageChannelDepths
			// 
			this.pageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageChannelDepths.Location = new System.Drawing.Point(374, 66);
			this.pageChannelDepths.Name = "pageChannelDepths";
			this.pageChannelDepths.ReadOnly = true;
			this.pageChannelDepths.Size = new System.Drawing.Size(125, 15);
			this.pageChannelDepths.TabIndex = 5;
			this.pageChannelDepths.Text = "";
			this.pageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageChannelDepthsHead
			// 
			this.pageChannelDepthsHead.Location = new System.Drawing.Point(269, 67);
			this.pageChannelDepthsHead.Name = "pageChannelDepthsHead";
			this.pageChannelDepthsHead.Size = new System.Drawing.Size(105, 18);
			this.pageChannelDepthsHead.TabIndex = 4;
			this.pageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// pageCompression
			// 
			this.pageCompression.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCompression.Location = new System.Drawing.Point(365, 123);
			this.pageCompression.Name = "pageCompression";
			this.pageCompression.ReadOnly = true;
			this.pageCompression.Size = new System.Drawing.Size(134, 15);
			this.pageCompression.TabIndex = 9;
			this.pageCompression.Text = "";
			this.pageCompression.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(269, 125);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 18);
			this.label1.TabIndex = 8;
			this.label1.Text = "Compression:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(269, 144);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(187, 18);
            this.label3.TabIndex = 8;
            this.label3.Text = "Number of resolution levels:";
            // 
            // pageResolutionCount
            // 
            this.pageResolutionCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pageResolutionCount.Location = new System.Drawing.Point(459, 144);
            this.pageResolutionCount.Name = "pageResolutionCount";
            this.pageResolutionCount.ReadOnly = true;
            this.pageResolutionCount.Size = new System.Drawing.Size(40, 15);
            this.pageResolutionCount.TabIndex = 9;
            this.pageResolutionCount.Text = "";
            this.pageResolutionCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IGFileInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.close;
            this.ClientSize = new System.Drawing.Size(537, 358);
            this.Controls.Add(this.pageNumbers);
            this.Controls.Add(this.filePath);
            this.Controls.Add(this.fileFormat);
            this.Controls.Add(this.pageCount);
            this.Controls.Add(this.fileSize);
            this.Controls.Add(this.filePathHead);
            this.Controls.Add(this.fileFormatHead);
            this.Controls.Add(this.pageCountHead);
            this.Controls.Add(this.fileSizeHead);
            this.Controls.Add(this.pageBox);
            this.Controls.Add(this.close);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IGFileInfoBox";
            this.ShowInTaskbar = false;
            this.Text = "File Information";
            this.Load += new System.EventHandler(this.IGFileInfoBox_Load);
            this.pageBox.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		
		private void UpdatePageInfo(object sender, EventArgs e)
		{
			int pageNumber = int.Parse(pageNumbers.SelectedItem.ToString());
			if(currPageNumber!=pageNumber)
			{
				string path = this.filePath.Text;
				try
				{
					// Re-enabled in case an earlier failure left the group disabled.
					pageBox.Enabled = true;
					using(FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						ImGearPage page = ImGearFileFormats.LoadPage(file, pageNumber);
						ImGearDIB dib = page.DIB;
						pageSize.Text = dib.Width.ToString() + "x" + dib.Height.ToString() + " pixels";
						pageBitDepth.Text = dib.BitDepth.ToString();
						// Masking with ALL keeps only the base space id; alpha and extra channels
						// are appended as suffixes.
						pageColorSpace.Text = (dib.ColorSpace.Value & ImGearColorSpaceIDs.ALL).ToString();
						if(dib.ColorSpace.ContainsAlpha)
							pageColorSpace.Text += "+Alpha";
						if(dib.ColorSpace.ContainsExtra)
							pageColorSpace.Text += "+Extra";
						pageChannelDepths.Text = IGConverter.ArrayToString(dib.ChannelDepths);

						ImGearResolution resolution = dib.ImageResolution;
						resolution.ConvertUnits(ImGearResolutionUnits.DPI);
						// Resolution is a fraction in DPI, truncated, e.g. 7200/100 gives 72.
						int resX = (int)((double)resolution.XNumerator/resolution.XDenominator);
						int resY = (int)((double)resolution.YNumerator/resolution.YDenominator);
						pageResolution.Text = resX + "x" + resY + " dpi";

						pageCompression.Text = (page.Metadata.Common.Compression.HasValue && page.Metadata.Common.Compression.Value != ImGearCompressions.NONE) ? page.Metadata.Common.Compression.Value.ToString() : "Unknown";
                        pageResolutionCount.Text = !page.Metadata.Common.ResolutionLayersCount.HasValue ? "N/A" : page.Metadata.Common.ResolutionLayersCount.Value.ToString();

                        Graphics g = this.CreateGraphics();
						// The smaller ratio keeps the aspect ratio inside the preview box: a
						// 1000x500 page in a 240x157 box gives zoom 0.24 and a 240x120 thumbnail.
						float zoom = Math.Min((float)this.pagePreviewBox.Width/page.DIB.Width, (float)this.pagePreviewBox.Height/page.DIB.Height);
						// Very thin pages could round to 0, so each side is held to at least 1
						// pixel.
						int width  = (int)(page.DIB.Width*zoom); if(width < 1) width = 1;
						int height = (int)(page.DIB.Height*zoom); if(height < 1) height = 1;
						this.pagePreviewBox.BackColor = Color.Gray;
						this.pagePreviewBox.Image = IGThumbnail.Create(page, width, height, pagePreviewBox.BackColor, (int)g.DpiX, (int)g.DpiY);
						g.Dispose();
						
						// Recorded only on success, so reselecting a page that failed tries it
						// again.
						currPageNumber = pageNumber;
					}
				}
				catch
				{
					// The preview is cleared and the main fields are marked failed rather than
					// left showing the previous page.
					this.pagePreviewBox.Image = null;
					pageResolution.Text = pageBitDepth.Text = pageChannelDepths.Text = pageColorSpace.Text = pageSize.Text = "Failed to retrieve";
				}
			}
		}

		private void IGFileInfoBox_Load(object sender, EventArgs e)
		{
		}
	}
}
