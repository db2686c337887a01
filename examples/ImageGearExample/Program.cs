// Example: opens the image file named on the command line in part 002's page view, with the pan
// window, the thumbnails of the image's folder and the ART toolbar.
// Run: xvfb-run -a mono examples/ImageGearExample/bin/Debug/ImageGearExample.exe picture.png
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ImageGear.ART.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using ImageGear.Windows.Forms.Thumbnails;

namespace ImageGearExample
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Exits with code 2 and prints the usage line unless there is exactly one argument and
            // it names an existing file, so a missing argument and a missing file are handled the
            // same way.
            if (args.Length != 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: mono ImageGearExample.exe IMAGE-FILE");
                return 2;
            }
            // The path is made absolute so that the form can take the thumbnails' folder from it;
            // GetDirectoryName of a bare "picture.png" would give an empty string.
            Application.Run(new ViewerForm(Path.GetFullPath(args[0])));
            return 0;
        }
    }

    internal class ViewerForm : Form
    {
        private readonly ImGearPageView view = new ImGearPageView { Dock = DockStyle.Fill, BackColor = Color.DimGray };
        private readonly ImGearPageView panView = new ImGearPageView { Dock = DockStyle.Top, Height = 180 };
        private readonly ImGearThumbnailCtl thumbnails = new ImGearThumbnailCtl { Dock = DockStyle.Fill };
        private readonly ImGearPan pan = new ImGearPan();
        private readonly ImGearARTForms art;

        public ViewerForm(string path)
        {
            Text = "ImageGear example - " + Path.GetFileName(path);
            ClientSize = new Size(1000, 700);
            Panel side = new Panel { Dock = DockStyle.Right, Width = 260 };
            side.Controls.Add(thumbnails);
            side.Controls.Add(panView);
            // Docking is laid out from the last-added control back to the first. The side panel
            // therefore takes its 260 pixels on the right before the main view fills the rest, and
            // panView takes its top strip before the thumbnails fill the space below it.
            Controls.Add(view);
            Controls.Add(side);

            view.Page = Load(path);
            // The ART layer is created after the view has its page, and its mark page is given to
            // the display so that the marks are drawn over the image.
            art = new ImGearARTForms(view, ImGearARTToolBarModes.ART30);
            view.Display.ARTPage = art.Page;
            // Mouse events on the view are passed to the ART layer, which uses them to draw and
            // select marks.
            view.MouseDown += art.MouseDown;
            view.MouseMove += art.MouseMove;
            view.MouseUp += art.MouseUp;

            pan.SourceView = view;
            pan.DestinationView = panView;

            thumbnails.ItemDoubleClicked += delegate(object sender, ImGearThumbnailItemEventArgs e)
            {
                // A double-clicked thumbnail replaces the page in both views, and the marks are
                // cleared because they belonged to the previous image.
                view.Page = panView.Page = e.Item.Page;
                art.Page.RemoveMarks();
                view.Update();
            };
            thumbnails.DirectoryAppend(Path.GetDirectoryName(path), "*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff");
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // The toolbar is placed in OnShown and not in the constructor, so that it is
            // positioned from the form's screen location once the form is shown.
            art.ToolBar.StartPosition = FormStartPosition.Manual;
            art.ToolBar.Location = new Point(Left + 8, Top + 8);
            art.ToolBar.Show();
        }

        private static ImGearPage Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
                return ImGearFileFormats.LoadPage(stream, 0);
        }
    }
}
