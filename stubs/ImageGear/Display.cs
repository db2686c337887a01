// Stand-in for ImageGear's core SDK (not served by any registry): the page display, which draws a
// page's bitmap and its ART marks onto a scrollable view with fit, zoom, scroll and coordinate conversion.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Utilities;
using ImageGear.Windows.Forms;

namespace ImageGear.Display
{
    public enum ImGearFitModes
    {
        /// <summary>Shown at Layout.Zoom, scrolled when larger than the view.</summary>
        None = 0,
        /// <summary>The whole page fits the view.</summary>
        Window2Image
    }

    public enum ImGearCoordConvModes
    {
        Screen2GearPt,
        Gear2ScreenPt,
        SCREEN_TO_IMAGE = Screen2GearPt,
        IMAGE_TO_SCREEN = Gear2ScreenPt,
        /// <summary>Image data to view coordinates (same as IMAGE_TO_SCREEN here).</summary>
        DataToView = Gear2ScreenPt
    }

    public class ImGearLayout
    {
        public ImGearLayout()
        {
            Zoom = 1.0;
        }

        public ImGearFitModes FitMode { get; set; }

        /// <summary>Scale used when FitMode is None; 2 shows each image pixel as 2x2 screen pixels.</summary>
        public double Zoom { get; set; }
    }

    public class ImGearScrollBarInfo
    {
        public int Min;
        public int Max;
        public int Pos;
        public int Page;
    }

    public class ImGearScrollInfo
    {
        public ImGearScrollInfo()
        {
            Horizontal = new ImGearScrollBarInfo();
            Vertical = new ImGearScrollBarInfo();
        }

        public ImGearScrollBarInfo Horizontal { get; private set; }

        public ImGearScrollBarInfo Vertical { get; private set; }
    }

    public class ImGearPageDisplay
    {
        private int scrollX;
        private int scrollY;

        public ImGearPageDisplay(ImGearPage page)
        {
            Page = page;
            Layout = new ImGearLayout();
            Orientation = new ImGearOrientation(ImGearOrientationModes.ORIENT_TOP_LEFT);
        }

        public ImGearPage Page { get; set; }

        /// <summary>ART marks drawn over the page, if any.</summary>
        public ImGearARTPage ARTPage { get; set; }

        public ImGearLayout Layout { get; private set; }

        /// <summary>The display never rotates the page.</summary>
        public ImGearOrientation Orientation { get; private set; }

        public void DrawEx(IImGearScrollableView view, Graphics graphics, bool eraseBackground)
        {
            Rectangle client = UpdateScrollBars(view);
            GraphicsState state = graphics.Save();
            graphics.SetClip(client);
            if (eraseBackground)
            {
                Control control = view as Control;
                using (Brush back = new SolidBrush(control != null ? control.BackColor : SystemColors.Control))
                    graphics.FillRectangle(back, client);
            }
            if (Page != null)
            {
                double scale = Scale(client);
                graphics.InterpolationMode = scale < 1 ? InterpolationMode.HighQualityBicubic : InterpolationMode.NearestNeighbor;
                graphics.PixelOffsetMode = PixelOffsetMode.Half;
                graphics.DrawImage(Page.Bitmap, new RectangleF(-scrollX, -scrollY, (float)(Page.DIB.Width * scale), (float)(Page.DIB.Height * scale)));
                if (ARTPage != null)
                    ARTPage.Draw(graphics, (float)scale, new PointF(-scrollX, -scrollY));
            }
            graphics.Restore(state);
        }

        public ImGearScrollInfo GetScrollInfo(IImGearScrollableView view)
        {
            Rectangle client = UpdateScrollBars(view);
            Size size = ScaledSize(client);
            ImGearScrollInfo info = new ImGearScrollInfo();
            Fill(info.Horizontal, size.Width, client.Width, scrollX);
            Fill(info.Vertical, size.Height, client.Height, scrollY);
            return info;
        }

        public void HandleScroll(IImGearScrollableView view, ImGearScrollBarType bar, int position)
        {
            if (bar == ImGearScrollBarType.Horizontal)
                ScrollTo(view, position, scrollY);
            else
                ScrollTo(view, scrollX, position);
        }

        public void UpdateScrollFrom(IImGearScrollableView view, ImGearScrollInfo info)
        {
            ScrollTo(view, info.Horizontal.Pos, info.Vertical.Pos);
        }

        /// <summary>Scrolls so that the scaled page's point (x, y) is at the view's top-left corner.</summary>
        public void ScrollTo(IImGearScrollableView view, int x, int y)
        {
            scrollX = x;
            scrollY = y;
            UpdateScrollBars(view);
            Control control = view as Control;
            if (control != null)
                control.Invalidate();
        }

        public void ConvertCoordinates(IImGearScrollableView view, Graphics graphics, ImGearCoordConvModes mode, ImGearPoint[] points)
        {
            double scale = Scale(Client(view));
            for (int i = 0; i < points.Length; i++)
            {
                if (mode == ImGearCoordConvModes.Screen2GearPt)
                {
                    points[i].X = (int)Math.Floor((points[i].X + scrollX) / scale);
                    points[i].Y = (int)Math.Floor((points[i].Y + scrollY) / scale);
                }
                else
                {
                    points[i].X = (int)Math.Round(points[i].X * scale) - scrollX;
                    points[i].Y = (int)Math.Round(points[i].Y * scale) - scrollY;
                }
            }
        }

        internal double Scale(IImGearScrollableView view)
        {
            return Scale(Client(view));
        }

        private double Scale(Rectangle client)
        {
            if (Page == null)
                return 1;
            if (Layout.FitMode == ImGearFitModes.Window2Image)
                return Math.Max(1e-3, Math.Min((double)client.Width / Page.DIB.Width, (double)client.Height / Page.DIB.Height));
            return Layout.Zoom > 0 ? Layout.Zoom : 1;
        }

        private Size ScaledSize(Rectangle client)
        {
            if (Page == null)
                return Size.Empty;
            double scale = Scale(client);
            return new Size((int)Math.Ceiling(Page.DIB.Width * scale), (int)Math.Ceiling(Page.DIB.Height * scale));
        }

        private static Rectangle Client(IImGearScrollableView view)
        {
            ImGearRectangle r = view.ClientRectangle;
            return new Rectangle(r.Left, r.Top, r.Right - r.Left + 1, r.Bottom - r.Top + 1);
        }

        private static void Fill(ImGearScrollBarInfo bar, int content, int visible, int position)
        {
            bar.Min = 0;
            bar.Max = Math.Max(0, content - 1);
            bar.Page = Math.Max(1, visible);
            bar.Pos = position;
        }

        /// <summary>Shows the scroll bars the scaled page needs, keeps the position in range and returns the client area.</summary>
        private Rectangle UpdateScrollBars(IImGearScrollableView view)
        {
            bool hVisible = view.IsScrollBarVisible(ImGearScrollBarType.Horizontal);
            bool vVisible = view.IsScrollBarVisible(ImGearScrollBarType.Vertical);
            Rectangle client = Client(view);
            int barHeight = view.GetScrollBarDimensions(ImGearScrollBarType.Horizontal).cY;
            int barWidth = view.GetScrollBarDimensions(ImGearScrollBarType.Vertical).cX;
            Rectangle full = new Rectangle(0, 0, client.Width + (vVisible ? barWidth : 0), client.Height + (hVisible ? barHeight : 0));
            Size size = ScaledSize(full);
            bool needH = Layout.FitMode != ImGearFitModes.Window2Image && size.Width > full.Width;
            bool needV = Layout.FitMode != ImGearFitModes.Window2Image && size.Height > full.Height;
            needV |= needH && size.Height > full.Height - barHeight;
            needH |= needV && size.Width > full.Width - barWidth;
            if (needH != hVisible)
                view.ShowScrollBar(ImGearScrollBarType.Horizontal, needH);
            if (needV != vVisible)
                view.ShowScrollBar(ImGearScrollBarType.Vertical, needV);
            client = Client(view);
            size = ScaledSize(client);
            scrollX = Math.Max(0, Math.Min(scrollX, size.Width - client.Width));
            scrollY = Math.Max(0, Math.Min(scrollY, size.Height - client.Height));
            ImGearScrollInfo info = new ImGearScrollInfo();
            Fill(info.Horizontal, size.Width, client.Width, scrollX);
            Fill(info.Vertical, size.Height, client.Height, scrollY);
            if (needH)
                view.SetScrollParams(ImGearScrollBarType.Horizontal, info, false);
            if (needV)
                view.SetScrollParams(ImGearScrollBarType.Vertical, info, false);
            return client;
        }
    }
}

namespace ImageGear.Windows.Forms
{
    /// <summary>What a display needs from the control it draws on.</summary>
    public interface IImGearScrollableView
    {
        ImGearRectangle ClientRectangle { get; }

        bool IsScrollBarVisible(ImGearScrollBarType sbType);

        void ShowScrollBar(ImGearScrollBarType sbType, bool bState);

        ImGearSize GetScrollBarDimensions(ImGearScrollBarType sbType);

        void SetScrollParams(ImGearScrollBarType sbType, ImGearScrollInfo SI, bool bReadraw);

        void GetScrollParams(ImGearScrollBarType sbType, ref ImGearScrollInfo SI);
    }

    /// <summary>A view's Graphics kept together with the view.</summary>
    public class IGGraphics
    {
        private readonly Graphics graphics;

        public IGGraphics(Graphics graphics, IImGearScrollableView view)
        {
            this.graphics = graphics;
        }

        public Graphics GetGraphics()
        {
            return graphics;
        }
    }
}
