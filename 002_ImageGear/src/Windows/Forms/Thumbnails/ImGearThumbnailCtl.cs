/*
 * Hosts a scrolling grid of thumbnail items inside a docked ThumbPanel and fills it from files,
 * folders, single pages and documents. Items are laid out left to right in rows. Every add path
 * ends in PrvAddItem, which marshals to the UI thread when needed, positions the item, and adds it
 * both to the items list and to the panel's controls. The public append methods, and the drop
 * handler, then call SortItems, which reorders that list and lays every item out again. Size,
 * spacing, colour and layout setters push each change to all existing items. Rubber-band and click
 * selection live in the nested Selection class, dragging out as file names lives in DragDropItems,
 * and drops are accepted back either as rebuilt items or as files to load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms.Thumbnails {
#region public classes
	public class ImGearThumbnailCtl : UserControl, IImGearThumbnailCtl
	{
		// private class variables
		private bool flat = false;
		/// <summary>
		/// Items in display order. SetItemLocation places them in exactly this order, so sorting or
		/// removing entries here changes where each one appears on screen.
		/// </summary>
		private ArrayList items = new ArrayList();
		private int itemWidth = 100;
		private int itemHeight = 100;
		private int xSpacing = 20;
		private int ySpacing = 20;
		private int borderWidth = 3;
		private int titleHeight = 40;
		private int shadowWidth = 3;
		private bool showTitles = true;
		/// <summary>
		/// Holds the rubber-band state across the panel's mouse down, move and up handlers, which
		/// must arrive in that order for the overlay to be created, resized and closed.
		/// </summary>
		private Selection selection = new Selection();
		/// <summary>
		/// Holds the drag state across an item's mouse down and the following mouse moves, and also
		/// tells the drop handler that a drag started here is still running.
		/// </summary>
		private DragDropItems dragDropItems = new DragDropItems();
		private bool allPages = true;
		private bool showMagnify = true;
		private float zoomFactor = 2.5F;
		private bool multiSelect = true;
		private int interior = 1;
		private System.Drawing.Color selectionBackColor;
		private System.Drawing.Color selectionForeColor;
		private int leftMargin = 20;
		private int topMargin = 20;
		private ImGearDragDropOptions dragDropOptions;
		private System.Drawing.Color highlightBackColor;
		private System.Drawing.Color highlightForeColor;
		private bool vertScrollBar = true;
		private bool autoFocus;
		/// <summary>
		/// Consulted only when sort is UserSort. If it is null, SortItems falls back to
		/// ItemsComparer, which treats every pair as equal for that option.
		/// </summary>
		private IComparer sortComparer;
		/// <summary>
		/// The last sort option applied. The append methods and the drop handler re-apply it after
		/// adding items, so new items land in sorted position.
		/// </summary>
		private ImGearSortOptions sort = ImGearSortOptions.None;

		// event handlers
		private ImGearThumbnailItemEventHandler OnItemDoubleClickedEvent;
		private ImGearThumbnailItemEventHandler OnItemClickedEvent;
		private ImGearThumbnailItemEventHandler OnItemBeforeDeleteEvent;
		private ImGearThumbnailItemEventHandler OnItemAfterCreateEvent;
		private ImGearThumbnailBeforeLoadEventHandler OnItemBeforeLoadEvent;
		private ImGearThumbnailAfterLoadEventHandler OnItemAfterLoadEvent;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The inner scrolling panel that actually parents the item controls. BackColor,
		/// BorderStyle and AutoScroll on this control read and write this panel.
		/// </summary>
		private ThumbPanel listPanel;

		public ImGearThumbnailCtl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}



		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listPanel = new ThumbPanel();
			this.SuspendLayout();
			// 
			// listPanel
			// 
			listPanel.AutoScroll = true;
			listPanel.BackColor = System.Drawing.SystemColors.Window;
			listPanel.BorderStyle = BorderStyle.Fixed3D;
			listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			listPanel.Location = new System.Drawing.Point(0, 0);
			listPanel.Name = "listPanel";
			listPanel.Size = new System.Drawing.Size(358, 310);
			listPanel.TabIndex = 0;
			listPanel.SizeChanged += new System.EventHandler(this.listPanel_SizeChanged);
			listPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseUp);
			listPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseMove);
			listPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
			// 
			// ThumbnailCtl
			// 
			this.AllowDrop = true;
            this.AutoScroll = true;
			this.Controls.Add(this.listPanel);
			this.Name = "ThumbnailCtl";
			this.Size = new System.Drawing.Size(358, 310);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragEnter);
			this.DragLeave += new System.EventHandler(this.ThumbnailCtl_DragLeave);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragDrop);
			this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ThumbnailCtl_QueryContinueDrag);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragOver);
			this.ResumeLayout(false);
		}
		#endregion

		#region public properties

		#region ImGear standard properties: hide browsable, and re-implement properties
		#region hide browsable
		[Browsable (false)]
		public override System.Drawing.Font Font
		{
			get { return base.Font; }
			set { base.Font = value; }
		}

		[Browsable (false)]
		public override System.Drawing.Color ForeColor
		{
			get { return base.ForeColor; }
			set { base.ForeColor = value; }
		}

		[Browsable (false)]
		public override System.Windows.Forms.RightToLeft RightToLeft
		{
			get { return base.RightToLeft; }
			set { base.RightToLeft = value; }
		}
		#endregion

		#region re-implement properties
		/// <summary>
		/// Uses the inner panel's colour rather than the UserControl's own, then has every item
		/// refresh its colours.
		/// </summary>
		[Category("Appearance")]
		public override System.Drawing.Color BackColor
		{
			get { return listPanel.BackColor; }
			set	
			{ 
				listPanel.BackColor = value; 
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}

		[Category("Appearance")]
		public System.Windows.Forms.BorderStyle BorderStyle
		{
			get { return listPanel.BorderStyle; }
			set	{ listPanel.BorderStyle = value; }
		}

		/// <summary>
		/// Stores the value as the base control's Font, which the hidden Font property also
		/// exposes. The items then refresh through the colours-only update.
		/// </summary>
		[Category("Appearance")]
		public System.Drawing.Font TitleFont
		{
			get { return base.Font; }
			set	
			{ 
				base.Font = value; 
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}
		#endregion
		#endregion

		#region IImGearThumbnailCtl properties

		#region properties

		/// <summary>
		/// Setting this resizes every existing item and then relays them all out, because the row
		/// breaks depend on item width.
		/// </summary>
		[Category("Items"),
		Description("Gets or sets the width of the Thumbnail items.")]
		public int ItemWidth
		{
			get { return itemWidth; }
			set	
			{ 
				itemWidth = value;
				SetItemWidth();
			}
		}

		/// <summary>
		/// Like ItemWidth: every item is resized, then all are repositioned, since row height
		/// drives the vertical step.
		/// </summary>
		[Category("Items"),
		Description("Gets or sets the height of the Thumbnail items.")]
		public int ItemHeight
		{
			get { return itemHeight; }
			set	
			{ 
				itemHeight = value;
				SetItemHeight();
			}
		}

		/// <summary>
		/// Changing the spacing only moves items; their sizes stay as they are.
		/// </summary>
		[Category("Appearance"),
		Description("Gets or sets the space in pixels between the left edge of one Thumbnail item and the right edge of the adjacent item of the control.")]
		public int XSpacing
		{
			get { return xSpacing; }
			set
			{
				xSpacing = value;
				SetItemLocation();
			}
		}


		[Category("Appearance"),
		Description("Gets or sets the space in pixels between the top edge of one Thumbnail item and the bottom edge of the adjacent item above and below.")]
		public int YSpacing
		{
			get { return ySpacing; }
			set	
			{ 
				ySpacing = value;
				SetItemLocation();
			}
		}


		/// <summary>
		/// BorderWidth, TitleHeight, ShadowWidth, Flat, ShowTitles and Interior all store their
		/// value and then ask every item for a layout-only update.
		/// </summary>
		[Category("Items"),
		Description("Gets or sets the width, in pixels, of the border that surrounds each Thumbnail item in the control.")]
		public int BorderWidth
		{
			get { return borderWidth; }
			set	
			{ 
				borderWidth = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		[Category("Items"),
		Description("Gets or sets the height, in pixels, of the Title bar for each Thumbnail item.")]
		public int TitleHeight
		{
			get { return titleHeight; }
			set	
			{ 
				titleHeight = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		[Category("Items"),
		Description("Gets or sets the width, in pixels, of the shadow drawn below and to the right of each Thumbnail item in the control.")]
		public int ShadowWidth
		{
			get { return shadowWidth; }
			set	
			{ 
				shadowWidth = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		[Category("Items"),
		Description("Gets or sets a value indicating whether a two-dimensional shadow is displayed for all Thumbnail item objects.")]
		public bool Flat
		{
			get	{ return flat; }
			set	
			{ 
				flat = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		[Category("Items"),
		Description("Gets or sets a value indicating whether to display each thumbnail item's title.")]
		public bool ShowTitles
		{
			get	{ return showTitles; }
			set	
			{ 
				showTitles = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		/// <summary>
		/// PrvFileAppend reads this for each page after the first. When it is false, only page 0 of
		/// a multi-page file becomes an item.
		/// </summary>
		[Category("Items"),
		Description("Gets or sets a value indicating whether to append all pages from the source files being loaded on loop.")]
		public bool AllPages
		{
			get	{ return allPages; }
			set	{ allPages = value; }
		}

		[Browsable (false), 
		Description("Returns the total number of Thumbnail items currently in the control.")]
		public int Count
		{
			get	{ return items.Count; }
		}

		[Description(""), 
		Category("Behavior")]
		public bool ShowMagnify
		{
			get	{ return showMagnify; }
			set	{ showMagnify = value; }
		}

		/// <summary>
		/// Values are clamped to the range 1 to 50. For example, 0.5 is stored as 1, 80 is stored
		/// as 50, and 2.5 is kept as is.
		/// </summary>
		[Description(""), 
		Category("Behavior")]
		public float ZoomFactor
		{
			get	{ return zoomFactor; }
			set
			{
				float fZFact = value;
				
				if (value < 1)
					fZFact = 1.0f;
				if (value > 50)
					fZFact = 50.0f;
				zoomFactor = fZFact;
			}
		}

		[Description("Determines whether the user can select multiple Thumbnail items at the same time."), 
		Category("Behavior")]
		public bool MultiSelect
		{
			get	{ return multiSelect; }
			set { multiSelect = value; }
		}

		[Description("Background color used for the Title of selected Thumbnail item."), 
		Category("Items")]
		public System.Drawing.Color SelectionBackColor
		{
			get { return selectionBackColor; }
			set { selectionBackColor = value; UpdateAllItems(ItemUpdateOptions.ColorsOnly);}
		}

		[Description("Foreground color used for the Title of selected Thumbnail item."), 
		Category("Items"),]
		public System.Drawing.Color SelectionForeColor
		{
			get { return selectionForeColor; }
			set { selectionForeColor = value; UpdateAllItems(ItemUpdateOptions.ColorsOnly);}
		}

		[Category("Appearance"),
		Description("Specifies the style of the border around a Thumbnail item. The user may also control this by dragging the Thumbnail item borders.")]
		public int Interior
		{
			get { return interior; }
			set
			{
				interior = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}

		[Category("Behavior"),
		Description("Sets or gets a value indicating whether the Thumbnail items can be dragged by the user.")]
		public ImGearDragDropOptions DragDropOptions
		{
			get { return dragDropOptions; }
			set { dragDropOptions = value; }
		}

		[Category("Items"),
		Description("Background color used for the Title of highlighted Thumbnail item.")]
		public System.Drawing.Color HighlightBackColor
		{
			get { return highlightBackColor; }
			set { highlightBackColor = value; UpdateAllItems(ItemUpdateOptions.ColorsOnly); }
		}

		[Category("Items"),
		Description("Foreground color used for the Title of highlighted Thumbnail item.")]
		public System.Drawing.Color HighlightForeColor
		{
			get { return highlightForeColor; }
			set { highlightForeColor = value; UpdateAllItems(ItemUpdateOptions.ColorsOnly); }
		}

		/// <summary>
		/// Every assignment, including the one in InitializeComponent, goes to vertScrollBar and to
		/// the inner panel. The UserControl's own base AutoScroll is never set through this
		/// property.
		/// </summary>
		[Category("Appearance"),
		Description("Indicates whether a vertical scroll bar is to be displayed.")]
		public override bool AutoScroll
		{
			get { return vertScrollBar; }
			set
			{
				vertScrollBar = value;
				listPanel.AutoScroll = value;
			}
		}

		[Category("Appearance"),
		Description("Specifies the distance between the left edge of the Thumbnail items and the left border of the control.")]
		public int LeftMargin
		{
			get { return leftMargin; }
			set
			{
				leftMargin = value;
				SetItemLocation();
			}
		}

		[Category("Appearance"),
		Description("The distance between the top side of the Thumbnail items and the top border of the control.")]
		public int TopMargin
		{
			get { return topMargin; }
			set
			{
				topMargin = value;
				SetItemLocation();
			}
		}

		[Category("Behavior"),
		Description("Change focus to the user control when you drag and drop an item.")]
		public bool AutoFocus
		{
			get { return autoFocus; }
			set 
			{
				autoFocus = value;
			}
		}

		/// <summary>
		/// Setting this sorts at once. SortItems stores the option even when it is None, and None
		/// leaves the current order untouched.
		/// </summary>
		[Category("Items"),
		Description("Specifies the sort options for the Thumbnail items.")]
		public ImGearSortOptions Sort
		{
			get { return sort; }
			set
			{
				SortItems(value);
			}
		}

		[Browsable (false), 
		Description("IComparer object used for sorting the thumbnail items when Sort is set to ImGearSortOptions.UserSort.")]
		public IComparer SortComparer
		{
			get { return sortComparer; }
			set { sortComparer = value; }
		}
		#endregion

		#region methods
		/// <summary>
		/// Loads synchronously on the calling thread, then re-sorts the whole list.
		/// </summary>
		[Description("Appends one or more files to the Thumbnail.")]
		public void FileAppend(ImGearLoadingSelection Selection)
		{
			PrvFileAppend(Selection);
			SortItems(sort);
		}

		[Description("Appends one or more files to the Thumbnail.")]
		private void PrvFileAppend(ImGearLoadingSelection Selection)
		{
			// Skipped once the control is disposed, so that late background work adds nothing.
			if (IsDisposed)
				return;
			try 
			{
                // The cast means only local-file sources load here. Any exception from the cast,
                // from opening, from counting pages or from a handler lands in the catch at the
                // end and drops the rest of the file.
                using (System.IO.FileStream inputStream = ((ImGearLocalFile)Selection.File).OpenToRead())
                {
                    int pages = ImGearFileFormats.GetPageCount(inputStream, Selection.Format);

                    // One before-load event is raised per file, with no page and page index 0. A
                    // handler that sets Skip drops every page of that file.
                    ImGearThumbnailBeforeLoadEventArgs Event = new ImGearThumbnailBeforeLoadEventArgs(Selection, null, 0, false);
                    OnItemBeforeLoad(this, Event);

                    if (Event.Skip == true)
                        return;

                    for (int i = 0; i < pages; i++)
                    {
                        if (!AllPages && i > 0)
                            break;

                        ImGearThumbnailItem item = new ImGearThumbnailItem(this, Selection, Selection.File.Path, i);

                        // Titles get a page suffix only for files with more than one page. For
                        // example, a 3-page file yields titles ending ", page 0" through ", page
                        // 2".
                        if (pages != 1)
                            item.Title = item.Title + ", page " + i.ToString();

                        ImGearThumbnailAfterLoadEventArgs Event2 = new ImGearThumbnailAfterLoadEventArgs(null, false);

                        // Handlers see the after-load and after-create events even for an item
                        // that the after-load Skip then discards.
                        OnItemAfterLoad(this, Event2);

                        OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(item));

                        if (Event2.Skip == true)
                            continue;

                        PrvAddItem(item);
                        // PrvAddItem already updates the item on the UI thread. This extra Update
                        // is skipped when either the panel or the item would need Invoke.
                        if (!listPanel.InvokeRequired && !item.InvokeRequired)
                        {
                            item.Update();
                        }
                    }
                }
            } catch
            {
                // skip images that cannot be loaded
            }
		}

		/// <summary>
		/// Returns immediately. Files are added on a pool thread, one by one, and the final sort
		/// happens later, so Count may still be growing after this call returns.
		/// </summary>
		[Description("Appends the files from a specified directory with the given filters.")]
		public void DirectoryAppend(string Dir, string Filters)
		{
			//directory append will run as a separate thread in the background
			AppendDirDelegate appendDir = new AppendDirDelegate(PrvDirectoryAppend);
			appendDir.BeginInvoke(Dir, Filters, null, null);
		}

		private void PrvDirectoryAppend(string Dir, string Filters)
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(Dir);
				// A null or empty filter string appends nothing and skips the sort. An invalid
				// directory throws inside GetFiles and is swallowed by the outer catch.
				if (di != null && Filters != null && Filters.Length > 0)
				{
					// Filters are split on ';' or ','. For example, "*.tif;*.jpg" gives two
					// GetFiles patterns. A file matching more than one pattern is appended once
					// per match.
					char[] delims = {';', ','};
					string[] filtersArray = Filters.Split(delims);

					for (int filterNumber = 0; filterNumber < filtersArray.Length; filterNumber++)  // for each filter
					{
						// Checked between filters and again between files, so disposing the
						// control stops the loop at the next file.
						if (IsDisposed)
							break;

						FileInfo[] fis = di.GetFiles(filtersArray[filterNumber]);

						if (fis != null)
						{
							foreach (FileInfo fi in fis)
							{
								if (IsDisposed)
									break;

								ImGearLoadingSelection Selection = MakeSelection(fi.FullName);

								if (Selection != null)
									PrvFileAppend(Selection); //we are running this method inside a new thread, and this operation is synchronous (block until we return)
							}
						}
					}

					// The sort touches the panel's controls, so it is marshalled to the UI thread
					// when this runs on the pool thread.
					if (InvokeRequired)
						Invoke((MethodInvoker)delegate { SortItems(sort); });
					else
						SortItems(sort);
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Returns null when the path cannot be opened (for example a folder or a locked file),
		/// when format detection throws, or when the detected ID is the enum's default value.
		/// </summary>
		private ImGearLoadingSelection MakeSelection(string fileName)
		{
            // A folder, or a file that is locked or cannot be read, gives no selection.
            System.IO.FileStream openedStream;
            try
            {
                openedStream = new ImGearLocalFile(fileName).OpenToRead();
            }
            catch
            {
                return null;
            }

            // The stream opened only for detection is closed by this using. The returned selection
            // wraps a new ImGearLocalFile, which PrvFileAppend opens again.
            using (System.IO.FileStream inputStream = openedStream)
            {	//see if we can load this file
                ImGearFormats fileFormat;
                IImGearFormat detectedFormat = null;
                try
                {
                    detectedFormat = ImGearFileFormats.Detect(inputStream);
                }
                catch
                {
                    //cannot detect format / cannot load this file
                    return null;
                }

                if (detectedFormat == null || detectedFormat.ID == default(ImGearFormats))
                {	//cannot detect format / cannot load this file
                    return null;
                }

                fileFormat = detectedFormat.ID;
                return new ImGearLoadingSelection(new ImGearLocalFile(fileName), fileFormat);
            }
		}

		[Description("Deletes all the Thumbnail items in the control.")]
		public void DeleteAllItems()
		{
			// Each item gets ItemBeforeDelete and is detached before the list is cleared. The
			// relayout that follows then has nothing to place.
			foreach (ImGearThumbnailItem item in items)
			{
				OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(item));
				// Clearing Parent removes the item control from the panel. The mouse and click
				// handlers attached in PrvAddItem stay attached to it.
				item.Parent = null;
			}

			items.Clear();
			SetItemLocation();
		}

		[Description("Removes the specified Thumbnail item from the control.")]
		public void DeleteItem(ImGearThumbnailItem item)
		{
			// An item that is not in the list still raises the event and is detached, because
			// ArrayList.Remove simply ignores a missing entry.
			OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(item));
			item.Parent = null;
			items.Remove(item);
			SetItemLocation();
		}

		[Description("")]
		private void UpdateAllItems(ItemUpdateOptions updateOptions)
		{
			foreach (ImGearThumbnailItem item in items)
			{
				item.UpdateVisuals(updateOptions); 
			}
		}

		[Description("Forces a Thumbnail item to rescan all its associated image content.")]
		public void ReloadAll()
		{
			foreach (ImGearThumbnailItem item in items)
			{
				item.Reload(); 
			}
		}

		[Description("Returns an item from the control referenced by it's Index.")]
		public ImGearThumbnailItem Item(int Index)
		{
			// An out-of-range index returns null instead of throwing. For example, Item(Count) is
			// null.
			if (Index < 0 || Index >= items.Count)
				return null;

			return (ImGearThumbnailItem)items[Index];
		}

		[Description("Reload and update a single Thumbnail item.")]
		public void ReloadItem(ImGearThumbnailItem Item)
		{
			// Reloads the given item whether or not it belongs to this control. A null argument
			// throws.
			Item.Reload();
		}

		[Description("Appends a Page to the Thumbnail control.")]
		public void PageAppend(ImGearPage PageToAppend, string Name)
		{
			// A null page adds nothing, but the list is still re-sorted. Passing -1 for both
			// indexes and no source marks the item as page-only, so dragging it out yields no file
			// name.
			if (PageToAppend != null)
			{
				PrvPageAppend(null, PageToAppend, Name, -1, -1, default(ImGearFormats));
			}
			SortItems(sort);
		}

		[Description("Appends all the pages of a Document to the Thumbnail control.")]
		public void DocumentAppend(ImGearDocument DocumentToAppend, string Name)
		{
			// Each page is named "Name: page i" and goes through the before-load Skip check on its
			// own. A null document throws before anything is added.
			for (int i = 0; i < DocumentToAppend.Pages.Count; i++)
			{
				string nameI = Name + ": page " + i.ToString();
				PrvPageAppend(null, DocumentToAppend.Pages[i], nameI, -1, -1, default(ImGearFormats));
			}
			SortItems(sort);
		}

		#endregion

		#endregion

		#endregion

		#region private methods
		private void SetItemLocation()
		{			
			SetItemLocation(null);
		}

		/// <summary>
		/// Places items in rows, walking the whole list even when only curitm is to be moved,
		/// because each position depends on every item before it. top starts at the scroll offset,
		/// which is negative once scrolled, so positions stay in panel client coordinates. After
		/// placing an item, the test asks whether one more item of the same width would still fit.
		/// Example with 100-wide items, 20 spacing, 3 shadow, no scroll bar and a 358-wide panel:
		/// the item at 20 gives 243 &lt; 358, so the next goes at 140; 140 gives 363, so the next
		/// wraps back to 20 on a new row.
		/// </summary>
		private void SetItemLocation(ImGearThumbnailItem curitm)
		{
			int left = leftMargin;
			int top = topMargin + listPanel.AutoScrollPosition.Y;
			int vScrollWidth;

			foreach (ImGearThumbnailItem item in items)
			{
				if (item == curitm || curitm == null)
					item.Location = new Point(left, top); 
				
				// Scroll bar width is reserved only while the panel is actually showing a vertical
				// scroll bar.
				vScrollWidth = (listPanel.VScroll ? SystemInformation.VerticalScrollBarWidth : 0);

				if (left + item.Size.Width * 2 + xSpacing + vScrollWidth + shadowWidth < listPanel.Width)
					left += item.Size.Width + xSpacing;
				else
				{
					left = leftMargin;
					top += item.Size.Height + ySpacing;				
				}
			}
		}
		
		private void SetItemWidth()
		{
			foreach (ImGearThumbnailItem item in items)
			{
				item.Width = itemWidth;
			}
			SetItemLocation();
		}

		private void SetItemHeight()
		{
			foreach (ImGearThumbnailItem item in items)
			{
				item.Height = itemHeight;
			}
			SetItemLocation();
		}

		private void listPanel_SizeChanged(object sender, EventArgs e)
		{		
			SetItemLocation();
		}

		#region ThumbnailDraw helpers
		/// <summary>
		/// Same event order as PrvFileAppend: before-load (which can skip), create the item,
		/// after-load, after-create, and only then honour the after-load Skip.
		/// </summary>
		protected void PrvPageAppend(ImGearLoadingSelection source, ImGearPage PageToAppend, string Name, int PageIndex, int Index, ImGearFormats Format)
		{
			//page before load event
			ImGearThumbnailBeforeLoadEventArgs Event = new ImGearThumbnailBeforeLoadEventArgs(source, PageToAppend, PageIndex, false);
			OnItemBeforeLoad(this, Event);
			if (Event.Skip == true)
				return;

			ImGearThumbnailItem item = new ImGearThumbnailItem(this, PageToAppend, 
				Name, 
				PageIndex, Format);

			//page after load event
			ImGearThumbnailAfterLoadEventArgs Event2 = new ImGearThumbnailAfterLoadEventArgs(PageToAppend, false);
			OnItemAfterLoad(this, Event2);

			//page after create event
			OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(item));

			if (Event2.Skip == true)
				return;

			PrvAddItem(item);
		}

		delegate void AddItemDelegate(ImGearThumbnailItem item);
		/// <summary>
		/// Calls itself again through Invoke when on another thread, so the list, the panel's
		/// controls and the handler wiring are only touched on the UI thread. Invoke blocks the
		/// worker until the add completes.
		/// </summary>
		private void PrvAddItem(ImGearThumbnailItem item)
		{
			if (!InvokeRequired) //if we are being called from another thread, Invoke
			{
				item.MouseDown += new MouseEventHandler(item_MouseDown);
				item.MouseMove += new System.Windows.Forms.MouseEventHandler(this.item_MouseMove);
				item.DoubleClick += new EventHandler(item_DoubleClick);
				item.Click += new EventHandler(item_Click);
				items.Add(item);

				// The item is appended to the list first, so SetItemLocation(item) finds it at the
				// end and computes its slot from all the items before it.
				SetItemLocation(item);
				listPanel.Controls.Add(item);
				item.Update();
			}
			else
			{
				AddItemDelegate addItem = new AddItemDelegate(PrvAddItem);
				Invoke(addItem, new object[] {item});
			}
		}

		/// <summary>
		/// Copies the list to an array, sorts it, and refills the list, then relays everything out.
		/// A null list or the None option just stores the option.
		/// </summary>
		private void SortItems(ImGearSortOptions sort)
		{
			this.sort = sort;
			if (items != null && sort != ImGearSortOptions.None)
			{
				Array al = items.ToArray(typeof(ImGearThumbnailItem));
				if (sort == ImGearSortOptions.UserSort && sortComparer != null)
				{
					Array.Sort(al, sortComparer);
				}
				else
				{
					Array.Sort(al, new ItemsComparer(sort));
				}
				items.Clear();
				items.AddRange(al);
				SetItemLocation();
			}
		}

		/// <summary>
		/// Orders items by title with String.Compare, which is culture-sensitive and places a null
		/// title before any string. The descending case negates that result. Options other than the
		/// two title orders compare every pair as equal.
		/// </summary>
		private class ItemsComparer : IComparer 
		{
			ImGearSortOptions sortOptions;
		
			public ItemsComparer(ImGearSortOptions sortOptions)
			{
				this.sortOptions = sortOptions;
			}

			int IComparer.Compare(Object o1, Object o2)
			{
				string title1 = ((ImGearThumbnailItem)o1).Title;
				string title2 = ((ImGearThumbnailItem)o2).Title;
				switch(sortOptions)
				{
					case ImGearSortOptions.TitleAscending:
						return String.Compare(title1, title2);
					case ImGearSortOptions.TitleDescending:
						return -String.Compare(title1, title2);
				}
				return 0;
			}
		}

		/// <summary>
		/// Returns a new list of the currently selected items, in display order. Callers can change
		/// selection while walking it.
		/// </summary>
		private ArrayList GetSelectedItems()
		{
			ArrayList selectedItems = new ArrayList();
		
			foreach (ImGearThumbnailItem item in this.items)
			{
				if (item.Selected == true)
				{
					selectedItems.Add(item);
				}
			}

			return selectedItems;
		}

		/// <summary>
		/// Raised only for presses on empty panel space, since presses on an item go to that item
		/// control. It starts a rubber band, which clears the selection and shows the overlay.
		/// </summary>
		private void OnMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			selection.Begin(this.items, e);
		}

		private void item_MouseDown(object sender, MouseEventArgs e)
		{				
			// Ctrl-click with MultiSelect adds to the selection. A plain click on an unselected
			// item clears the others. A click on an already selected item changes nothing, so a
			// drag can carry the whole selection. Every press arms the drag.
			selection.SelectItem(GetSelectedItems(), (ImGearThumbnailItem)sender, (ModifierKeys & Keys.Control) != 0 && multiSelect);
			dragDropItems.BeginDrag();
		}

		private void item_MouseMove(object sender, MouseEventArgs e)
		{
			// Drag returns true only when the target took a Move and the items were removed, so
			// the remaining items then close the gap.
			if (dragDropItems.Drag(this, items, GetSelectedItems()))
				SetItemLocation();
		}

		private void item_DoubleClick(object sender, EventArgs e)
		{
			OnItemDoubleClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
		}

		private void item_Click(object sender, EventArgs e)
		{
			OnItemClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
		}

		private void listPanel_MouseMove(object sender, MouseEventArgs e)
		{			
			// The control's screen rectangle is passed so the overlay cannot grow beyond the
			// control.
			selection.SelectItems(e, this.RectangleToScreen(this.ClientRectangle));
		}

		private void listPanel_MouseUp(object sender, MouseEventArgs e)
		{
			selection.End();
		}
		#endregion

		#region event related methods
		private void OnItemDoubleClicked(object sender, ImGearThumbnailItemEventArgs e)
		{
			if ( OnItemDoubleClickedEvent != null )
				OnItemDoubleClickedEvent( sender, e );
		}

		private void OnItemClicked(object sender, ImGearThumbnailItemEventArgs e)
		{
			if ( OnItemClickedEvent != null )
				OnItemClickedEvent( sender, e );
		}

		private void OnItemBeforeDelete(object sender, ImGearThumbnailItemEventArgs e)
		{
			if ( OnItemBeforeDeleteEvent != null )
				OnItemBeforeDeleteEvent( sender, e );
		}

		private void OnItemAfterCreate(object sender, ImGearThumbnailItemEventArgs e)
		{
			if ( OnItemAfterCreateEvent != null )
				OnItemAfterCreateEvent( sender, e );
		}

		private void OnItemBeforeLoad(object sender, ImGearThumbnailBeforeLoadEventArgs e)
		{
			if ( OnItemBeforeLoadEvent != null )
				OnItemBeforeLoadEvent( sender, e );
		}


		private void OnItemAfterLoad(object sender, ImGearThumbnailAfterLoadEventArgs e)
		{
			if ( OnItemAfterLoadEvent != null )
				OnItemAfterLoadEvent( sender, e );
		}
		#endregion

		#region Drag and drop methods
		/// <summary>
		/// isDrag is armed by an item mouse down and consumed by the first move made with the left
		/// button. isDrop stays true while DoDragDrop runs, so a drop back onto this same control
		/// is refused.
		/// </summary>
		private class DragDropItems
		{
			private bool   isDrag = false;
			private bool   isDrop = false;
			public DragDropItems()
			{}

			public bool IsDrop
			{
				get { return isDrop; }
			}

			public void BeginDrag()
			{
				isDrag = true;
			}

			private IDataObject FilesToClipboard(bool cut, ArrayList itemsToDrag)
			{	
				int numberOfFiles = 0;

				// Only items loaded from a file contribute a name. The count is taken first so the
				// array has no null gaps. Page-only items are left out, and if none remain, null
				// is returned and no drag starts.
				foreach (ImGearThumbnailItem item in itemsToDrag)
				{
					if (item != null && item.Source != null && item.Source.File != null)
						numberOfFiles++;
				}

				string[] fileNames = new string[numberOfFiles];
				int i = 0;
				foreach (ImGearThumbnailItem item in itemsToDrag)
				{
					if (item != null && item.Source != null && item.Source.File != null)
						fileNames[i++] = (string)item.Source.File.Path;
				}
				
				if (fileNames != null && fileNames.Length > 0)
				{
					IDataObject dataObject = new DataObject(DataFormats.FileDrop, fileNames);
					MemoryStream moveEffect = new MemoryStream(4);
					// "Preferred DropEffect" is a shell clipboard format holding a 4-byte value,
					// and only its low byte carries the effect flags. Drag always passes false, so
					// Copy|Link is written.
					byte[] bytes = {(byte) (cut ? DragDropEffects.Move : DragDropEffects.Copy | DragDropEffects.Link), 0, 0, 0};
					moveEffect.Write(bytes, 0, bytes.Length);
					dataObject.SetData("Preferred DropEffect", moveEffect);
					
					return dataObject;
				}
				return null;
			}

			public bool Drag(Control control, ArrayList allItems, ArrayList itemsToDrag)
			{			
				// Requires the flag set by BeginDrag and the left button still held, so moving
				// over an item without a prior press on it does nothing.
				if (isDrag && Control.MouseButtons == MouseButtons.Left)
				{
					isDrag = false;
					isDrop = true;
					IDataObject dataObj = FilesToClipboard(false, itemsToDrag);
					if ( dataObj != null)
					{
						// DoDragDrop blocks until the drop completes or is cancelled, and returns
						// the effect the target chose.
						DragDropEffects dde1 = control.DoDragDrop(dataObj, DragDropEffects.Copy | DragDropEffects.Move);
						isDrop = false;
						if ( dde1 == DragDropEffects.Move )
						{
							// The dragged items are removed without raising ItemBeforeDelete,
							// unlike DeleteItem.
							foreach (ImGearThumbnailItem item in itemsToDrag)
							{
								item.Parent = null;
								allItems.Remove( item);
							}
							return true;
						}
					}
					else
						isDrop = false;
				}
				return false;
			}
		}

		private void ThumbnailCtl_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			// Runs on this control as the drag source. It cancels an outgoing drag when the
			// options permit no dragging.
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drop)
				e.Action = System.Windows.Forms.DragAction.Cancel;
		}

		private void ThumbnailCtl_DragDrop(object sender, DragEventArgs e)
		{
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
				return;
	
			// A drop onto the control that started the drag is refused with no effect.
			if (dragDropItems.IsDrop)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// An ArrayList payload is read as thumbnail items. Each one is rebuilt for this
			// control from its source file, or from its page when it has no source.
			ArrayList draggedItems = (ArrayList)e.Data.GetData(typeof(ArrayList));
			
			ImGearThumbnailItem newItem;			
			if (draggedItems != null)
			{
				foreach (ImGearThumbnailItem item in draggedItems)
				{
					// Only a Copy or Move effect adds items. Any other effect adds nothing, but
					// the list is still re-sorted.
					if (e.Effect == DragDropEffects.Copy || e.Effect == DragDropEffects.Move)
					{
						// copy ImGearThumbnailItem
						if (item.Source != null)
							newItem = new ImGearThumbnailItem(this, item.Source, item.Title, item.PageNumber);
						else
							newItem = new ImGearThumbnailItem(this, item.Page, item.Title, item.PageNumber, item.Format);
						// The title is assigned again after construction, so the new item shows
						// the same text as the dragged one.
						newItem.Title = item.Title;
						PrvAddItem(newItem);
					}
				}
				SortItems(sort);
			}
			// could not get any draggedItems
			else 
			{	// assume got some file names
				// Files dropped from elsewhere are detected and loaded synchronously on the UI
				// thread, one at a time. Unreadable files are skipped by MakeSelection.
				Array droppedFiles = (Array)e.Data.GetData(DataFormats.FileDrop);
				if (droppedFiles != null)
				{
					foreach (object droppedFile in droppedFiles)
					{
						string fileName = droppedFile.ToString();
						ImGearLoadingSelection Selection = MakeSelection(fileName);
						if (Selection != null)
							PrvFileAppend(Selection);
					}
					SortItems(sort);
				}	
			}
		}

		private void ThumbnailCtl_DragEnter(object sender, DragEventArgs e)
		{
			// Blocks drops when the options permit only dragging or nothing. Otherwise the effect
			// is left for DragOver to choose.
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
				e.Effect = DragDropEffects.None;
		}


		private void ThumbnailCtl_DragLeave(object sender, EventArgs e)
		{
		}

		private void ThumbnailCtl_DragOver(object sender, DragEventArgs e)
		{
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// Data that is neither an item list nor a file drop leaves Effect unchanged.
			if (!e.Data.GetDataPresent(typeof(ArrayList)) && !e.Data.GetDataPresent(DataFormats.FileDrop))
				return;

			// In DragEventArgs.KeyState, bit 4 is Shift and bit 8 is Ctrl. Shift asks for Move and
			// Ctrl asks for Copy. Otherwise Copy is used when the source allows it, as the dropped
			// files are only read.
			if ((e.KeyState & 4) == 4 && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
			{
				e.Effect = DragDropEffects.Move;
			}
			else if ((e.KeyState & 8) == 8 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		#region Selection methods
		private class Selection
		{
			/// <summary>
			/// beginSelPoint is in panel client coordinates and is used to hit-test items. The two
			/// form points are screen coordinates for the overlay. Point.Empty means no band is
			/// active, so a press exactly at (0,0) starts no band.
			/// </summary>
			private Point beginSelPoint = Point.Empty;
			private Point endFormPoint  = Point.Empty;
			private Point beginFormPoint = Point.Empty;
			private Form rectForm;
			private ArrayList items = new ArrayList();

			public Selection()
			{}

			public void Begin(ArrayList items, MouseEventArgs e)
			{
				// Keeps a reference to the control's item list rather than a copy, so later
				// additions are seen while the band is active.
				this.items = items;
				beginSelPoint = new Point(e.X, e.Y);
				beginFormPoint = Control.MousePosition;
				// deselect all thumbs
				foreach (ImGearThumbnailItem item in items)
				{
					if (item.Selected == true)
						item.Selected = false;
				}
				// The overlay is a translucent, borderless, topmost form that starts with empty
				// bounds and is resized on each move to draw the band over everything.
				rectForm = new System.Windows.Forms.Form();
				rectForm.Bounds = Rectangle.Empty;
				rectForm.FormBorderStyle = FormBorderStyle.None;
				rectForm.Opacity = .3f;
				rectForm.BackColor = SystemColors.Highlight;
				rectForm.StartPosition = FormStartPosition.Manual;
				rectForm.Bounds = Rectangle.Empty;
				rectForm.TopMost = true;
				rectForm.ShowInTaskbar = false;
				rectForm.Show();
			}
			
			public void End()
			{
				// Resetting the points makes later moves do nothing until the next Begin. The
				// closed form is not reused.
				beginSelPoint = Point.Empty;
				beginFormPoint = Point.Empty;
				if (rectForm != null)
					rectForm.Close();
			}

			public void SelectItems(MouseEventArgs e, Rectangle controlRect)
			{
				if (beginSelPoint != Point.Empty)
				{		
					Point mousePoint = new Point(e.X, e.Y);
					Rectangle rect = GetNormRect(beginSelPoint.X, beginSelPoint.Y, mousePoint.X, mousePoint.Y);
					foreach (ImGearThumbnailItem item in items)
					{
						// Only items lying wholly inside the band are selected. Partly covered
						// items are deselected.
						if (rect.Contains(item.Bounds))
						{
							item.Selected = true;
						}
						else
						{
							item.Selected = false;
						}
					}
					
					endFormPoint = Control.MousePosition;
					// Clamps the overlay's corner to the control. For example, with the control's
					// right edge at 800, a mouse at x 900 puts the corner at 800.
					if (endFormPoint.X > controlRect.Right)
						endFormPoint.X =  controlRect.Right;
					else if (endFormPoint.X < controlRect.Left)
						endFormPoint.X = controlRect.Left;

					if (endFormPoint.Y > controlRect.Bottom)
						endFormPoint.Y =  controlRect.Bottom;
					else if (endFormPoint.Y < controlRect.Top)
						endFormPoint.Y = controlRect.Top;
					rectForm.Bounds = GetNormRect(beginFormPoint.X, beginFormPoint.Y, endFormPoint.X, endFormPoint.Y);
				}
			}

			public void SelectItem(ArrayList selectedItems, ImGearThumbnailItem item, bool multiSelect)
			{
				// A click on an already selected item leaves the whole selection alone.
				if (!item.Selected)
				{
					if (!multiSelect)
					{
						foreach (ImGearThumbnailItem selectedItem in selectedItems)
						{
							selectedItem.Selected = false;
						}
					}
					item.Selected = true;
				}
			}

			/// <summary>
			/// Builds a rectangle from two corners given in any order. For example, (50,80) and
			/// (10,20) give x 10, y 20, width 40 and height 60.
			/// </summary>
			private Rectangle GetNormRect(int x1, int y1, int x2, int y2)
			{
				int normX = Math.Min(x1, x2);
				int normY = Math.Min(y1, y2);
				int width = Math.Abs(x1 - x2);
				int heigth = Math.Abs(y1 - y2);
				return new Rectangle(normX, normY, width, heigth);
			}
		}
		#endregion

		#region OnEvent handler members
		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemDoubleClicked
		{
			// Synchronized makes each add and remove lock on this instance, so subscriptions made
			// from several threads do not lose handlers.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add   { OnItemDoubleClickedEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemDoubleClickedEvent -= value; }
		}

		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ OnItemClickedEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemClickedEvent -= value; }
		}
	

		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemBeforeDelete
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ OnItemBeforeDeleteEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemBeforeDeleteEvent -= value; }
		}

		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemAfterCreate
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ OnItemAfterCreateEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemAfterCreateEvent -= value; }
		}

		[Category("Item")]
		public event ImGearThumbnailBeforeLoadEventHandler ItemBeforeLoad
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ OnItemBeforeLoadEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemBeforeLoadEvent -= value; }
		}

		[Category("Item")]
		public event ImGearThumbnailAfterLoadEventHandler ItemAfterLoad
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add{ OnItemAfterLoadEvent += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove{ OnItemAfterLoadEvent -= value; }
		}
		#endregion
		#region private delegates
		/// <summary>
		/// Used by DirectoryAppend to run PrvDirectoryAppend asynchronously through BeginInvoke.
		/// </summary>
		private delegate void AppendDirDelegate(string Dir, string Filters);
		#endregion
		#endregion
	}
#endregion
}
