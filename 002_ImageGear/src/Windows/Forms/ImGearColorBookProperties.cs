/*
 * Shows a color book's title, prefix, postfix and description and lists its colors in an
 * owner-drawn list box. The constructor adds each color's name in enumeration order, and
 * listBox1_DrawItem later looks up m_ColorBook.Colors by the same list index, so both orders must
 * match. Each item is filled with its color converted to RGB: RGB pixels are used as is, CIELAB
 * and CMYK pass through LabToRGB and CMYKToRGB, and any other space is drawn black. The text is
 * then drawn in black or white by brightness.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;

namespace ImageGear.Windows.Forms
{
	public class ImGearColorBookProperties : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox listBox1;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelPrefix;
		private System.Windows.Forms.Label labelPostfix;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Button buttonOK;
		private ImGearColorBook m_ColorBook;

		public ImGearColorBookProperties(ImGearColorBook ColorBook)
		{
			InitializeComponent();

			m_ColorBook = ColorBook;
			
			labelTitle.Text = m_ColorBook.Title;
			labelPostfix.Text = m_ColorBook.Postfix;
			labelPrefix.Text = m_ColorBook.Prefix;
			labelDescription.Text = m_ColorBook.Description;
			
			foreach(ImGearColorBookColor c in m_ColorBook)
			{
				listBox1.Items.Add( c.Name );
			}
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.listBox1 = new System.Windows.Forms.ListBox();
			this.label1 = new System.Windows.Forms.Label();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelPrefix = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.labelPostfix = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// listBox1
			// 
			this.listBox1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.listBox1.Location = new System.Drawing.Point(12, 208);
			this.listBox1.Name = "listBox1";
			this.listBox1.Size = new System.Drawing.Size(349, 134);
			this.listBox1.TabIndex = 0;
			this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Title";
			// 
			// labelTitle
			// 
			this.labelTitle.Location = new System.Drawing.Point(89, 16);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(272, 48);
			this.labelTitle.TabIndex = 2;
			this.labelTitle.Text = "label2";
			// 
			// labelPrefix
			// 
			this.labelPrefix.Location = new System.Drawing.Point(89, 72);
			this.labelPrefix.Name = "labelPrefix";
			this.labelPrefix.Size = new System.Drawing.Size(272, 32);
			this.labelPrefix.TabIndex = 4;
			this.labelPrefix.Text = "label3";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 72);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(100, 23);
			this.label4.TabIndex = 3;
			this.label4.Text = "Prefix";
			// 
			// labelPostfix
			// 
			this.labelPostfix.Location = new System.Drawing.Point(89, 112);
			this.labelPostfix.Name = "labelPostfix";
			this.labelPostfix.Size = new System.Drawing.Size(272, 32);
			this.labelPostfix.TabIndex = 6;
			this.labelPostfix.Text = "label5";
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(16, 112);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(100, 23);
			this.label6.TabIndex = 5;
			this.label6.Text = "Postfix";
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(89, 152);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(272, 48);
			this.labelDescription.TabIndex = 8;
			this.labelDescription.Text = "label7";
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(16, 152);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(100, 23);
			this.label8.TabIndex = 7;
			this.label8.Text = "Description";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(149, 358);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "OK";
			// 
			// ImGearColorBookProperties
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(373, 393);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.labelPostfix);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.labelPrefix);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.listBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ImGearColorBookProperties";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Book Properties";
			this.ResumeLayout(false);

		}
		#endregion

		private void listBox1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			e.DrawBackground();
			
			int i = e.Index;
			// A negative index means there is no item to draw; only the background is painted.
			if(i < 0)
				return;
			ImGearPixel pixel = m_ColorBook.Colors[i].GetColorValueCopy();
			ImGearColorSpace colorspace = m_ColorBook.Colors[i].ColorSpace;
			
			Color textColor = GetRGBColor(pixel, colorspace);
			Color backColor = GetRGBColor(pixel, colorspace);

			SolidBrush brush = new SolidBrush(backColor);
			e.Graphics.FillRectangle(brush, e.Bounds);
			Pen blackPen = Pens.Black;
			e.Graphics.DrawRectangle(blackPen, e.Bounds);

			Brush textBrush;
			// Black text on bright swatches: the channel sum is compared with 382, e.g.
			// (200,200,0) sums to 400 and gets black text.
			if(textColor.R+textColor.G+textColor.B>(255+255+255)/2)
				textBrush = Brushes.Black;
			else
				textBrush = Brushes.White;

			string text = listBox1.Items[i].ToString();
			int	widthText = (int)e.Graphics.MeasureString(text, listBox1.Font).Width;
			// Shifts the text so it is centered horizontally in the item bounds.
			Rectangle r = new Rectangle(
				e.Bounds.X + (e.Bounds.Width - widthText)/2, 
				e.Bounds.Y, e.Bounds.Width, e.Bounds.Height);
			e.Graphics.DrawString(text, e.Font, textBrush, r, StringFormat.GenericDefault);
			e.DrawFocusRectangle();
		}
		
		private Color GetRGBColor(ImGearPixel pixel, ImGearColorSpace colorSpace)
		{
			Color color = Color.Black;
			switch(colorSpace.Value)
			{
				case ImGearColorSpaceIDs.RGB:
				{
					color = Color.FromArgb(pixel[0], pixel[1], pixel[2]);
					break;
				}
				case ImGearColorSpaceIDs.CIELAB:
				{
					color = LabToRGB(pixel);
					break;
				}
				case ImGearColorSpaceIDs.CMYK:
				{
					color = CMYKToRGB(pixel);
					break;
				}
			}
			return color;
		}
		
		/// <summary>
		/// Inverse of the CIE Lab f function: a straight line below the threshold and a cube above
		/// it.
		/// </summary>
		private static double Value(double color)
		{
			if(color <= 0.206893034423)
				return (color -(16.0 / 116.0))  / 7.787;
			return color * color * color;
		}
		protected byte Enclose(double value)
		{
			// Clamps to 0..255, then truncates to a byte.
			return (byte)Math.Max(0, Math.Min(255, value));
		}
		
		private Color LabToRGB(ImGearPixel pixel)
		{
			// Pixel bytes map to L in 0..100 and to a and b centered on 128, so 128 gives 0 and
			// 255 gives about 127.5.
			double L = 100.0 * ((double)pixel[0] / 255);
			double a = ((double)pixel[1] -128) * 256 / 255;
			double b = ((double)pixel[2] -128) * 256 / 255;
			
			// With L=100 and a=b=0, fy is 1, X is 0.951 and Z is 1.089, and the matrix below
			// yields about 1.0 for each channel, which gives white after scaling and clamping.
			double fy = (L + 16) / 116;
			double fy3 = Value(fy);
			double X = Value((a / 500) + fy)  *0.951;
			double Z = Value(fy - (b/200))  *1.089;

			// XYZ to sRGB
			double R = 3.063 * X -1.393 * fy3 - 0.476 * Z;
			double G = -0.969 * X +1.876 * fy3 + 0.042 * Z;
			double B = 0.068 * X -0.229 * fy3 + 1.069 * Z;

			byte r = Enclose(255 * R + 0.5);
			byte g = Enclose(255 * G + 0.5);
			byte b1 = Enclose(255 * B + 0.5);
			return Color.FromArgb(r, g, b1);
		}
		private Color CMYKToRGB(ImGearPixel pixel)
		{
			// Each channel is (255-K) scaled down by its ink: C=255 gives 0 red, and C=0 with
			// K=128 gives 127.
			uint t = (uint)(255 - pixel[3]);
			byte r = Enclose(((long)t) - (((long)pixel[0]) * ((long)t))/255); 
			byte g = Enclose(((long)t) - (((long)pixel[1]) * ((long)t))/255);
			byte b = Enclose(((long)t) - (((long)pixel[2]) * ((long)t))/255);
			return Color.FromArgb(r, g, b);
		}
	}
}
