// Stand-in for sample files missing from part 002 (ImageGear's Windows Forms sample source, not
// served by any registry): small helpers and dialogs that 002's controls call. Compiled into
// 002's own assembly (ImageGear.csproj defines IMAGEGEAR_FORMS), as they use 002's types.
#if IMAGEGEAR_FORMS
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing;
using ImageGear.Utilities;

namespace ImageGear.Windows.Forms
{
    internal static class IGConverter
    {
        /// <summary>"8, 8, 8" for { 8, 8, 8 }.</summary>
        public static string ArrayToString(Array values)
        {
            string[] parts = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
                parts[i] = Convert.ToString(values.GetValue(i));
            return string.Join(", ", parts);
        }
    }

    internal static class IGRegistryAccess
    {
        /// <summary>The key at <paramref name="path"/>, created when writing; null when reading a key that is not there.</summary>
        public static RegistryKey GetRegistryKey(RegistryKey root, string path, string valueName, bool writable)
        {
            try
            {
                return writable ? root.CreateSubKey(path) : root.OpenSubKey(path);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    internal static class IGThumbnail
    {
        /// <summary>The page fitted into a width x height picture on the back colour, centred.</summary>
        public static Image Create(ImGearPage page, int width, int height, Color backColor, int dpiX, int dpiY)
        {
            Bitmap picture = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            picture.SetResolution(dpiX, dpiY);
            double scale = Math.Min((double)width / page.DIB.Width, (double)height / page.DIB.Height);
            FixedView view = new FixedView((int)Math.Max(1, page.DIB.Width * scale), (int)Math.Max(1, page.DIB.Height * scale));
            ImGearPageDisplay display = new ImGearPageDisplay(page);
            display.Layout.FitMode = ImGearFitModes.Window2Image;
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.Clear(backColor);
                g.TranslateTransform((width - view.Width) / 2, (height - view.Height) / 2);
                display.DrawEx(view, g, false);
            }
            return picture;
        }

        /// <summary>A view of fixed size without scroll bars.</summary>
        private sealed class FixedView : IImGearScrollableView
        {
            public readonly int Width;
            public readonly int Height;

            public FixedView(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public ImGearRectangle ClientRectangle
            {
                get { return new ImGearRectangle(0, 0, Width, Height); }
            }

            public bool IsScrollBarVisible(ImGearScrollBarType sbType) { return false; }

            public void ShowScrollBar(ImGearScrollBarType sbType, bool bState) { }

            public ImGearSize GetScrollBarDimensions(ImGearScrollBarType sbType) { return new ImGearSize(); }

            public void SetScrollParams(ImGearScrollBarType sbType, ImGearScrollInfo SI, bool bReadraw) { }

            public void GetScrollParams(ImGearScrollBarType sbType, ref ImGearScrollInfo SI) { }
        }
    }

    /// <summary>Base of the small dialogs: a fixed dialog with OK (and Cancel) at the bottom.</summary>
    internal class IGDialog : Form
    {
        protected IGDialog(string title, int width, int height, bool cancel)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(width, height);
            AcceptButton = AddButton("OK", DialogResult.OK, width - (cancel ? 170 : 85));
            if (cancel)
                CancelButton = AddButton("Cancel", DialogResult.Cancel, width - 85);
        }

        protected Button AddButton(string text, DialogResult result, int left)
        {
            Button button = new Button { Text = text, Name = text.ToLowerInvariant(), DialogResult = result, Bounds = new Rectangle(left, ClientSize.Height - 35, 75, 25) };
            Controls.Add(button);
            return button;
        }

        protected T Add<T>(T control, int left, int top, int width, int height) where T : Control
        {
            control.Bounds = new Rectangle(left, top, width, height);
            Controls.Add(control);
            return control;
        }
    }

    internal class InputBox : IGDialog
    {
        private readonly TextBox text;

        public InputBox(string title, string prompt, string defaultText, bool password) : base(title, 320, 110, true)
        {
            Add(new Label { Text = prompt }, 10, 10, 300, 20);
            text = Add(new TextBox { Name = "text", Text = defaultText, UseSystemPasswordChar = password }, 10, 35, 300, 22);
        }

        public string DlgText
        {
            get { return text.Text; }
        }
    }

    /// <summary>Asks how a camera raw image is to be loaded.</summary>
    internal class IGRawImageLoadingModesBox : IGDialog
    {
        private readonly RadioButton[] modes = new RadioButton[3];

        public IGRawImageLoadingModesBox(IGRawImageLoadingModes initial) : base("Raw Image Loading", 300, 140, true)
        {
            string[] names = { "Regular", "Adjust", "Raw" };
            string[] texts = { "Regular: full processing", "Adjust: process, then adjust by hand", "Raw: no processing" };
            for (int i = 0; i < modes.Length; i++)
                modes[i] = Add(new RadioButton { Name = names[i], Text = texts[i], Checked = (int)initial == i }, 10, 10 + 25 * i, 280, 22);
        }

        public IGRawImageLoadingModes Choice
        {
            get { return (IGRawImageLoadingModes)Array.FindIndex(modes, m => m.Checked); }
        }
    }

    /// <summary>Adjusts a loaded page's brightness and contrast; OK applies them to the page.</summary>
    internal class IGRawImageAdjustBox : IGDialog
    {
        private readonly ImGearRasterPage page;
        private readonly TrackBar brightness;
        private readonly TrackBar contrast;

        public IGRawImageAdjustBox(ImGearRasterPage page) : base("Adjust Raw Image", 300, 140, true)
        {
            this.page = page;
            Add(new Label { Text = "Brightness" }, 10, 15, 80, 20);
            brightness = Add(new TrackBar { Name = "brightness", Minimum = -100, Maximum = 100, TickFrequency = 25 }, 90, 10, 200, 30);
            Add(new Label { Text = "Contrast" }, 10, 55, 80, 20);
            contrast = Add(new TrackBar { Name = "contrast", Minimum = -100, Maximum = 100, TickFrequency = 25 }, 90, 50, 200, 30);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK && (brightness.Value != 0 || contrast.Value != 0))
                ImGearRasterProcessing.BrightnessContrast(page, brightness.Value, contrast.Value);
            base.OnFormClosed(e);
        }
    }

    /// <summary>Asks whether colour profiles are to be turned on for a page that needs them.</summary>
    internal class ImGearColorProfileActivationCheck : IGDialog
    {
        private readonly CheckBox remember;

        public ImGearColorProfileActivationCheck() : base("ICC Profiles", 340, 110, false)
        {
            Controls.Remove(AcceptButton as Button);
            AcceptButton = AddButton("Yes", DialogResult.Yes, 170);
            CancelButton = AddButton("No", DialogResult.No, 255);
            Add(new Label { Text = "This image needs colour profiles to show correctly. Turn them on?" }, 10, 10, 320, 32);
            remember = Add(new CheckBox { Name = "remember", Text = "Remember my choice" }, 10, 45, 320, 22);
        }

        public bool RememberChoice
        {
            get { return remember.Checked; }
        }
    }
}

namespace ImageGear.ART.Forms
{
    /// <summary>Shows a mark's properties for editing; changes apply to the mark at once.</summary>
    public class ImGearARTPropertyDialog : Form
    {
        public ImGearARTPropertyDialog()
        {
            Text = "Mark Properties";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 360);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new PropertyGrid { Name = "properties", ToolbarVisible = false, Dock = DockStyle.Fill });
            Controls.Add(ok);
            AcceptButton = ok;
        }

        public ImGearARTPropertyDialog(ImageGear.Windows.Forms.ImGearPageView view, ImGearARTMark mark) : this()
        {
            ((PropertyGrid)Controls["properties"]).SelectedObject = mark;
            FormClosed += delegate { view.Update(); };
        }
    }

    /// <summary>Bold, italic and underline for the selection of a rich text mark.</summary>
    public class ImGearARTRTFToolBar : Form
    {
        public ImGearARTRTFToolBar(ImageGear.Windows.Forms.ImGearPageView view, RichTextBox text)
        {
            Text = "Rich Text";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(90, 30);
            Owner = view.FindForm();
            FontStyle[] styles = { FontStyle.Bold, FontStyle.Italic, FontStyle.Underline };
            for (int i = 0; i < styles.Length; i++)
            {
                FontStyle style = styles[i];
                Button button = new Button { Text = style.ToString().Substring(0, 1), Bounds = new Rectangle(3 + 29 * i, 3, 26, 24) };
                button.Click += delegate
                {
                    Font font = text.SelectionFont ?? text.Font;
                    text.SelectionFont = new Font(font, font.Style ^ style);
                    text.Focus();
                };
                Controls.Add(button);
            }
        }
    }

    /// <summary>Tool window for 3D model marks; the stand-in has no 3D models, so it only says so.</summary>
    public class ImGearART3DToolBar : Form
    {
        public ImGearART3DToolBar(ImageGear.Windows.Forms.ImGearPageView view, ImGearARTMark mark)
        {
            Text = "3D";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            ClientSize = new Size(200, 30);
            Controls.Add(new Label { Text = "No 3D models in the stand-in.", Dock = DockStyle.Fill });
        }

        public new void OnMouseDown(MouseEventArgs e)
        {
        }

        public new void OnMouseMove(MouseEventArgs e)
        {
        }

        public void OnMouseUp()
        {
        }
    }
}
#endif
