// Stand-in for ImageGear's ART annotation SDK (not served by any registry): ART pages and the marks
// that parts 002 and 037 name, held in image coordinates, drawn with GDI+ and hit-tested by their outlines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Windows.Forms;

namespace ImageGear.ART
{
    /// <summary>Mark types, numbered as part 002's ART toolbar numbers its buttons.</summary>
    public enum ImGearARTMarkType
    {
        ART_MARKTYPE_UNDEFINED = 0,
        ART_MARKTYPE_IMAGE_EMBED = 1,
        ART_MARKTYPE_IMAGE_REF = 2,
        ART_MARKTYPE_LINE = 3,
        ART_MARKTYPE_FREELINE = 4,
        ART_MARKTYPE_RECT_HOLLOW = 5,
        ART_MARKTYPE_RECT_FILLED = 6,
        ART_MARKTYPE_TYPED_TEXT = 7,
        ART_MARKTYPE_TEXT_FROM_FILE = 8,
        ART_MARKTYPE_TEXT_STAMP = 9,
        ART_MARKTYPE_NOTE = 10,
        ART_MARKTYPE_POLYGON_FILLED = 500,
        ART_MARKTYPE_POLYGON_HOLLOW = 501,
        ART_MARKTYPE_POLYLINE = 502,
        ART_MARKTYPE_AUDIO = 503,
        ART_MARKTYPE_ELLIPSE_FILLED = 504,
        ART_MARKTYPE_ELLIPSE_HOLLOW = 505,
        ART_MARKTYPE_ARROW = 506,
        ART_MARKTYPE_HOTSPOT = 507,
        ART_MARKTYPE_REDACTION = 508,
        ART_MARKTYPE_ENCRYPTION = 509,
        ART_MARKTYPE_RULER = 510,
        ART_MARKTYPE_PROTRACTOR = 511,
        ART_MARKTYPE_BUTTON = 512,
        ART_MARKTYPE_PIN_UP_TEXT = 513,
        ART_MARKTYPE_HIGHLIGHTER = 514,
        ART_MARKTYPE_RICH_TEXT = 515,
        ART_MARKTYPE_POINT = 516,
        ART_MARKTYPE_CURVE = 517,
        ART_MARKTYPE_RECT = 600,
        ART_MARKTYPE_ELLIPSE = 601,
        ART_MARKTYPE_TEXT_CALLOUT = 602,
        ART_MARKTYPE_POLYGON = 604,
        ART_MARKTYPE_TEXT = 605,
        ART_MARKTYPE_IMAGE = 606,
        Audio = ART_MARKTYPE_AUDIO,
        Button = ART_MARKTYPE_BUTTON,
        Encryption = ART_MARKTYPE_ENCRYPTION,
        HotSpot = ART_MARKTYPE_HOTSPOT,
        /// <summary>3D model marks; the stand-in makes none.</summary>
        Model3D = 518
    }

    /// <summary>
    /// Only the solid pen style is declared here, and the mark constructors ignore their pen-style
    /// argument. ImageGear's ART SDK also offers dashed and dotted pens.
    /// </summary>
    public enum ImGearARTPenStyle
    {
        ART_PENSTYLE_SOLID
    }

    public enum ImGearARTTextType
    {
        TEXT_ASCII
    }

    public enum ImGearARTCoordinatesType
    {
        ART_COORD_IMAGE
    }

    public enum ImGearARTBurnInOptions
    {
        Visible
    }

    public enum ImGearARTButtonState
    {
        Normal,
        Pressed
    }

    public class ImGearARTBorder
    {
        public ImGearARTBorder(ImGearRGBQuad color, int width, ImGearARTPenStyle style)
        {
            Color = color;
            Width = width;
        }

        internal ImGearRGBQuad Color { get; private set; }

        internal int Width { get; private set; }
    }

    /// <summary>Where a text's callout line points, relative to the text's X and Y.</summary>
    public class ImGearARTCallout
    {
        public int X;
        public int Y;
    }

    public abstract class ImGearARTMark
    {
        internal Color? Fill;
        internal Color? Line;
        internal float LineWidth = 1;

        internal ImGearARTMark(ImGearARTMarkType type)
        {
            Type = type;
        }

        public ImGearARTMarkType Type { get; private set; }

        public abstract ImGearRectangle Bounds { get; }

        public abstract void Move(int dx, int dy);

        /// <summary>The mark's shape in image coordinates.</summary>
        internal abstract GraphicsPath Outline();

        internal virtual void Draw(Graphics g)
        {
            using (GraphicsPath path = Outline())
            {
                if (Fill.HasValue)
                    using (Brush brush = new SolidBrush(Fill.Value))
                        g.FillPath(brush, path);
                if (Line.HasValue)
                    using (Pen pen = new Pen(Line.Value, LineWidth))
                        g.DrawPath(pen, path);
            }
        }

        internal virtual bool Contains(PointF point, float tolerance)
        {
            using (GraphicsPath path = Outline())
            using (Pen pen = new Pen(Color.Black, LineWidth + 2 * tolerance))
                return (Fill.HasValue && path.IsVisible(point)) || path.IsOutlineVisible(point, pen);
        }

        internal static Color ToColor(ImGearRGBQuad color, int opacity)
        {
            return color.ToColor(opacity);
        }

        internal static void DrawLabel(Graphics g, string text, RectangleF area, Color color, Font font)
        {
            using (Brush brush = new SolidBrush(color))
            using (StringFormat format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                g.DrawString(text, font ?? SystemFonts.DefaultFont, brush, area, format);
        }
    }

    /// <summary>A mark defined by its box (X, Y, Width, Height in image pixels).</summary>
    public abstract class ImGearARTRectangularMark : ImGearARTMark
    {
        internal bool Ellipse;

        internal ImGearARTRectangularMark(ImGearARTMarkType type, ImGearRectangle bounds) : base(type)
        {
            X = bounds.Left;
            Y = bounds.Top;
            Width = bounds.Right - bounds.Left + 1;
            Height = bounds.Bottom - bounds.Top + 1;
        }

        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public override ImGearRectangle Bounds
        {
            get { return new ImGearRectangle(X, Y, Width, Height); }
        }

        internal RectangleF Box
        {
            get { return new RectangleF(X, Y, Width, Height); }
        }

        public override void Move(int dx, int dy)
        {
            X += dx;
            Y += dy;
        }

        internal override GraphicsPath Outline()
        {
            GraphicsPath path = new GraphicsPath();
            if (Ellipse)
                path.AddEllipse(Box);
            else
                path.AddRectangle(Box);
            return path;
        }
    }

    /// <summary>A mark defined by a list of points.</summary>
    public abstract class ImGearARTPointsMark : ImGearARTMark
    {
        internal readonly List<ImGearPoint> Points;
        internal bool Closed;
        internal bool Smooth;
        internal float Tension = 0.5f;

        internal ImGearARTPointsMark(ImGearARTMarkType type, params ImGearPoint[] points) : base(type)
        {
            Points = new List<ImGearPoint>(points);
        }

        public int NumberOfPoints
        {
            get { return Points.Count; }
        }

        public ImGearPoint GetPoint(int index)
        {
            return Points[index];
        }

        /// <summary>Moves one point; an index out of range changes nothing.</summary>
        public void SetPoint(int index, ImGearPoint point)
        {
            if (index >= 0 && index < Points.Count)
                Points[index] = point;
        }

        public override ImGearRectangle Bounds
        {
            get
            {
                int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
                foreach (ImGearPoint p in Points)
                {
                    left = Math.Min(left, p.X);
                    top = Math.Min(top, p.Y);
                    right = Math.Max(right, p.X);
                    bottom = Math.Max(bottom, p.Y);
                }
                return Points.Count == 0 ? new ImGearRectangle() : new ImGearRectangle(left, top, right - left + 1, bottom - top + 1);
            }
        }

        public override void Move(int dx, int dy)
        {
            for (int i = 0; i < Points.Count; i++)
                Points[i] = new ImGearPoint(Points[i].X + dx, Points[i].Y + dy);
        }

        internal PointF[] PointsF()
        {
            return Points.ConvertAll(p => new PointF(p.X, p.Y)).ToArray();
        }

        internal override GraphicsPath Outline()
        {
            GraphicsPath path = new GraphicsPath();
            PointF[] points = PointsF();
            if (points.Length == 1)
                path.AddEllipse(points[0].X - LineWidth - 1, points[0].Y - LineWidth - 1, 2 * LineWidth + 2, 2 * LineWidth + 2);
            else if (Smooth && Closed)
                path.AddClosedCurve(points, Tension);
            else if (Smooth)
                path.AddCurve(points, Tension);
            else if (Closed && points.Length > 2)
                path.AddPolygon(points);
            else if (points.Length > 1)
                path.AddLines(points);
            return path;
        }
    }

    public class ImGearARTRectangle : ImGearARTRectangularMark
    {
        public ImGearARTRectangle(ImGearRectangle bounds, ImGearRGBQuad fillColor, ImGearRGBQuad borderColor, ImGearARTPenStyle penStyle, int lineWidth, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_RECT, bounds)
        {
            Fill = ToColor(fillColor, opacity);
            Line = ToColor(borderColor, 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTFilledRectangle : ImGearARTRectangularMark
    {
        public ImGearARTFilledRectangle(ImGearRectangle bounds, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_RECT_FILLED, bounds)
        {
            Fill = ToColor(color, 255);
        }
    }

    public class ImGearARTHollowRectangle : ImGearARTRectangularMark
    {
        public ImGearARTHollowRectangle(ImGearRectangle bounds, ImGearRGBQuad color, int lineWidth, bool translucent)
            : base(ImGearARTMarkType.ART_MARKTYPE_RECT_HOLLOW, bounds)
        {
            Line = ToColor(color, translucent ? 127 : 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTEllipse : ImGearARTRectangularMark
    {
        public ImGearARTEllipse(ImGearRectangle bounds, ImGearRGBQuad fillColor, ImGearRGBQuad borderColor, ImGearARTPenStyle penStyle, int lineWidth, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_ELLIPSE, bounds)
        {
            Ellipse = true;
            Fill = ToColor(fillColor, opacity);
            Line = ToColor(borderColor, 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTFilledEllipse : ImGearARTRectangularMark
    {
        public ImGearARTFilledEllipse(ImGearRectangle bounds, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_FILLED, bounds)
        {
            Ellipse = true;
            Fill = ToColor(color, 255);
        }
    }

    public class ImGearARTHollowEllipse : ImGearARTRectangularMark
    {
        public ImGearARTHollowEllipse(ImGearRectangle bounds, ImGearRGBQuad color, int lineWidth, bool translucent)
            : base(ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_HOLLOW, bounds)
        {
            Ellipse = true;
            Line = ToColor(color, translucent ? 127 : 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTHighlighter : ImGearARTRectangularMark
    {
        public ImGearARTHighlighter(ImGearRectangle bounds, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_HIGHLIGHTER, bounds)
        {
            Fill = ToColor(color, 127);
        }
    }

    public class ImGearARTRedaction : ImGearARTRectangularMark
    {
        public ImGearARTRedaction(ImGearRectangle bounds, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_REDACTION, bounds)
        {
            Fill = ToColor(color, 255);
        }
    }

    public class ImGearARTHotSpot : ImGearARTRectangularMark
    {
        public ImGearARTHotSpot(ImGearRectangle bounds, ImGearRGBQuad color, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_HOTSPOT, bounds)
        {
            Fill = ToColor(color, opacity);
        }
    }

    public class ImGearARTAudio : ImGearARTRectangularMark
    {
        public ImGearARTAudio(ImGearRectangle bounds, string fileName)
            : base(ImGearARTMarkType.ART_MARKTYPE_AUDIO, bounds)
        {
            FileName = fileName;
            Fill = Color.LightSteelBlue;
            Line = Color.SteelBlue;
        }

        public string FileName { get; private set; }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            DrawLabel(g, "Audio", Box, Color.Black, null);
        }
    }

    public class ImGearARTButton : ImGearARTRectangularMark
    {
        private readonly string text;

        public ImGearARTButton(ImGearRectangle bounds, string text)
            : base(ImGearARTMarkType.ART_MARKTYPE_BUTTON, bounds)
        {
            this.text = text;
            Line = SystemColors.ControlDarkDark;
        }

        public ImGearARTButtonState State { get; set; }

        internal override void Draw(Graphics g)
        {
            Fill = State == ImGearARTButtonState.Pressed ? SystemColors.ControlDark : SystemColors.Control;
            base.Draw(g);
            DrawLabel(g, text, Box, SystemColors.ControlText, null);
        }
    }

    /// <summary>Hides the page's pixels under it by XOR-ing them with a stream drawn from its password.</summary>
    public class ImGearARTEncryption : ImGearARTRectangularMark
    {
        private ImGearPage scrambledPage;
        private Rectangle scrambledArea;

        public ImGearARTEncryption(ImGearRectangle bounds, string password)
            : base(ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION, bounds)
        {
            Password = password;
            Line = Color.DarkGray;
        }

        public string Password { get; private set; }

        public bool Applied
        {
            get { return scrambledPage != null; }
        }

        public void Encrypt(ImGearPage page)
        {
            if (Applied || page == null)
                return;
            Rectangle area = Rectangle.Intersect(new Rectangle(X, Y, Width, Height), new Rectangle(0, 0, page.DIB.Width, page.DIB.Height));
            if (area.Width <= 0 || area.Height <= 0)
                return;
            Scramble(page.Bitmap, area);
            scrambledPage = page;
            scrambledArea = area;
        }

        public void Decrypt()
        {
            if (!Applied)
                return;
            Scramble(scrambledPage.Bitmap, scrambledArea);
            scrambledPage = null;
        }

        private void Scramble(Bitmap bitmap, Rectangle area)
        {
            int seed = 17;
            foreach (char c in Password ?? "")
                seed = seed * 31 + c;
            Random random = new Random(seed);
            BitmapData data = bitmap.LockBits(area, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte[] row = new byte[area.Width * 4];
            for (int y = 0; y < area.Height; y++)
            {
                IntPtr line = IntPtr.Add(data.Scan0, y * data.Stride);
                Marshal.Copy(line, row, 0, row.Length);
                for (int i = 0; i < row.Length; i++)
                {
                    if (i % 4 != 3)
                        row[i] ^= (byte)random.Next(256);
                }
                Marshal.Copy(row, 0, line, row.Length);
            }
            bitmap.UnlockBits(data);
        }
    }

    /// <summary>A box that shows a page (embedded, referenced by file, or none yet).</summary>
    public abstract class ImGearARTPictureMark : ImGearARTRectangularMark
    {
        internal ImGearARTPictureMark(ImGearARTMarkType type, ImGearRectangle bounds, ImGearPage page)
            : base(type, bounds)
        {
            Page = page;
            Line = Color.Gray;
        }

        public ImGearPage Page { get; internal set; }

        /// <summary>Kept for the caller; the picture is drawn upright.</summary>
        public ImGearOrientationModes Orientation { get; set; }

        internal override void Draw(Graphics g)
        {
            if (Page != null)
                g.DrawImage(Page.Bitmap, Box);
            else
                base.Draw(g);
        }
    }

    public class ImGearARTImage : ImGearARTPictureMark
    {
        public ImGearARTImage(ImGearRectangle bounds)
            : base(ImGearARTMarkType.ART_MARKTYPE_IMAGE, bounds, null)
        {
        }
    }

    public class ImGearARTImageEmb : ImGearARTPictureMark
    {
        public ImGearARTImageEmb(ImGearRectangle bounds, ImGearPage page)
            : base(ImGearARTMarkType.ART_MARKTYPE_IMAGE_EMBED, bounds, page)
        {
        }
    }

    public class ImGearARTImageRef : ImGearARTPictureMark
    {
        private readonly string fileName;

        public ImGearARTImageRef(ImGearRectangle bounds, string fileName)
            : base(ImGearARTMarkType.ART_MARKTYPE_IMAGE_REF, bounds, null)
        {
            this.fileName = fileName;
        }

        internal override void Draw(Graphics g)
        {
            if (Page == null && File.Exists(fileName))
            {
                try
                {
                    using (FileStream stream = File.OpenRead(fileName))
                        Page = ImGearFileFormats.LoadPage(stream, 0);
                }
                catch (ImGearException)
                {
                }
            }
            base.Draw(g);
        }
    }

    /// <summary>A box with text, which the user types into a text box laid over the view.</summary>
    public abstract class ImGearARTTextMark : ImGearARTRectangularMark
    {
        private readonly Font font;
        private TextBoxBase editor;
        internal Color TextColor;

        internal ImGearARTTextMark(ImGearARTMarkType type, ImGearRectangle bounds, string text, ImGearRGBQuad textColor, string fontName, float fontSize, FontStyle fontStyle)
            : base(type, bounds)
        {
            Text = text;
            TextColor = ToColor(textColor, 255);
            font = new Font(fontName ?? "Arial", fontSize > 0 ? fontSize : 11.25f, fontStyle);
        }

        public string Text { get; set; }

        internal virtual TextBoxBase CreateEditor()
        {
            return new TextBox { Multiline = true };
        }

        public void BeginEdit(Control view, ImGearPageDisplay display)
        {
            if (editor != null)
                return;
            ImGearPoint[] corners = { new ImGearPoint(X, Y), new ImGearPoint(X + Width, Y + Height) };
            display.ConvertCoordinates((IImGearScrollableView)view, null, ImGearCoordConvModes.Gear2ScreenPt, corners);
            editor = CreateEditor();
            editor.Text = Text;
            editor.Font = font;
            editor.Bounds = Rectangle.FromLTRB(corners[0].X, corners[0].Y, Math.Max(corners[1].X, corners[0].X + 40), Math.Max(corners[1].Y, corners[0].Y + 20));
            view.Controls.Add(editor);
            editor.BringToFront();
            editor.Focus();
        }

        public void EndEdit(Control view)
        {
            if (editor == null)
                return;
            Text = editor.Text;
            view.Controls.Remove(editor);
            if (!(editor is RichTextBox))
                editor.Dispose();
            editor = null;
            view.Invalidate();
        }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            using (Brush brush = new SolidBrush(TextColor))
                g.DrawString(Text ?? "", font, brush, Box);
        }

        internal override bool Contains(PointF point, float tolerance)
        {
            RectangleF box = Box;
            box.Inflate(tolerance, tolerance);
            return box.Contains(point);
        }
    }

    public class ImGearARTText : ImGearARTTextMark
    {
        public ImGearARTText(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, ImGearARTTextType textType, ImGearRGBQuad backColor,
            ImGearARTBorder border, bool transparent, int opacity, string fontName, float fontSize, FontStyle fontStyle, ImGearARTCallout callout)
            : base(ImGearARTMarkType.ART_MARKTYPE_TEXT, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
            Fill = transparent ? (Color?)null : ToColor(backColor, opacity);
            if (border != null)
            {
                Line = ToColor(border.Color, 255);
                LineWidth = border.Width;
            }
            Callout = callout;
        }

        public ImGearARTCallout Callout { get; private set; }

        public ImGearOrientationModes Orientation { get; set; }
    }

    public class ImGearARTTextCallout : ImGearARTTextMark
    {
        public ImGearARTTextCallout(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, string fontName, float fontSize, FontStyle fontStyle, ImGearARTCallout callout)
            : base(ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
            Line = TextColor;
            Callout = callout;
        }

        public ImGearARTCallout Callout { get; private set; }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            if (Callout != null)
                using (Pen pen = new Pen(TextColor))
                    g.DrawLine(pen, X + Width / 2f, Y + Height / 2f, X + Callout.X, Y + Callout.Y);
        }
    }

    public class ImGearARTNote : ImGearARTTextMark
    {
        public ImGearARTNote(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, ImGearRGBQuad backColor, string fontName, float fontSize, FontStyle fontStyle)
            : base(ImGearARTMarkType.ART_MARKTYPE_NOTE, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
            Fill = ToColor(backColor, 255);
            Line = Color.Black;
        }
    }

    public class ImGearARTTypedText : ImGearARTTextMark
    {
        public ImGearARTTypedText(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, string fontName, float fontSize, FontStyle fontStyle)
            : base(ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
        }
    }

    public class ImGearARTTextStamp : ImGearARTTextMark
    {
        public ImGearARTTextStamp(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, string fontName, float fontSize, FontStyle fontStyle)
            : base(ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
            Line = TextColor;
        }
    }

    public class ImGearARTTextFromFile : ImGearARTTextMark
    {
        public ImGearARTTextFromFile(ImGearRectangle bounds, string text, ImGearRGBQuad textColor, string fontName, float fontSize, FontStyle fontStyle)
            : base(ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE, bounds, text, textColor, fontName, fontSize, fontStyle)
        {
        }
    }

    public class ImGearARTPinUpText : ImGearARTTextMark
    {
        public ImGearARTPinUpText(ImGearRectangle bounds, string text, ImGearRGBQuad textColor)
            : base(ImGearARTMarkType.ART_MARKTYPE_PIN_UP_TEXT, bounds, text, textColor, null, 0, FontStyle.Regular)
        {
            Fill = Color.LightYellow;
            Line = Color.Gray;
        }
    }

    public class ImGearARTRichText : ImGearARTTextMark
    {
        private RichTextBox control;

        public ImGearARTRichText(ImGearRectangle bounds, string text, ImGearRGBQuad backColor, ImGearARTBorder border, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT, bounds, text, new ImGearRGBQuad(0, 0, 0), null, 0, FontStyle.Regular)
        {
            Fill = ToColor(backColor, opacity);
            if (border != null)
            {
                Line = ToColor(border.Color, 255);
                LineWidth = border.Width;
            }
        }

        /// <summary>The rich text box the text is edited in.</summary>
        public RichTextBox Control
        {
            get { return control ?? (control = new RichTextBox()); }
        }

        public ImGearOrientationModes Orientation { get; set; }

        internal override TextBoxBase CreateEditor()
        {
            return Control;
        }
    }

    public class ImGearARTLine : ImGearARTPointsMark
    {
        public ImGearARTLine(ImGearPoint start, ImGearPoint end, ImGearRGBQuad color, ImGearARTPenStyle penStyle, int lineWidth, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_LINE, start, end)
        {
            Line = ToColor(color, opacity);
            LineWidth = lineWidth;
        }

        public ImGearPoint StartPoint { get { return Points[0]; } set { Points[0] = value; } }

        public ImGearPoint EndPoint { get { return Points[1]; } set { Points[1] = value; } }
    }

    public class ImGearARTArrow : ImGearARTPointsMark
    {
        public ImGearARTArrow(ImGearPoint start, ImGearPoint end, ImGearRGBQuad color, int lineWidth, bool translucent)
            : base(ImGearARTMarkType.ART_MARKTYPE_ARROW, start, end)
        {
            Line = ToColor(color, translucent ? 127 : 255);
            LineWidth = lineWidth;
        }

        public ImGearPoint StartPoint { get { return Points[0]; } set { Points[0] = value; } }

        public ImGearPoint EndPoint { get { return Points[1]; } set { Points[1] = value; } }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            double angle = Math.Atan2(EndPoint.Y - StartPoint.Y, EndPoint.X - StartPoint.X);
            using (Pen pen = new Pen(Line.Value, LineWidth))
            {
                foreach (double side in new[] { -0.5, 0.5 })
                    g.DrawLine(pen, EndPoint.X, EndPoint.Y, (float)(EndPoint.X - 10 * Math.Cos(angle + side)), (float)(EndPoint.Y - 10 * Math.Sin(angle + side)));
            }
        }
    }

    public class ImGearARTRuler : ImGearARTPointsMark
    {
        public ImGearARTRuler(ImGearPoint start, ImGearPoint end, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_RULER, start, end)
        {
            Line = ToColor(color, 255);
        }

        public ImGearPoint StartPoint { get { return Points[0]; } set { Points[0] = value; } }

        public ImGearPoint EndPoint { get { return Points[1]; } set { Points[1] = value; } }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            double length = Math.Sqrt(Math.Pow(EndPoint.X - StartPoint.X, 2) + Math.Pow(EndPoint.Y - StartPoint.Y, 2));
            PointF middle = new PointF((StartPoint.X + EndPoint.X) / 2f, (StartPoint.Y + EndPoint.Y) / 2f);
            DrawLabel(g, Math.Round(length) + " px", new RectangleF(middle.X - 40, middle.Y - 20, 80, 20), Line.Value, null);
        }
    }

    public class ImGearARTProtractor : ImGearARTPointsMark
    {
        public ImGearARTProtractor(ImGearPoint start, ImGearPoint head, ImGearPoint end, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_PROTRACTOR, start, head, end)
        {
            Line = ToColor(color, 255);
        }

        public ImGearPoint StartPoint { get { return Points[0]; } set { Points[0] = value; } }

        public ImGearPoint HeadPoint { get { return Points[1]; } set { Points[1] = value; } }

        public ImGearPoint EndPoint { get { return Points[2]; } set { Points[2] = value; } }

        internal override void Draw(Graphics g)
        {
            base.Draw(g);
            double a = Math.Atan2(StartPoint.Y - HeadPoint.Y, StartPoint.X - HeadPoint.X);
            double b = Math.Atan2(EndPoint.Y - HeadPoint.Y, EndPoint.X - HeadPoint.X);
            double degrees = Math.Abs((a - b) * 180 / Math.PI);
            degrees = degrees > 180 ? 360 - degrees : degrees;
            DrawLabel(g, Math.Round(degrees, 1) + "\u00B0", new RectangleF(HeadPoint.X - 40, HeadPoint.Y - 24, 80, 20), Line.Value, null);
        }
    }

    public class ImGearARTPolyline : ImGearARTPointsMark
    {
        public ImGearARTPolyline(ImGearPoint[] points, ImGearRGBQuad color, ImGearARTPenStyle penStyle, int lineWidth, int opacity, bool smooth)
            : base(ImGearARTMarkType.ART_MARKTYPE_POLYLINE, points)
        {
            Line = ToColor(color, opacity);
            LineWidth = lineWidth;
            Smooth = smooth;
        }
    }

    public class ImGearARTFreeLine : ImGearARTPointsMark
    {
        public ImGearARTFreeLine(ImGearPoint[] points, ImGearRGBQuad color, int lineWidth, bool translucent, bool smooth)
            : base(ImGearARTMarkType.ART_MARKTYPE_FREELINE, points)
        {
            Line = ToColor(color, translucent ? 127 : 255);
            LineWidth = lineWidth;
            Smooth = smooth;
        }
    }

    public class ImGearARTCurve : ImGearARTPointsMark
    {
        public ImGearARTCurve(ImGearPoint[] points, ImGearRGBQuad color, ImGearARTPenStyle penStyle, int lineWidth, float tension, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_CURVE, points)
        {
            Line = ToColor(color, opacity);
            LineWidth = lineWidth;
            Smooth = true;
            Tension = tension;
        }
    }

    public class ImGearARTPolygon : ImGearARTPointsMark
    {
        public ImGearARTPolygon(ImGearPoint[] points, ImGearRGBQuad fillColor, ImGearRGBQuad borderColor, ImGearARTPenStyle penStyle, int lineWidth, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_POLYGON, points)
        {
            Closed = true;
            Fill = ToColor(fillColor, opacity);
            Line = ToColor(borderColor, 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTFilledPolygon : ImGearARTPointsMark
    {
        public ImGearARTFilledPolygon(ImGearPoint[] points, ImGearRGBQuad color)
            : base(ImGearARTMarkType.ART_MARKTYPE_POLYGON_FILLED, points)
        {
            Closed = true;
            Fill = ToColor(color, 255);
        }
    }

    public class ImGearARTHollowPolygon : ImGearARTPointsMark
    {
        public ImGearARTHollowPolygon(ImGearPoint[] points, ImGearRGBQuad color, int lineWidth, bool translucent)
            : base(ImGearARTMarkType.ART_MARKTYPE_POLYGON_HOLLOW, points)
        {
            Closed = true;
            Line = ToColor(color, translucent ? 127 : 255);
            LineWidth = lineWidth;
        }
    }

    public class ImGearARTPoint : ImGearARTPointsMark
    {
        public ImGearARTPoint(ImGearPoint point, ImGearRGBQuad color, int size, int opacity)
            : base(ImGearARTMarkType.ART_MARKTYPE_POINT, point)
        {
            Fill = ToColor(color, opacity);
            LineWidth = Math.Max(1, size);
        }
    }

    /// <summary>The marks of one page, in drawing order (last on top), with their selection.</summary>
    public class ImGearARTPage : IEnumerable<ImGearARTMark>
    {
        private static readonly List<ImGearARTMark> clipboard = new List<ImGearARTMark>();
        private readonly List<ImGearARTMark> marks = new List<ImGearARTMark>();
        private readonly List<ImGearARTMark> selected = new List<ImGearARTMark>();

        public ImGearARTPage()
        {
            Orientation = new ImGearOrientation(ImGearOrientationModes.ORIENT_TOP_LEFT);
        }

        /// <summary>Marks are kept upright with the page.</summary>
        public ImGearOrientation Orientation { get; private set; }

        public int AddMark(ImGearARTMark mark, ImGearARTCoordinatesType coordinates)
        {
            marks.Add(mark);
            return marks.Count - 1;
        }

        public ImGearARTMark MarkGet(int index)
        {
            return marks[index];
        }

        public bool MarkIsSelected(ImGearARTMark mark)
        {
            return selected.Contains(mark);
        }

        public bool MarkIsSelected(int index)
        {
            return MarkIsSelected(marks[index]);
        }

        public void MarkSelect(ImGearARTMark mark, bool select)
        {
            selected.Remove(mark);
            if (select && marks.Contains(mark))
                selected.Add(mark);
        }

        public void SelectMarks(bool select)
        {
            selected.Clear();
            if (select)
                selected.AddRange(marks);
        }

        public void MarkBringToFront(ImGearARTMark mark)
        {
            if (marks.Remove(mark))
                marks.Add(mark);
        }

        public void MarkSendToBack(ImGearARTMark mark)
        {
            if (marks.Remove(mark))
                marks.Insert(0, mark);
        }

        public void MarkRemove(ImGearARTMark mark)
        {
            marks.Remove(mark);
            selected.Remove(mark);
        }

        public void RemoveMarks()
        {
            marks.Clear();
            selected.Clear();
        }

        public void RemoveMarks(ArrayList list)
        {
            foreach (ImGearARTMark mark in list)
                MarkRemove(mark);
        }

        /// <summary>Puts the marks on the ART clipboard of this process.</summary>
        public void CopyMarks(ArrayList list)
        {
            clipboard.Clear();
            foreach (ImGearARTMark mark in list)
                clipboard.Add(mark);
        }

        public void CutMarks(ArrayList list)
        {
            CopyMarks(list);
            RemoveMarks(list);
        }

        public void ConvertCoordinates(IImGearScrollableView view, ImGearPageDisplay display, Graphics graphics, ImGearCoordConvModes mode, ImGearPoint[] points)
        {
            display.ConvertCoordinates(view, graphics, mode, points);
        }

        /// <summary>Index of the topmost mark under the view point, or -1.</summary>
        public int HitTest(ImGearPoint point, IImGearScrollableView view, ImGearPageDisplay display, IGGraphics graphics, int tolerance, int reserved)
        {
            ImGearPoint[] image = { point };
            display.ConvertCoordinates(view, null, ImGearCoordConvModes.Screen2GearPt, image);
            float slack = (float)((tolerance + 2) / display.Scale(view));
            for (int i = marks.Count - 1; i >= 0; i--)
            {
                if (marks[i].Contains(new PointF(image[0].X + 0.5f, image[0].Y + 0.5f), slack))
                    return i;
            }
            return -1;
        }

        /// <summary>Draws the marks, then the selection frames, at the display's scale and offset.</summary>
        internal void Draw(Graphics g, float scale, PointF offset)
        {
            GraphicsState state = g.Save();
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TranslateTransform(offset.X, offset.Y);
            g.ScaleTransform(scale, scale);
            foreach (ImGearARTMark mark in marks)
                mark.Draw(g);
            g.Restore(state);
            using (Pen pen = new Pen(Color.Blue) { DashStyle = DashStyle.Dash })
            {
                foreach (ImGearARTMark mark in selected)
                {
                    ImGearRectangle b = mark.Bounds;
                    RectangleF frame = RectangleF.FromLTRB(b.Left * scale + offset.X - 2, b.Top * scale + offset.Y - 2, (b.Right + 1) * scale + offset.X + 2, (b.Bottom + 1) * scale + offset.Y + 2);
                    g.DrawRectangle(pen, frame.X, frame.Y, frame.Width, frame.Height);
                    foreach (PointF corner in new[] { frame.Location, new PointF(frame.Right, frame.Top), new PointF(frame.Left, frame.Bottom), new PointF(frame.Right, frame.Bottom) })
                        g.FillRectangle(Brushes.Blue, corner.X - 3, corner.Y - 3, 6, 6);
                }
            }
        }

        public IEnumerator<ImGearARTMark> GetEnumerator()
        {
            return marks.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class ImGearART
    {
        /// <summary>
        /// Reads stored ART marks. The stand-in knows no ART file format: empty data gives an empty
        /// page, anything else is refused.
        /// </summary>
        public static ImGearARTPage LoadPage(Stream stream, int pageNumber)
        {
            if (stream.Length - stream.Position > 0)
                ImGearException.ThrowError(ImGearErrorCodes.FormatNotSupported, "The ImageGear stand-in cannot read ART data.");
            return new ImGearARTPage();
        }

        /// <summary>A new page with the marks (all of them when <paramref name="marks"/> is null) drawn into its pixels.</summary>
        public static ImGearPage BurnIn(ImGearPage page, ImGearARTPage artPage, ImGearARTBurnInOptions options, ImGearARTMark[] marks)
        {
            Bitmap bitmap = new Bitmap(page.Bitmap);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                foreach (ImGearARTMark mark in marks ?? new List<ImGearARTMark>(artPage).ToArray())
                    mark.Draw(g);
            }
            return new ImGearRasterPage(bitmap, PixelFormat.Format32bppArgb, page.Format);
        }
    }
}
