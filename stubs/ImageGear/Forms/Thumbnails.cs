// Stand-in for sample files missing from part 002 (ImageGear's Windows Forms sample source, not
// served by any registry): the thumbnail item control and the panel that holds the items.
// Compiled into 002's own assembly (ImageGear.csproj defines IMAGEGEAR_FORMS), as they use 002's types.
#if IMAGEGEAR_FORMS
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms.Thumbnails
{
    /// <summary>The scrolling panel of a thumbnail control.</summary>
    internal class ThumbPanel : Panel
    {
        public ThumbPanel()
        {
            DoubleBuffered = true;
        }

        public new bool VScroll
        {
            get { return base.VScroll; }
        }
    }

    /// <summary>One thumbnail: a page (from a file or given) drawn small, with a frame, a shadow and a title.</summary>
    public class ImGearThumbnailItem : Control
    {
        private readonly ImGearThumbnailCtl owner;
        private Image thumbnail;
        private bool selected;

        public ImGearThumbnailItem(ImGearThumbnailCtl owner, ImGearLoadingSelection source, string title, int pageNumber)
            : this(owner, null, title, pageNumber, source.Format)
        {
            Source = source;
            Reload();
        }

        public ImGearThumbnailItem(ImGearThumbnailCtl owner, ImGearPage page, string title, int pageNumber, ImGearFormats format)
        {
            this.owner = owner;
            Page = page;
            Title = title;
            PageNumber = pageNumber;
            Format = format;
            DoubleBuffered = true;
            UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
        }

        /// <summary>The file the page comes from, or null for a page given directly.</summary>
        public ImGearLoadingSelection Source { get; private set; }

        public ImGearPage Page { get; private set; }

        public int PageNumber { get; private set; }

        public ImGearFormats Format { get; private set; }

        public string Title
        {
            get { return Text; }
            set { Text = value; Invalidate(); }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; Invalidate(); }
        }

        /// <summary>Reads the page again from its file, if it has one.</summary>
        public void Reload()
        {
            if (Source != null)
            {
                using (FileStream stream = Source.File.OpenToRead())
                    Page = ImGearFileFormats.LoadPage(stream, Math.Max(0, PageNumber));
            }
            thumbnail = null;
            Invalidate();
        }

        /// <summary>Marks the item for repainting.</summary>
        public new void Update()
        {
            Invalidate();
        }

        internal void UpdateVisuals(ItemUpdateOptions options)
        {
            if (options != ItemUpdateOptions.ColorsOnly)
            {
                Size = new Size(owner.ItemWidth, owner.ItemHeight);
                thumbnail = null;
            }
            Font = owner.TitleFont;
            Invalidate();
        }

        private Rectangle PictureArea
        {
            get
            {
                int border = owner.BorderWidth;
                int shadow = owner.Flat ? 0 : owner.ShadowWidth;
                int title = owner.ShowTitles ? Math.Min(owner.TitleHeight, Height / 2) : 0;
                return new Rectangle(border, border, Math.Max(1, Width - 2 * border - shadow), Math.Max(1, Height - 2 * border - shadow - title));
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            thumbnail = null;
            base.OnSizeChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(owner.BackColor);
            Rectangle picture = PictureArea;
            if (!owner.Flat)
                using (Brush shadow = new SolidBrush(SystemColors.ControlDark))
                    g.FillRectangle(shadow, picture.X + owner.ShadowWidth, picture.Y + owner.ShadowWidth, picture.Width, picture.Height);
            if (thumbnail == null && Page != null)
                thumbnail = IGThumbnail.Create(Page, picture.Width, picture.Height, SystemColors.Window, (int)g.DpiX, (int)g.DpiY);
            if (thumbnail != null)
                g.DrawImage(thumbnail, picture);
            Color frame = selected ? Pick(owner.SelectionBackColor, SystemColors.Highlight) : SystemColors.ControlDarkDark;
            using (Pen pen = new Pen(frame, Math.Max(1, owner.BorderWidth)))
                g.DrawRectangle(pen, picture);
            if (owner.ShowTitles)
            {
                Rectangle title = new Rectangle(0, picture.Bottom + owner.BorderWidth, Width, Height - picture.Bottom - owner.BorderWidth);
                if (selected)
                    using (Brush back = new SolidBrush(Pick(owner.SelectionBackColor, SystemColors.Highlight)))
                        g.FillRectangle(back, title);
                TextRenderer.DrawText(g, Title, Font, title, selected ? Pick(owner.SelectionForeColor, SystemColors.HighlightText) : owner.ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.WordBreak | TextFormatFlags.PathEllipsis);
            }
        }

        private static Color Pick(Color color, Color fallback)
        {
            return color.IsEmpty ? fallback : color;
        }
    }
}
#endif
