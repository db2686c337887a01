/*
 * Links a main image view with a second view used as an overview, so the user can pan by dragging
 * in the main view or by clicking or dragging in the overview. Assigning SourceView and
 * DestinationView hooks their mouse events, and the destination also gets DrawPan as its
 * after-draw callback, which outlines the part of the image visible in the source. Drags in the
 * source scroll it by the mouse's offset from the press point, while presses in the destination
 * recenter the source on the clicked image point. After these scrolls, and whenever the source is
 * invalidated, RedrawDestination maps the source's client rectangle through image coordinates into
 * destination pixels and repaints the outline.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;


namespace ImageGear.Windows.Forms
{
    /// <summary>
    /// Represents a pan component
    //. which can work with ImGearPageViews as SourceView and
    /// DestinationView.  The components derived from the Pan class
    /// allow the user to pan the source view by click on it or
    /// by dragging mouse.
    /// </summary>
	public class ImGearPan : System.ComponentModel.Component
	{
		/// <summary>
		/// Holds the state of one drag in the source view; an instance exists only between a
		/// qualifying mouse press and the matching release.
		/// </summary>
		internal class PanSrcDragParams
		{
			/// <summary>
			/// Cursor the source view had before the drag, put back on mouse up.
			/// </summary>
			public Cursor oldCursor;
			public Point initialPoint;
			/// <summary>
			/// Scroll positions at the moment of the press, the fixed base every later move is
			/// measured from.
			/// </summary>
			public ImGearScrollInfo scrollInfo;
		}

        private System.Windows.Forms.MouseButtons panButton;
        private System.Windows.Forms.Cursor cursor = Cursors.Hand;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Null when no source drag is in progress; sourceView_MouseMove relies on this to ignore
        /// plain mouse movement.
        /// </summary>
        private PanSrcDragParams DragParams;
        private ImGearPageView sourceView;
        private ImGearPageView destinationView;
        /// <summary>
        /// Last outline drawn on the destination, in destination pixels; kept so the old area can
        /// be invalidated before the new one is drawn.
        /// </summary>
        private Rectangle panRect = new Rectangle(0, 0, 0, 0);

        /// <summary
        /// Initializes a new instance of the Pan class with the
        /// specified container.
        /// </summary>
        /// <param name="container">An object that contains the Pan.</param>
        public ImGearPan(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }
        /// <summary>
        /// Initializes a new instance of the Pan class.
        /// </summary>
        public ImGearPan()
        {
            ///
            /// This call is required by the Windows.Forms Designer
            ///
            InitializeComponent();
        }

		/// <summary>
		/// Disposes resources associated with the object.
		/// </summary>
		/// <param name="disposing"> Specifies whether to release both managed
		/// and native resources (true) or just native resources.
		/// </param>
		protected override void Dispose( bool disposing )
		{
			// Setting both views to null runs the setters' else branches, which unhook this
			// component's handlers and clear the destination's after-draw callback.
			DestinationView = null;
			SourceView = null;
			
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            this.components = new System.ComponentModel.Container();
            panButton = MouseButtons.Left;
        }
        #endregion

        /// <summary>
        /// Specifies which mouse button performs pans.  All other
        /// mouse buttons pass events to the control.
        /// </summary>
        public System.Windows.Forms.MouseButtons PanButton
        {
            get { return panButton; }
            set { panButton = value; }
        }

		/// <summary>
		/// Gets or sets the viewer component to use to perform pans.
		/// </summary>
		public ImGearPageView SourceView
		{
			get { return sourceView; }
			set
			{
				// Hooks the new view; the Invalidated handler keeps the overview outline in step
				// with any repaint request on the source.
				if ( value != null )
				{
					value.MouseMove += new MouseEventHandler(sourceView_MouseMove);
					value.MouseDown += new System.Windows.Forms.MouseEventHandler(sourceView_MouseDown);
					value.MouseUp += new MouseEventHandler(sourceView_MouseUp);
					value.Invalidated += new InvalidateEventHandler(value_Invalidated);
				}
				else if( sourceView != null )
				{
					sourceView.MouseMove -= new MouseEventHandler(sourceView_MouseMove);
					sourceView.MouseDown -= new System.Windows.Forms.MouseEventHandler(sourceView_MouseDown);
					sourceView.MouseUp -= new MouseEventHandler(sourceView_MouseUp);
					sourceView.Invalidated -= new InvalidateEventHandler(value_Invalidated);
				}
				sourceView = value;
			}
		}

		private void value_Invalidated(Object sender, InvalidateEventArgs e)
		{
			RedrawDestination();
		}
        /// <summary>
        /// Specifies the cursor to use while performing pans
        /// </summary>
        public Cursor Cursor
        {
            get { return cursor; }
            set { cursor = value; }
        }

		/// <summary>
		/// Gets or sets the thumbnail component to use to notify the user where
		/// they are panning to/from.
		/// </summary>
		public ImGearPageView DestinationView
		{
			get { return destinationView; }
			set
			{
				if ( null != value )
				{
					value.MouseMove += new MouseEventHandler(destinationView_MouseMove);
					value.MouseDown += new System.Windows.Forms.MouseEventHandler(destinationView_MouseDown);
					value.MouseUp += new MouseEventHandler(destinationView_MouseUp);
					value.SizeChanged += new EventHandler(destinationView_SizeChanged);
					value.RegisterAfterDraw( new ImGearPageView.AfterDraw( DrawPan ) );
				}
				else if( null != destinationView )
				{
					destinationView.MouseMove -= new MouseEventHandler(destinationView_MouseMove);
					destinationView.MouseDown -= new System.Windows.Forms.MouseEventHandler(destinationView_MouseDown);
					destinationView.MouseUp -= new MouseEventHandler(destinationView_MouseUp);
					destinationView.SizeChanged -= new EventHandler(destinationView_SizeChanged);
					destinationView.RegisterAfterDraw( null );
				}
				destinationView = value;
			}
		}

        private void destinationView_MouseDown(object sender, MouseEventArgs e)
        {
            // The test needs every bit of panButton to be set in e.Button. Capturing the mouse
            // keeps move and up events coming while the pointer leaves the overview.
            if( (e.Button & panButton) == panButton )
            {
                DestinationView.Capture = true;
                SetPanCenter(e.X, e.Y);
            }
        }

        private void destinationView_MouseUp(object sender, MouseEventArgs e)
        {
            // Released for any button, so capture never outlives a press.
            destinationView.Capture = false;
        }

        private void destinationView_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & panButton) == panButton)
            {
                SetPanCenter(e.X, e.Y);
            }
        }

        /// <summary>
        /// Only a single click with the pan button starts a drag, and only when the source has both
        /// a page and a display to scroll.
        /// </summary>
        private void sourceView_MouseDown(object sender, MouseEventArgs e)
        {
			if ( ( ( e.Button & panButton ) == panButton ) &&
				 sourceView.Page != null &&
				 SourceView.Display != null &&
				 e.Clicks < 2 )
            {
                DragParams = new PanSrcDragParams();
                DragParams.oldCursor = sourceView.Cursor;
                DragParams.initialPoint.X = e.X;
                DragParams.initialPoint.Y = e.Y;
                DragParams.scrollInfo = sourceView.Display.GetScrollInfo(sourceView);
                sourceView.Cursor = cursor;

                // Called only after DragParams is filled, because the move handler does nothing
                // while it is null. With the pointer still at the press point the scroll target
                // equals the start position, so this mainly redraws the overview outline.
                sourceView_MouseMove(sender, e);

                sourceView.Capture = true;
            }
        }

        private void sourceView_MouseUp(object sender, MouseEventArgs e)
        {
			if( ((e.Button & panButton) == panButton) && null != DragParams )
            {
                sourceView.Cursor = DragParams.oldCursor;
                DragParams = null;
            }
	        
	        // Capture is released whatever button went up, even if no drag was active.
	        sourceView.Capture = false;
        }

        private void sourceView_MouseMove(object sender, MouseEventArgs e)
        {
			if ( null != DragParams )
            {
                // Content follows the pointer: the target is the start position minus the
                // pointer's travel. Example: start Pos 100, press at X 50, pointer now at X 70, so
                // horizontal target is 100 - 70 + 50 = 80.
                int vertValue = DragParams.scrollInfo.Vertical.Pos;
                int horzValue = DragParams.scrollInfo.Horizontal.Pos;
                sourceView.Display.ScrollTo(sourceView,
                                                    horzValue - e.X + DragParams.initialPoint.X,
                                                    vertValue - e.Y + DragParams.initialPoint.Y);
                RedrawDestination();
                if( DestinationView != null )
                {
                    DestinationView.Refresh();
                }
				if ( SourceView != null )
				{
					SourceView.Refresh();
				}
            }
        }

        /// <summary>
        /// Recenters the source view on the image point under (X, Y) in the destination view. Both
        /// the press and drag handlers on the destination call it.
        /// </summary>
        private void SetPanCenter(int X, int Y)
        {
			if ( destinationView.Display == null )
				return;

			// Convert the destinationView point to logical coordinates
			ImGearPoint[] dest = new ImGearPoint[1];
            dest[0].X = X;
            dest[0].Y = Y;
            Graphics gr = destinationView.CreateGraphics();
            destinationView.Display.ConvertCoordinates(destinationView, gr, ImGearCoordConvModes.Screen2GearPt, dest);
            gr.Dispose();
            
            // Convert the source view's size to logical coordinates
            Rectangle rect = sourceView.DisplayRectangle;
            ImGearPoint[] sizePoints = new ImGearPoint[2];
            sizePoints[0].X = rect.Left; sizePoints[0].Y = rect.Top;
            sizePoints[1].X = rect.Right; sizePoints[1].Y = rect.Bottom;
            gr = sourceView.CreateGraphics();
            sourceView.Display.ConvertCoordinates(sourceView, gr, ImGearCoordConvModes.Screen2GearPt, sizePoints);
            gr.Dispose();
            Size size = new Size(sizePoints[1].X - sizePoints[0].X, sizePoints[1].Y - sizePoints[0].Y);
            
            // Moves from the clicked point back by half the visible size to get the top-left
            // corner. Example: clicked point (400, 300) with a visible size of 200 by 100 gives a
            // corner of (300, 250).
            int newLogicalX = dest[0].X - size.Width/2;
            int newLogicalY = dest[0].Y - size.Height/2;
            
            // Convert the new corner back to pixels
            ImGearPoint[] newAbsPoint = new ImGearPoint[1];
            newAbsPoint[0].X = newLogicalX;
            newAbsPoint[0].Y = newLogicalY;
            gr = sourceView.CreateGraphics();
            ImGearScrollInfo scrollInfo = sourceView.Display.GetScrollInfo(sourceView);
            sourceView.Display.ConvertCoordinates(sourceView, gr, ImGearCoordConvModes.Gear2ScreenPt, newAbsPoint);
            // The screen position from the conversion is offset by the current scroll positions
            // before being handed to ScrollTo as the new scroll target.
            newAbsPoint[0].X += (int) scrollInfo.Horizontal.Pos;
            newAbsPoint[0].Y += (int) scrollInfo.Vertical.Pos;
            gr.Dispose();
                        
            sourceView.Display.ScrollTo(sourceView, newAbsPoint[0].X, newAbsPoint[0].Y);
            
            RedrawDestination();
            
            if ( DestinationView != null )
            {
                DestinationView.Refresh();
            }
            
            if ( SourceView != null )
            {
                SourceView.Refresh();
            }
        }

        /// <summary>
        /// Registered as the destination's after-draw callback, so it runs after the view has
        /// painted the image and outlines panRect in light green on top of it.
        /// </summary>
        private void DrawPan(Graphics gr)
        {
            Rectangle shrunkenRect = new Rectangle(panRect.Location, panRect.Size);
            shrunkenRect.Inflate(-1, -1);
            gr.DrawRectangle(Pens.LightGreen, panRect);
            shrunkenRect.Inflate(-2, -2);
            shrunkenRect.Offset(1, 1);
            gr.DrawRectangle(Pens.LightGreen, panRect);
        }

        private void RedrawDestination()
        {
			// Skips all work until both views exist, are not disposed, and the source has a page
			// and a display.
			if ( null != destinationView && 
				 null != sourceView &&
				 SourceView.Page != null &&
				 SourceView.Display != null &&
				 sourceView.IsDisposed == false &&
				 destinationView.IsDisposed == false )
            {
				// On first use the destination receives the source's page and is fitted to its
				// window, making it an overview of the whole image.
				if ( DestinationView.Page == null )
				{
					// The first time copy over the Page
					//
					DestinationView.Page = SourceView.Page;
					// Fit it to window
					DestinationView.Display.Layout.FitMode = ImGearFitModes.Window2Image;
				}

                // The source's client rectangle, which excludes visible scroll bars, is mapped
                // screen to image on the source, then image to screen on the destination.
                ImGearRectangle newRect =
                    ((IImGearScrollableView)sourceView).ClientRectangle;
                // Allocate the array
                ImGearPoint[] points = new ImGearPoint[2];
                points[0].X = newRect.Left;
                points[0].Y = newRect.Top;
                points[1].X = newRect.Right;
                points[1].Y = newRect.Bottom;
                
				// Convert the coordinates
                Graphics gr = sourceView.CreateGraphics();
                sourceView.Display.ConvertCoordinates(sourceView, gr, ImGearCoordConvModes.Screen2GearPt, points);
                gr.Dispose();

                gr = destinationView.CreateGraphics();
                destinationView.Display.ConvertCoordinates(destinationView, gr, ImGearCoordConvModes.Gear2ScreenPt, points);
                gr.Dispose();

                Point topLeft = new Point(points[0].X, points[0].Y);
                Point bottomRight = new Point(points[1].X, points[1].Y);
                
                // Clamps the outline inside the destination. Example: with a destination 150
                // pixels wide, a mapped left edge of -10 becomes 0 and a right edge of 170 becomes
                // 149.
                if (topLeft.X < 0)
                    topLeft.X = 0;
                if (topLeft.Y < 0)
                    topLeft.Y = 0;
                    
                if (bottomRight.X >= DestinationView.Bounds.Width )
                    bottomRight.X = DestinationView.Bounds.Width - 1;
                if (bottomRight.Y >= DestinationView.Bounds.Height)
                    bottomRight.Y = DestinationView.Bounds.Height-1;
                
                Rectangle rect = new Rectangle(topLeft, new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
                            
                // The old area is invalidated before panRect is replaced so the previous outline
                // gets erased, then the new area is invalidated so it gets drawn.
                DestinationView.Invalidate(panRect);
                panRect = rect;
                DestinationView.Invalidate(panRect);
                // On ImGearPageView, Update invalidates the whole control, so the destination
                // repaints and DrawPan runs again.
                DestinationView.Update();
            }
        }

        /// <summary>
        /// A resize changes the destination's scale, so the outline must be mapped again.
        /// </summary>
        private void destinationView_SizeChanged(object sender, EventArgs e)
        {
            RedrawDestination();
        }
    }
}
