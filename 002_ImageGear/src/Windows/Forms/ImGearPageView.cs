using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using ImageGear.Utilities;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	///		The control provides the viewing surface for an image. It includes
	///		all necessarily components required to draw any image and user 
	//. interaction with the image.
	/// <para>
	///		The ImGearPageView control has three main parts:
	///		<list type="bullet">
	///			<item>
	///				<description> 
	///				The ImGearPageView control itself, which provides the
	//. 			viewing surface for the image.
	///				</description>
	///			</item>
	///			<item>
	///				<description>
	///				The ImGearPageDisplay object, a display object of the
	///				ImGearPageView control, which provides the display
	///				mechanism.
	///				</description>
	///			</item>
	///			<item>
	///				<description> 
	///				The ImGearPageView.Page contains
	///				the current page image data.
	///				</description>
	///			</item>
	///		</list>
	///	</para>
	/// <para>
	///		The ImGearPageView provides Scrollable interface implementation to
	///		be used by the display object.
	/// </para>
	/// <para>
	///		Usage:
	///		<list type="bullet">
	///			<item>
	///				<description>
	///				Simple applications those display images in a straight forward
	///				way you may use ImGearPageView.Page property to set an
	///				image to be displayed. 
	///				</description>
	///			</item>
	///			<item>
	///				<description>
	///				For more complex usage assign an ImGearPageView.Display
	///				after creation of the control. In this case you have access
	///				to all characteristics of the underlying display object,
	///				such as zoom, thumbnails, etc.
	///				</description>
	///			</item>
	///		</list>	
	///	</para>
	/// </summary>
	public class ImGearPageView : System.Windows.Forms.UserControl, IImGearScrollableView
	{
		/// <summary>
		/// Only this message is handled; WM_SYSKEYDOWN and any other message reaching ProcessCmdKey
		/// fall through to the base class.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
        /// <summary>
        /// Only one callback is kept, so registering replaces the previous one and null removes it.
        /// It runs at the end of OnPaint, and only while a display is set.
        /// </summary>
        public void RegisterAfterDraw( AfterDraw Func )
        {
            m_AfterDrawFunc = Func;
        }

        /// <summary>
        /// Specifies the amount, in pixels, to move the scroll bar when the
        /// content is scrolled down using the up or down arrow keys. The default
        /// is 1.
        /// </summary>
        public int VerticalArrowIncerment
        {
            // The value is not validated; a negative increment reverses the direction of the Up
            // and Down keys.
            get { return nVerticalArrowIncerment; }
            set { nVerticalArrowIncerment = value; }
        }
        /// <summary>
        /// Specifies the amount, in pixels, to move the scroll bar when the
        /// content is scrolled across using the left or right arrow keys.
        /// The default is 1.
        /// </summary>
        public int HorizontalArrowIncerment
        {
            get { return nHorizontalArrowIncrement; }
            set { nHorizontalArrowIncrement = value; }
        }
        /// <summary>
        /// Determines arrow key bindings of the ImGearPageView.  If the value
        /// of this property is true the arrow keys are used to scroll displayed
        /// image, for a false value the arrow keys are disabled.  The default
        /// value is false.
        /// </summary>
        public bool BindArrowKeyScrolling
        {
            // This flag affects only the arrow keys; PageUp and PageDown depend only on their own
            // handlers.
            get { return bBindArrowKeyScrolling; }
            set { bBindArrowKeyScrolling = value; }
        }
        /// <summary>
        /// Determines a rule for calculation of scrollbars positions when
        /// a PageUp key is pressed.  If this property is assigned with an instance
        /// of a class function ImGearPageDefaultHandlers.PageUpHandler will be called.
        /// To disable processing of the PageUp key assign this property with
        /// a null value.
        /// </summary>
        public DelegatePageCalculate NotifyPageUp
        {
            // The field starts null, so PageUp goes to the base class until a handler is assigned.
            get { return dNotifyPageUp; }
            set { dNotifyPageUp = value; }
        }
        /// <summary>
        /// Determines a rule for calculation of scrollbars positions when
        /// a PageDown key is pressed.  If this property is assigned with an instance
        /// of a class function ImGearPageDefaultHandlers.PageDownHandler will be called.
        /// To disable processing of the PageDown key assign this property with
        /// a null value.
        /// </summary>
        public DelegatePageCalculate NotifyPageDown
        {
            get { return dNotifyPageDown; }
            set { dNotifyPageDown = value; }
        }

        /// <summary>
        /// Provides processing of keyboard events
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {	
            // Starts false so that, with no display, every key goes to the base class.
            bool bProcessed = false;
            if( WM_KEYDOWN == msg.Msg && null != Display )
            {
                // The key is assumed handled and each case clears the flag when it is not. Arrow
                // keys count as handled even when BindArrowKeyScrolling is false, so they are
                // swallowed rather than passed on.
                bProcessed = true;
                switch( keyData )
                {
                case Keys.Left:
                {
                    if( true == bBindArrowKeyScrolling )
                    {
                        // The scroll info is read fresh from the display, adjusted and written
                        // back. No range clamping is done here.
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        ScrollInfo.Horizontal.Pos -= nHorizontalArrowIncrement;
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    break;
                }
                case Keys.Right:
                {
                    if( true == bBindArrowKeyScrolling )
                    {
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        ScrollInfo.Horizontal.Pos += nHorizontalArrowIncrement;
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    break;
                }
                case Keys.Up:
                {
                    if( true == bBindArrowKeyScrolling )
                    {
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        ScrollInfo.Vertical.Pos -= nVerticalArrowIncerment;
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    break;
                }
                case Keys.Down:
                {
                    if( true == bBindArrowKeyScrolling )
                    {
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        ScrollInfo.Vertical.Pos += nVerticalArrowIncerment;
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    break;
                }
                case Keys.PageDown:
                {
                    if( null != NotifyPageDown )
                    {
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        // The handler gets the info by ref and may change any field; whatever it
                        // leaves is applied as is.
                        dNotifyPageDown(ref ScrollInfo); 
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    else
                    {
                        // Without a handler the key is not consumed, so the parent form can still
                        // act on PageDown.
                        bProcessed = false;
                    }
                    break;
                }
                case Keys.PageUp:
                {
                    if( null != NotifyPageUp )
                    {
                        ImGearScrollInfo ScrollInfo = Display.GetScrollInfo(this);
                        dNotifyPageUp(ref ScrollInfo); 
                        Display.UpdateScrollFrom(this, ScrollInfo);
                    }
                    else
                    {
                        bProcessed = false;
                    }
                    break;
                }
                default:
                    bProcessed = false;
                    break;
                }
            }
            if( true == bProcessed )
            {
                // This calls the class's own Update, which only invalidates; the repaint happens
                // on the next paint message, not synchronously.
                Update();
                return bProcessed;
            }
            else
                return base.ProcessCmdKey(ref msg, keyData);
        }
        
        /// <summary>
        /// Provides access to the displayed page
        /// </summary>
        public ImGearPage Page
        {
            get
            {
                // With no display there is no page; the getter returns null rather than throwing.
                if( null == pageDisplay )
                    return null;
                else
                    return pageDisplay.Page;
            }
            set
            {
                // A display is created on the first non-null page. Assigning null before any
                // display exists leaves Display null.
                if( null == pageDisplay )
                {
                    if( null != value )
                        pageDisplay = new ImGearPageDisplay( value );
                }
                else
                {
                    pageDisplay.Page = value;
                }

                // Assigning a page is where an earlier paint failure is cleared, so the new page
                // gets a chance to be drawn.
                if( m_bPaintExceptionOccurred )
                {
                    m_bPaintExceptionOccurred = false;
                    ResetExceptionState();
                }
            }
        }

        /// <summary>
        /// Clears the control's internal state through the non-public Control.SetState, reached by
        /// reflection.
        /// </summary>
        private void ResetExceptionState()
        {
            // After one reflection failure this instance never tries again.
            if (!m_bOkToResetExceptionState)
            {
                return;
            }

            // Use reflection to get ControlState.Exception
            try
            {
                Type t = typeof(Control);
                // SetState is non-public, so it is called through InvokeMember. Any failure, such
                // as a missing member or denied access, is caught below.
                t.InvokeMember(
                    "SetState",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod,
                    null,
                    this,
                    new object[] {
                                      4194304,
                                      false});
            }
            catch (Exception)
            {
                // Tried to reset exception state using reflection, but
                // either GetField or SetState failed. Other code in this class
                // won't attempt to reset exception state anymore.

                m_bOkToResetExceptionState = false;
            }
        }

        /// <summary>
        /// Cleared permanently after the first reflection failure.
        /// </summary>
        private bool m_bOkToResetExceptionState = true;

        private int nVerticalArrowIncerment = 1;
        private int nHorizontalArrowIncrement = 1;
		private bool m_bPaintExceptionOccurred = false;
        private AfterDraw m_AfterDrawFunc = null;
        private ImGearPageDisplay pageDisplay;
        private bool bBindArrowKeyScrolling = false;
        private DelegatePageCalculate dNotifyPageUp;
        private DelegatePageCalculate dNotifyPageDown;

		private System.ComponentModel.Container components;
		private System.Windows.Forms.HScrollBar horzScrollBar;
		private System.Windows.Forms.VScrollBar vertScrollBar;

        /// <summary>
        /// Gets or sets display of the ImGearPageView
        /// </summary>
        public ImGearPageDisplay Display
        {
            // The setter swaps the display without touching the scroll bars or invalidating; the
            // caller has to refresh.
            get { return pageDisplay; }
            set { pageDisplay = value; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
		public ImGearPageView()
		{
			InitializeComponent();
			
			// ResizeRedraw repaints the whole control on resize. Opaque starts false so the
			// background is painted until a display exists; OnPaint toggles it after that.
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.Opaque, false );

			// Both bars start hidden; the display shows them through
			// IImGearScrollableView.ShowScrollBar.
			horzScrollBar.Visible = false;
			vertScrollBar.Visible = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

        /// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.horzScrollBar = new System.Windows.Forms.HScrollBar();
            this.vertScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // horzScrollBar
            // 
            this.horzScrollBar.Location = new System.Drawing.Point(0, 136);
            this.horzScrollBar.Name = "horzScrollBar";
            this.horzScrollBar.Size = new System.Drawing.Size(136, 16);
            this.horzScrollBar.TabIndex = 0;
            this.horzScrollBar.Resize += new System.EventHandler(this.ImGearPageView_Resize);
            this.horzScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbHorz_Scroll);
            // 
            // vertScrollBar
            // 
            this.vertScrollBar.Location = new System.Drawing.Point(136, 0);
            this.vertScrollBar.Name = "vertScrollBar";
            this.vertScrollBar.Size = new System.Drawing.Size(16, 136);
            this.vertScrollBar.TabIndex = 1;
            this.vertScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.sbVert_Scroll);
            // 
            // ImGearPageView
            // 
            this.Controls.Add(this.vertScrollBar);
            this.Controls.Add(this.horzScrollBar);
            this.Name = "ImGearPageView";
            this.Resize += new System.EventHandler(this.ImGearPageView_Resize);
            this.ResumeLayout(false);

		}

        /// <summary>
        /// This hides Control.Update rather than overriding it. Calls made through an
        /// ImGearPageView reference only invalidate, while calls through a Control reference still
        /// paint synchronously.
        /// </summary>
        public void Update()
        {
            Invalidate();
        }

        /// <summary>
        /// Handles events from the vertical scroll bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void sbVert_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// Scroll events that arrive before a display is set are ignored: the bar moves but
			// nothing is redrawn.
			if( null != pageDisplay )
				pageDisplay.HandleScroll(this, ImGearScrollBarType.Vertical, e.NewValue);
		}

        /// <summary>
        /// Handles events from the horizontal scroll bar
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void sbHorz_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			if( null != pageDisplay )
				pageDisplay.HandleScroll(this, ImGearScrollBarType.Horizontal, e.NewValue);
		}
        
        /// <summary>
        /// Handles OnPaint notifications
        /// </summary>
        /// <param name="pe"></param>
		protected override void OnPaint(PaintEventArgs pe)
		{
			try
			{
				// With a display the control paints every pixel itself, so Opaque is turned on to
				// skip the background erase. Without one it is turned off and the background is
				// filled.
				if( null != pageDisplay )
				{
					// Drawing and flickering:
					// This supresses default flicker prevention painting in Control.cs
					this.SetStyle( ControlStyles.Opaque, true );

					// Tell the PageDisplay object to do the draw...
					pageDisplay.DrawEx( this, pe.Graphics, true );
					
					// Draw a square at the intersection of the scroll bars
					if( horzScrollBar.Visible && vertScrollBar.Visible )
					{
						Size   LocalSize  = Size;
						Size   VertSBSize = vertScrollBar.Size;
						Size   HorzSBSize = horzScrollBar.Size;

						// The corner square starts where both bars end. Example: a 200x150 control
						// with 16-pixel bars has a 184-wide horizontal bar and a 134-tall vertical
						// bar, so the square sits at (184,134).
						int    nX         = HorzSBSize.Width;
						int    nY         = VertSBSize.Height;
						int    nHeight    = HorzSBSize.Height;
						int    nWidth     = VertSBSize.Width;		        

						pe.Graphics.FillRectangle( new SolidBrush( this.BackColor ),
												   nX, nY, nHeight, nWidth ); 
					}

                    // The callback runs after the image and the corner square, so whatever it
                    // draws appears on top.
                    if( null != m_AfterDrawFunc )
                    {
                        m_AfterDrawFunc( pe.Graphics );
                    }
				}
				else
				{
					this.SetStyle( ControlStyles.Opaque, false );
					pe.Graphics.FillRectangle( new SolidBrush( this.BackColor ), 0, 0, this.Width, this.Height );
					
					base.OnPaint(pe);
				}
			}
			catch (Exception ex)
			{
				// The flag is set before rethrowing so that the next Page assignment can clear the
				// error state.
				m_bPaintExceptionOccurred = true;
				throw ex;
			}
		}

		private void ImGearPageView_Resize(object sender, System.EventArgs e)
		{
			HandleResizeEvent();
		}

		/// <summary>
		/// Handles a resize event
		/// </summary>
		/// 
		private void HandleResizeEvent()
		{
			// Sizes are read before they change, so each bar keeps its thickness and only its
			// length and position are recalculated.
			Size LocalSize = Size;
			Size VertSBSize = vertScrollBar.Size;
			Size HorzSBSize = horzScrollBar.Size;

			int nHorzHeight = HorzSBSize.Height;
			int nVertWidth = VertSBSize.Width;

			// take care of edge conditions
			if ( horzScrollBar.Visible == false )
			{
				// A hidden bar counts as zero, so the other bar spans the full edge.
				nHorzHeight = 0;
			}

			if ( vertScrollBar.Visible == false )
			{
				nVertWidth = 0;
			}
		
			// Example: at 200x150 with both 16-pixel bars visible, the horizontal bar goes to
			// (0,134) at 184x16 and the vertical bar to (184,0) at 16x134.
			horzScrollBar.Location = new Point( 0, LocalSize.Height - HorzSBSize.Height );
			// Resizing the horizontal bar raises its Resize event, which is wired back to this
			// handler. The second pass computes the same size, so no further event follows.
			horzScrollBar.Size = new Size(LocalSize.Width - nVertWidth, HorzSBSize.Height );

			vertScrollBar.Location = new Point( LocalSize.Width - VertSBSize.Width, 0 );
			vertScrollBar.Size = new Size( VertSBSize.Width, LocalSize.Height - nHorzHeight );
			
		}

		/// <summary>
		/// Determines visibility of a scroolbar.
		/// </summary>
		/// <param name="sbType">Determines if the caller is using Vert scroller or
		/// Horz scroller</param>
		/// <returns>True - scrollbar is visible, false - not visible</returns>
		bool IImGearScrollableView.IsScrollBarVisible( ImGearScrollBarType sbType )
		{
			// An unknown bar type reports not visible.
			bool bVisible = false;

			switch( sbType )
			{
				case ImGearScrollBarType.Horizontal:
					bVisible = horzScrollBar.Visible;
					break;

				case ImGearScrollBarType.Vertical:
					bVisible = vertScrollBar.Visible;
					break;
			}
			return bVisible;
		}

		/// <summary>
		/// Sets visibility of a scroolbar.
		/// </summary>
		/// <param name="sbType">Determines if the caller is using Vert scroller or
		/// Horz scroller</param>
		/// <param name="bState">State of the visibility True - visible, 
		/// false - not visible</param>
		void IImGearScrollableView.ShowScrollBar( ImGearScrollBarType sbType, bool bState )
		{
			switch( sbType )
			{
				case ImGearScrollBarType.Horizontal:
					horzScrollBar.Visible = bState;
					break;

				case ImGearScrollBarType.Vertical:
					vertScrollBar.Visible = bState;
					break;
			}
			// Layout is redone on every visibility change so the bars meet at the corner and the
			// client rectangle matches.
			HandleResizeEvent();
		}

		/// <summary>
        /// Enables/Disables ScrollBar
		/// </summary>
		/// <param name="sbType">Determines if the caller is using Vert scroller or
		/// Horz scroller</param>
		/// <param name="bState">State of the enable. True - enabled, 
		/// false - not disabled</param>
		public void EnableScrollBar( ImGearScrollBarType sbType, bool bState )
		{
			switch( sbType )
			{
				case ImGearScrollBarType.Horizontal:
					horzScrollBar.Enabled = bState;
					break;
				case ImGearScrollBarType.Vertical:
					vertScrollBar.Enabled = bState;
					break;
			}
		}

		/// <summary>
		/// Handles the response to a scroll bar dimension request.
		/// </summary>
        /// <param name="sbType">Determines if the caller is using Vert scroller or
        /// Horz scroller</param>
		/// <returns>Structure holding the dimensions for the requested scoll bar</returns>
		ImGearSize IImGearScrollableView.GetScrollBarDimensions( ImGearScrollBarType sbType )
		{
			// An unknown bar type reports 0x0.
			Size size = new Size(0,0);
			switch( sbType )
			{
				case ImGearScrollBarType.Horizontal:
					size = horzScrollBar.Size;
					break;
				case ImGearScrollBarType.Vertical:
					size = vertScrollBar.Size;
					break;
			}
			ImGearSize resultSize = new ImGearSize();
			resultSize.cX = size.Width;
			resultSize.cY = size.Height;
			return resultSize;
		}
	        
		/// <summary>
		/// Calculates a client area for the control.
		/// </summary>
		/// <returns>Returns a structure that contains the upper-left
		/// and lower-right corners of the client area.</returns>
		ImGearRectangle IImGearScrollableView.ClientRectangle
		{
            get
            {
                // Right and Bottom are inclusive edges. Example: at 200x150 with both 16-pixel
                // bars, Right = 199 - 16 = 183 and Bottom = 149 - 16 = 133. Both are clamped at
                // zero, so a control smaller than its bars yields a degenerate rectangle instead
                // of negative values.
                ImGearRectangle ClientRect = new ImGearRectangle();
                Size LocalSize = Size;
                ClientRect.Left = 0;
                ClientRect.Top = 0;
                ClientRect.Right = LocalSize.Width - 1;
                ClientRect.Bottom = LocalSize.Height - 1;
                if (horzScrollBar.Visible)
                    ClientRect.Bottom -= horzScrollBar.Size.Height;
                if (ClientRect.Bottom < 0)
                    ClientRect.Bottom = 0;
                if (vertScrollBar.Visible)
                    ClientRect.Right -= vertScrollBar.Size.Width;
                if (ClientRect.Right < 0)
                    ClientRect.Right = 0;
                return ClientRect;
            }
		}

		/// <summary>
		/// Receives value of the current scroll position from ImGearPageDisplay.
		/// </summary>
		/// <param name="sbType">Determines if the request is for Vert or Horz
		/// scroller</param>
		/// <param name="SI">Structure holding position</param>
        /// <param name="bReadraw">Flag determining if the view has to be redrawn</param>
		void IImGearScrollableView.SetScrollParams( ImGearScrollBarType sbType, ImGearScrollInfo SI, bool bReadraw )
		{
			switch( sbType )
			{
			case ImGearScrollBarType.Horizontal:
				{
					// ScrollBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum.
					// The bounds are assigned before Value so the check uses the new range, and
					// Pos must lie inside it.
					horzScrollBar.Maximum = SI.Horizontal.Max;
					horzScrollBar.Minimum = SI.Horizontal.Min;
					horzScrollBar.Value = SI.Horizontal.Pos;
					horzScrollBar.LargeChange = SI.Horizontal.Page;
					break;
				}
			case ImGearScrollBarType.Vertical:
				{
					vertScrollBar.Maximum = SI.Vertical.Max;
					vertScrollBar.Minimum = SI.Vertical.Min;
					vertScrollBar.Value =  SI.Vertical.Pos;
					vertScrollBar.LargeChange = SI.Vertical.Page;
					break;
				}
			}
            // Without a redraw request only the bar changes; the image is not invalidated.
            if (bReadraw)
            {
				Invalidate();
            }
		}

		/// <summary>
		/// Reports the current scroll bar parameters.
		/// </summary>
		/// <param name="sbType">Determines if the request is for Vert or Horz
		/// Scroller</param>
		/// <param name="SI">Structure holding position</param>
		void IImGearScrollableView.GetScrollParams( ImGearScrollBarType sbType, ref ImGearScrollInfo SI )
		{
			switch( sbType )
			{
			case ImGearScrollBarType.Horizontal:
				{
					// Only the half of SI for the requested bar is filled; the other half is left
					// as the caller passed it.
					SI.Horizontal.Max = horzScrollBar.Maximum;
					SI.Horizontal.Min = horzScrollBar.Minimum;
					SI.Horizontal.Pos = horzScrollBar.Value;
					SI.Horizontal.Page = horzScrollBar.LargeChange;
					break;
				}
			case ImGearScrollBarType.Vertical:
				{
					SI.Vertical.Max = vertScrollBar.Maximum;
					SI.Vertical.Min = vertScrollBar.Minimum;
					SI.Vertical.Pos = vertScrollBar.Value;
					SI.Vertical.Page = vertScrollBar.LargeChange;
					break;
				}
			}
		}

        /// <summary>
        /// Declares a delegate which may be used as a callback function
        /// to be called by ImGearPageView after calling of OnPaint function
        /// to complete custom drawing of the surface.
        /// </summary>
        public delegate void AfterDraw( Graphics gr );
        /// <summary>
        /// A type of the callback function to be used for defining
        /// a rule for calculation of scrollbars positions when
        /// PageUp or PageDown keys are pressed.
        /// </summary>
        public delegate void DelegatePageCalculate( ref ImGearScrollInfo si );
	} // class
} // namespace
