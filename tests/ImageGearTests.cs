// Part 002's ImageGear Windows Forms controls, on the ImageGear stand-in, under Xvfb.
// Each test builds its controls on its own STA thread and pumps that thread's messages.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Recognition;
using ImageGear.Recognition.Forms;
using ImageGear.Windows.Forms;
using ImageGear.Windows.Forms.Thumbnails;
using Xunit;

namespace GalraNo.Tests
{
    /// <summary>
    /// xunit makes a new instance for each test, so each test gets its own temporary folder for the
    /// files it writes, and that folder is removed afterwards.
    /// </summary>
    public class ImageGearTests : IDisposable
    {
        /// <summary>
        /// The GUID in "N" format gives a unique folder name, so tests that write files of the same
        /// name do not collide.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "imagegear-" + Guid.NewGuid().ToString("N"));

        public ImageGearTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Only IOException is swallowed, so a folder that is still locked when the test ends
            // is left behind instead of failing the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void PageViewShowsZoomsAndScrollsAndThePanWindowFollowsAndMovesIt()
        {
            // The page view is checked three ways: what it draws, how it zooms and scrolls, and
            // whether the pan window tracks it and can move it.
            OnUiThread(() =>
            {
                var view = new ImGearPageView { Dock = DockStyle.Fill };
                var panView = new ImGearPageView { Dock = DockStyle.Right, Width = 120 };
                Form form = Show(view, panView);
                // The 600x400 page is red on its left half and blue on its right half, so the
                // pixel at (10,10) is red while the view shows the page's left edge.
                view.Page = Load(Image("page.png", 600, 400, Color.Red, Color.Blue));
                Assert.Equal(Color.Red.ToArgb(), Snapshot(view).GetPixel(10, 10).ToArgb());

                // At zoom 2 the page is 1200 pixels wide, and the largest horizontal scroll
                // position is 1199. After scrolling to 1000, view pixel 10 shows zoomed pixel
                // 1010, which is page pixel 505 and lies in the blue half.
                view.Display.Layout.Zoom = 2;
                view.Display.ScrollTo(view, 1000, 0);
                Assert.Equal(1199, view.Display.GetScrollInfo(view).Horizontal.Max);
                Assert.Equal(Color.Blue.ToArgb(), Snapshot(view).GetPixel(10, 10).ToArgb());

                // The pan control fills the destination view asynchronously, so the test pumps
                // messages until the destination has a page before comparing it.
                var pan = new ImGearPan { SourceView = view, DestinationView = panView };
                view.Display.ScrollTo(view, 0, 0);
                Pump(() => panView.Page != null);
                Assert.Same(view.Page, panView.Page);
                // The pan rectangle is a private field, read by reflection because the control
                // does not expose it.
                FieldInfo panRect = typeof(ImGearPan).GetField("panRect", BindingFlags.NonPublic | BindingFlags.Instance);
                view.Display.ScrollTo(view, 800, 0);
                Pump(() => ((Rectangle)panRect.GetValue(pan)).X > 0);
                // Scrolling to 800 of 1200 zoomed pixels starts the view at page pixel 400 of 600,
                // which is two thirds of the way across. Two thirds of the 120-pixel pan view is
                // 80, the middle of the accepted band.
                Assert.InRange(((Rectangle)panRect.GetValue(pan)).X, 75, 85);

                // A left press inside the pan view should move the main view, here shown by its
                // vertical scroll position landing in a band.
                Raise(panView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 60, 0));
                Assert.InRange(view.Display.GetScrollInfo(view).Vertical.Pos, 400, 600);
                form.Close();
            });
        }

        [Fact]
        public void ThumbnailsListTheImagesOfAFolderAndSelectOne()
        {
            // The two real images have different sizes and formats. c.png matches the filter but
            // holds text, so only two thumbnails are expected.
            Image("a.png", 40, 30, Color.Green, Color.Green);
            Image("b.gif", 30, 40, Color.Yellow, Color.Yellow, ImageFormat.Gif);
            File.WriteAllText(Path.Combine(dir, "c.png"), "not an image");
            OnUiThread(() =>
            {
                var thumbnails = new ImGearThumbnailCtl { Dock = DockStyle.Fill };
                Form form = Show(thumbnails);
                ImGearThumbnailItem clicked = null;
                thumbnails.ItemClicked += (s, e) => clicked = e.Item;
                // The filter string joins two patterns with a semicolon, which picks up both the
                // .png files and the .gif file.
                thumbnails.DirectoryAppend(dir, "*.png;*.gif");
                // Thumbnails are added asynchronously. The count is polled instead of being read
                // at once.
                Pump(() => thumbnails.Count == 2);
                thumbnails.Sort = ImGearSortOptions.TitleAscending;
                Assert.EndsWith("a.png", thumbnails.Item(0).Title);
                Assert.EndsWith("b.gif", thumbnails.Item(1).Title);

                ImGearThumbnailItem second = thumbnails.Item(1);
                // A real click reaches a control as a press followed by a click, so both handlers
                // are raised in that order.
                Raise(second, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                Raise(second, "OnClick", EventArgs.Empty);
                Assert.True(second.Selected);
                Assert.False(thumbnails.Item(0).Selected);
                Assert.Same(second, clicked);
                Assert.Equal(30, second.Page.DIB.Width);

                // Files dropped without a key are copied: the control only reads them.
                thumbnails.DragDropOptions = ImGearDragDropOptions.DragDrop;
                // The key state is 0, meaning no modifier is held. The source allows both Copy and
                // Move, so the test can see which one the control picks.
                var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { Path.Combine(dir, "a.png") }), 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
                Raise(thumbnails, "OnDragOver", drop);
                Assert.Equal(DragDropEffects.Copy, drop.Effect);
                form.Close();
            });
        }

        [Fact]
        public void FileInfoBoxShowsFormatSizeAndPages()
        {
            // System.Drawing on Mono cannot write a multi-page TIFF, so this one is written by hand.
            string path = Path.Combine(dir, "two.tif");
            // The first page is 60x40 and the second is 20x10. The two sizes let the test check
            // that the page-size field changes with the selected page.
            File.WriteAllBytes(path, RgbTiff(new Size(60, 40), new Size(20, 10)));
            OnUiThread(() =>
            {
                // The dialog is built from the path alone and fills its fields from the file when
                // shown.
                using (var box = new IGFileInfoBox(path))
                {
                    box.Show();
                    Assert.Equal("Tagged Image File Format (TIFF)", Text(box, "fileFormat"));
                    Assert.Equal("2", Text(box, "pageCount"));
                    // The expected size string is built the same way the dialog formats it: the
                    // byte length over 1024, with one decimal.
                    Assert.Equal(string.Format("{0:F1} Kb", new FileInfo(path).Length / 1024.0), Text(box, "fileSize"));
                    Assert.Equal("60x40 pixels", Text(box, "pageSize"));
                    ((ComboBox)box.Controls["pageNumbers"]).SelectedIndex = 1;
                    // Changing the combo box selection must refresh the page-size field to the
                    // second page's dimensions.
                    Assert.Equal("20x10 pixels", Text(box, "pageSize"));
                }
            });
        }

        [Fact]
        public void ArtToolBarCreatesMarksThatAreDrawnAndSelected()
        {
            OnUiThread(() =>
            {
                var view = new ImGearPageView { Dock = DockStyle.Fill };
                Form form = Show(view);
                view.Page = Load(Image("white.png", 200, 150, Color.White, Color.White));
                var art = new ImGearARTForms(view, ImGearARTToolBarModes.ART30);
                view.Display.ARTPage = art.Page;
                art.ToolBar.Show();

                Click(art.ToolBar, "btnRectangle");
                Assert.Equal(ImGearARTMarkType.ART_MARKTYPE_RECT, art.ToolBar.Button);
                Drag(art, 20, 20, 80, 60);
                ImGearARTMark rectangle = art.Page.Single();
                // A drag from (20,20) to (80,60) covers both end pixels. That gives a width of
                // 80-20+1 = 61 and a height of 60-20+1 = 41.
                Assert.Equal(new ImGearRectangle(20, 20, 61, 41), rectangle.Bounds);
                Color drawn = Snapshot(view).GetPixel(50, 40);
                Assert.True(drawn.R > 200 && drawn.G < 160, "the rectangle is drawn in red: " + drawn);

                Click(art.ToolBar, "radART2");
                Click(art.ToolBar, "btnLEGAttachANote");
                Drag(art, 100, 80, 150, 120);
                var note = (ImGearARTNote)art.Page.Last();
                // The note's drag creates exactly one text box in the view for editing. Its text
                // is committed to the note when the mode changes to EDIT.
                view.Controls.OfType<TextBox>().Single().Text = "hello";
                art.Mode = ImGearARTModes.EDIT;
                Assert.Equal("hello", note.Text);

                Click(art.ToolBar, "btnSelect");
                // A drag that starts and ends at the same point is a click. At (30,30) it lies
                // inside the rectangle (20..80, 20..60) and outside the note, so only the
                // rectangle is selected.
                Drag(art, 30, 30, 30, 30);
                Assert.True(art.Page.MarkIsSelected(rectangle));
                Assert.False(art.Page.MarkIsSelected(note));

                // An encryption mark takes the password that the user gives it.
                Click(art.ToolBar, "btnEncryption");
                // The password prompt is modal, so the answer is queued on a timer before the drag
                // that opens the prompt.
                WhenShown<InputBox>(box => box.Controls.Find("text", true).Single().Text = "s3cret");
                Drag(art, 10, 100, 40, 140);
                Assert.Equal("s3cret", ((ImGearARTEncryption)art.Page.Last()).Password);
                form.Close();
            });
        }

        [Fact]
        public void ColourProfileSettingsAndColourBookOpenWithTheirData()
        {
            // The settings dialog looks for its profiles beside the entry assembly, cutting that
            // assembly's path at its last backslash. xunit's test domain has no entry assembly, so
            // the dialog runs in a domain whose entry assembly is an empty program kept in a folder
            // named "entry\"; the profiles are then the files "entry\ig_*_profile.icm".
            foreach (var profile in new[] { "rgb:RGB ", "cmyk:CMYK" })
            {
                // Each fake profile is a 128-byte header. The colour-space name goes at offset 16
                // and the "acsp" signature at offset 36, the places where an ICC profile header
                // holds them. "RGB " carries a trailing space so that it fills four bytes, like
                // "CMYK".
                var header = new byte[128];
                System.Text.Encoding.ASCII.GetBytes(profile.Split(':')[1]).CopyTo(header, 16);
                System.Text.Encoding.ASCII.GetBytes("acsp").CopyTo(header, 36);
                File.WriteAllBytes(Path.Combine(dir, "entry\\ig_" + profile.Split(':')[0] + "_profile.icm"), header);
            }
            // The new domain copies the current setup information, so it probes the same folders
            // as the test domain.
            AppDomain domain = AppDomain.CreateDomain("colour", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                // Running the empty Main sets that domain's entry assembly to empty.exe in the
                // "entry\" folder. The dialogs shown in the next call depend on this.
                domain.ExecuteAssembly(EmptyProgram(Path.Combine(dir, "entry\\")));
                // DoCallBack is given a static method, so no test instance has to be marshalled
                // into the other domain.
                domain.DoCallBack(ShowColourDialogs);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// This runs inside the "colour" domain, so the colour profile manager's static profiles
        /// are loaded there and not in the test domain.
        /// </summary>
        private static void ShowColourDialogs()
        {
            OnUiThread(() =>
            {
                using (var settings = new ImGearColorProfileSettings(null))
                {
                    settings.Show();
                    Assert.EndsWith("ig_rgb_profile.icm", Text(settings, "txtRgbProfile"));
                    Assert.Equal(ImGearColorSpaceIDs.RGB, ImGearColorProfileManager.RgbProfile.ColorSpace);
                    Assert.Equal(ImGearColorSpaceIDs.CMYK, ImGearColorProfileManager.CmykProfile.ColorSpace);
                }

                var book = new ImGearColorBook("Spot", "S-", "-C", "Two spot colours");
                book.Colors.Add(new ImGearColorBookColor("Red", new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new ImGearPixel(255, 0, 0)));
                book.Colors.Add(new ImGearColorBookColor("Cyan", new ImGearColorSpace(ImGearColorSpaceIDs.CMYK), new ImGearPixel(255, 0, 0, 0)));
                using (var properties = new ImGearColorBookProperties(book))
                {
                    properties.Show();
                    Application.DoEvents();
                    Assert.Equal("Spot", Text(properties, "labelTitle"));
                    Assert.Equal(new object[] { "Red", "Cyan" }, ((ListBox)properties.Controls["listBox1"]).Items.Cast<object>());
                }
            });
        }

        /// <summary>
        /// This writes a minimal executable whose Main only returns. Its only use is to become a
        /// domain's entry assembly.
        /// </summary>
        private static string EmptyProgram(string folder)
        {
            Directory.CreateDirectory(folder);
            // Save access with a target folder makes the builder write empty.exe into that folder
            // instead of keeping it in memory only.
            AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("empty"), AssemblyBuilderAccess.Save, folder);
            TypeBuilder type = assembly.DefineDynamicModule("empty", "empty.exe").DefineType("Program");
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            // A method body needs at least a return instruction before its type can be created.
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            // The entry point must be set before Save, or the saved file would be a library that
            // ExecuteAssembly cannot run.
            assembly.SetEntryPoint(main);
            assembly.Save("empty.exe");
            return Path.Combine(folder, "empty.exe");
        }

        [Fact]
        public void RawImageAdjusterChangesAPage()
        {
            // A uniform grey of 100 makes the brightness change easy to measure at any pixel.
            string path = Image("gray.png", 20, 20, Color.FromArgb(100, 100, 100), Color.FromArgb(100, 100, 100));
            OnUiThread(() =>
            {
                var adjuster = new IGRawImageAdjuster();
                ImGearPage page = Load(path);
                using (FileStream stream = File.OpenRead(path))
                    adjuster.Configure(stream);
                // PreLoadRun shows a modal dialog. The timer is started first so that it ticks
                // inside that dialog's message loop and picks the Adjust option.
                WhenShown<IGRawImageLoadingModesBox>(box => ((RadioButton)box.Controls["Adjust"]).Checked = true);
                Assert.Equal(DialogResult.OK, adjuster.PreLoadRun(null));
                // Brightness 50 is expected to raise the grey of 100 into the 200 to 255 range
                // checked below.
                WhenShown<IGRawImageAdjustBox>(box => ((TrackBar)box.Controls["brightness"]).Value = 50);
                Assert.Equal(DialogResult.OK, adjuster.PostLoadRun(null, page));
                adjuster.Cleanup();
                // The thumbnail is 4x4, so pixel (2,2) samples the middle of the adjusted page.
                var pixel = ((Bitmap)IGThumbnail.Create(page, 4, 4, Color.Black, 96, 96)).GetPixel(2, 2);
                Assert.InRange(pixel.R, 200, 255);
            });
        }

        [Fact]
        public void RecognitionZoneToolBarAddsAndRemovesAZone()
        {
            // This test shows no form, so it runs on the test thread without OnUiThread.
            var toolBar = new ImGearRecZoneGUICustomToolBar();
            var zone = new ImGearRecZone();
            var button = new ImGearRecZoneGUICustomBtnParam("Zone", 50, new ImGearRGBQuad(0, 0, 255), zone, ImGearRecZoneGUIType.OCR, ImGearRecZoneGUIMatchingFlags.MATCH_ALL);
            toolBar.AddCustomizedButton(button, ImGearRecZoneGUIType.OCR, 0);
            Assert.True(toolBar.ButtonIsCustomized(ImGearRecZoneGUIType.OCR));
            ImGearRecZone clone = toolBar.GetCustomizedButtonParam(ImGearRecZoneGUIType.OCR).GetZoneModelClone();
            Assert.NotSame(zone, clone);
            Assert.Equal(zone.Type, clone.Type);
            toolBar.HideButton(ImGearRecZoneGUIType.OCR);
            Assert.True(toolBar.ButtonIsHidden(ImGearRecZoneGUIType.OCR));
            toolBar.UnHideButton(ImGearRecZoneGUIType.OCR);
            Assert.False(toolBar.ButtonIsHidden(ImGearRecZoneGUIType.OCR));
        }

        /// <summary>
        /// The bitmap's left half is filled with the left colour and its right half with the right
        /// colour. The fill starts at width/2 and covers width - width/2 pixels, so an odd width
        /// such as 5 puts 2 columns on the left and 3 on the right.
        /// </summary>
        private string Image(string name, int width, int height, Color left, Color right, ImageFormat format = null)
        {
            string path = Path.Combine(dir, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // Clearing to the left colour first covers the whole bitmap, so only the right
                    // half then needs to be drawn.
                    g.Clear(left);
                    using (var brush = new SolidBrush(right))
                        g.FillRectangle(brush, width / 2, 0, width - width / 2, height);
                }
                bitmap.Save(path, format ?? ImageFormat.Png);
            }
            return path;
        }

        /// <summary>An uncompressed RGB TIFF of black pages of these sizes.</summary>
        private static byte[] RgbTiff(params Size[] pages)
        {
            // Each page is written as a directory of 9 entries, then the offset of the next
            // directory, then three bits-per-sample values, then zeroed pixel data.
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[] { 73, 73, 42, 0 });
            // The first directory starts at offset 8, just past the eight bytes written so far.
            writer.Write(8);
            for (int i = 0; i < pages.Length; i++)
            {
                Size page = pages[i];
                // bits is the directory start plus its 2-byte count, nine 12-byte entries and the
                // 4-byte next offset. pixels follows the 6 bytes of bits-per-sample. For the
                // test's pages: the first directory at 8 gives bits 122, pixels 128 and size
                // 60*40*3 = 7200. The second directory at 7328 gives bits 7442 and pixels 7448.
                int bits = (int)stream.Position + 2 + 9 * 12 + 4, pixels = bits + 6, size = page.Width * page.Height * 3;
                writer.Write((short)9);
                // Each entry is a tag, a type, a count and a value. The bits-per-sample entry has
                // a count of 3 and points to the three shorts at the bits offset.
                foreach (int[] tag in new[] { new[] { 256, 4, 1, page.Width }, new[] { 257, 4, 1, page.Height }, new[] { 258, 3, 3, bits }, new[] { 259, 3, 1, 1 },
                    new[] { 262, 3, 1, 2 }, new[] { 273, 4, 1, pixels }, new[] { 277, 3, 1, 3 }, new[] { 278, 4, 1, page.Height }, new[] { 279, 4, 1, size } })
                {
                    writer.Write((short)tag[0]);
                    writer.Write((short)tag[1]);
                    writer.Write(tag[2]);
                    writer.Write(tag[3]);
                }
                // The next-directory offset is the end of this page's pixels, for example 128 +
                // 7200 = 7328. The last page writes 0, which ends the chain.
                writer.Write(i + 1 < pages.Length ? pixels + size : 0);
                // The three 8-bit samples are written as raw little-endian shorts at the bits
                // offset.
                writer.Write(new short[] { 8, 8, 8 }.SelectMany(BitConverter.GetBytes).ToArray());
                writer.Write(new byte[size]);
            }
            return stream.ToArray();
        }

        /// <summary>
        /// Only page 0 of the file is loaded.
        /// </summary>
        private static ImGearPage Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return ImGearFileFormats.LoadPage(stream, 0);
        }

        /// <summary>
        /// The fixed 300x200 client area sets the sizes that docked controls take. The single
        /// DoEvents lets handles and layout settle before a test reads them.
        /// </summary>
        private static Form Show(params Control[] controls)
        {
            var form = new Form { ClientSize = new Size(300, 200) };
            form.Controls.AddRange(controls);
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The view draws itself into an off-screen bitmap of its own size, so pixels can be read
        /// without capturing the screen.
        /// </summary>
        private static Bitmap Snapshot(ImGearPageView view)
        {
            var bitmap = new Bitmap(view.Width, view.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
                view.Display.DrawEx(view, g, true);
            return bitmap;
        }

        /// <summary>
        /// The sequence is: a hover with no button, a left press, a move with the left button held,
        /// then a release. Equal start and end points make this a click.
        /// </summary>
        private static void Drag(ImGearARTForms art, int x0, int y0, int x1, int y1)
        {
            art.MouseMove(null, new MouseEventArgs(MouseButtons.None, 0, x0, y0, 0));
            art.MouseDown(null, new MouseEventArgs(MouseButtons.Left, 1, x0, y0, 0));
            art.MouseMove(null, new MouseEventArgs(MouseButtons.Left, 0, x1, y1, 0));
            art.MouseUp(null, new MouseEventArgs(MouseButtons.Left, 1, x1, y1, 0));
        }

        /// <summary>
        /// Only the form's direct children are searched. A name that is missing or belongs to
        /// another control type throws here.
        /// </summary>
        private static void Click(Form form, string name)
        {
            Control control = form.Controls[name];
            if (control is Button button)
                button.PerformClick();
            else
                ((RadioButton)control).PerformClick();
        }

        /// <summary>
        /// The search is recursive, and Single requires exactly one control of that name.
        /// </summary>
        private static string Text(Control parent, string name)
        {
            return parent.Controls.Find(name, true).Single().Text;
        }

        /// <summary>
        /// This calls Control's protected handler whose parameter type exactly matches the runtime
        /// type of the event arguments.
        /// </summary>
        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>Acts on the next dialog of that type once it shows, then closes it with OK.</summary>
        private static void WhenShown<T>(Action<T> act) where T : Form
        {
            // A Windows Forms timer ticks on the message loop of the thread that made it, so its
            // ticks also run while a modal dialog on that thread is open.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog == null)
                    return;
                timer.Stop();
                act(dialog);
                // Setting DialogResult on a modal dialog closes it, and the dialog's caller sees
                // OK.
                dialog.DialogResult = DialogResult.OK;
            };
            timer.Start();
        }

        /// <summary>
        /// The wait ends after 10 seconds without throwing. A condition still unmet is reported by
        /// the assertion that follows.
        /// </summary>
        private static void Pump(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // Each pass handles pending messages and then sleeps 10 ms, so asynchronous control
            // work can finish without a busy loop.
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Windows Forms controls need a single-threaded apartment. Each call therefore gets a
        /// fresh STA thread, and the caller blocks until it ends.
        /// </summary>
        private static void OnUiThread(Action action)
        {
            Exception failure = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
            });
            // The apartment state must be set before Start; it cannot be changed once the thread
            // runs.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The exception is rethrown on the test thread with its original stack trace, so xunit
            // reports the real failure.
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }
    }
}
