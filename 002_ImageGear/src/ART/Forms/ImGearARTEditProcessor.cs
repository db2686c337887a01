/*
 * Turns mouse input on a page view into annotation editing. Hovering picks a cursor and a resize
 * handle. A left press selects, starts a move or resize, or begins a new mark of the toolbar's
 * type, and a release or double-click adds the mark or ends the drag. m_Action holds the mode;
 * SetAction switches it and registers a preview painter that draws the screen points in
 * m_SelPoints, whose last entry MouseMove keeps on the pointer. Hover must come before a press,
 * because MouseDown reads the cursor SetCursor left and resizing uses the m_Resize and
 * m_ResizePointIdx it chose.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using ImageGear.Formats;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;
using ImageGear.ART;
using ImageGear.ART.Forms;

namespace ImageGear.ART.Forms
{
	/// <summary>
	/// m_CurMark, m_SelPoints, m_Graphics, m_ARTPage, PageView, ToolBar, HitTest and
	/// AggregateSelect are used throughout but come from ImGearARTProcessor or its bases, since
	/// this sealed class declares none of them.
	/// </summary>
	internal sealed class ImGearARTEditProcessor:ImGearARTProcessor
	{
		/// <summary>
		/// Pen colour of the dotted rubber-band rectangle that DrawSelector paints during an area
		/// selection.
		/// </summary>
		private Color m_SelectorColor = Color.White;
		/// <summary>
		/// Fill colours behind the black outline of the DrawText and DrawRichText previews; the
		/// DrawText preview is also used while creating notes.
		/// </summary>
		private Color m_TextFillColor = Color.Gray;
		private Color m_RichTextFillColor = Color.Gray;
		/// <summary>
		/// Preview colour for shapes being drawn: gray with alpha 127 of 255, so about half
		/// see-through and the image under the drag stays visible.
		/// </summary>
		private Color m_MarkColor = Color.FromArgb(127,Color.Gray);
		/// <summary>
		/// Current interaction mode; written only at the end of SetAction and read by the three
		/// mouse handlers to decide what a press, move or release means.
		/// </summary>
		private ImGearARTFormsAction m_Action;
		/// <summary>
		/// Which side or corner ResizeRect moves. SetCursorRect sets it from the hovered handle and
		/// SetCursorPoint sets POINT; SetAction resets it to W on returning to NONE.
		/// </summary>
		private ImGearARTFormsResizeType m_Resize = ImGearARTFormsResizeType.W;
		/// <summary>
		/// Index of the vertex being dragged in a point-based mark, chosen by SetCursor on hover.
		/// -1 means none, and for text and callout marks -1 means the box is resized rather than
		/// the callout tip.
		/// </summary>
		private int m_ResizePointIdx = -1;
		/// <summary>
		/// Formatting toolbar shown while a rich text mark is edited in place; a new one is made
		/// each time that editing starts.
		/// </summary>
		private ImGearARTRTFToolBar m_RTFToolBar = null;
		/// <summary>
		/// Half-width of a grab handle in image units. It is added to image coordinates before
		/// conversion to the screen, so the handle's screen size follows the zoom.
		/// </summary>
		private const int m_ClickPrecision = 2;
		/// <summary>
		/// Opacity passed to every mark constructor here that takes one; it matches the alpha of
		/// m_MarkColor.
		/// </summary>
		private const int m_DefaultOpacity = 127;
		/// <summary>
		/// Font name, size and style used by every text mark type created in MouseUp.
		/// </summary>
		private const string m_DefaultFontName = "Arial";
		private const float m_DefaultFontSize = 11.25F;
		private const FontStyle m_DefaultFontStyle = FontStyle.Regular;
		
		/// <summary>
		/// The mark that the context menu, the property dialog, resizing and in-place text editing
		/// act on. Setting it, even to null or to the same mark, first closes any in-place text
		/// edit on the old mark.
		/// </summary>
		private ImGearARTMark CurMark
		{
			get
			{
				return m_CurMark;
			}
			// The old mark is tested against each editable text type in turn. Each match calls
			// EndEdit and fires NotifyModifyMark with TEXT_EDIT for the old mark, so callers such
			// as SetAction and Complete commit typed text just by assigning null.
			set
			{
				// Editing applied to the Current Mark should be stopped
				if (m_CurMark is ImGearARTRichText)
				{
					((ImGearARTRichText)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTText)
				{
					((ImGearARTText)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTTextCallout)
				{
					((ImGearARTTextCallout)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTTextFromFile)
				{
					((ImGearARTTextFromFile)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTTypedText)
				{
					((ImGearARTTypedText)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTTextStamp)
				{
					((ImGearARTTextStamp)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				if (m_CurMark is ImGearARTNote)
				{
					((ImGearARTNote)m_CurMark).EndEdit(PageView);
					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, m_CurMark, ImGearARTModifyReason.TEXT_EDIT);
				}

				// The assignment comes last so the notifications above report the mark whose edit
				// just ended, not the incoming one.
				m_CurMark = value;
			}
		}

		/// <summary>
		/// Starting in NONE gives m_SelPoints its single entry, which MouseMove needs because it
		/// writes to the last index. It also clears the current mark and the preview painter.
		/// </summary>
		public ImGearARTEditProcessor(ImGearPageView PageView, ImGearARTPage Page):base(PageView, Page)
		{
			// Set current action
			SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
		}

		/// <summary>
		/// Re-applies an encryption mark after it was moved or resized. It does nothing unless the
		/// mark is an encryption type, is selected and a page is given. If another encryption mark
		/// whose Applied flag is set overlaps it, the mark is decrypted instead of encrypted.
		/// </summary>
		private void SmartEncrypt(ImGearARTMark Encryption, ImGearPage Page)
		{
			if (Encryption.Type != ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION)
				return;
			
			if (!m_ARTPage.MarkIsSelected(Encryption))
				return;
			
			if (Page == null)
				return;

			// Becomes true when any other applied encryption mark's bounds intersect this one.
			bool bReveal = false;
			ImGearARTEncryption Enc = (ImGearARTEncryption)Encryption;
			
			// Every mark on the page is scanned, selected or not.
			foreach(ImGearARTMark Mark in m_ARTPage)
			{
				if (Mark.Type == ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION)
				{
					ImGearARTEncryption Enc2 = (ImGearARTEncryption)Mark;
					// Reference comparison skips the mark itself during the scan.
					if (Enc2 != Enc)
					{
						if (Enc2.Applied)
						{
							// Only intersections with marks that are currently applied count.
							if (Enc2.Bounds.Intersect(Enc.Bounds))
							{
								bReveal = true;
								// One overlap decides the outcome, so the scan stops there.
								break;
							}
						}
					}
				}
			}

			// With no overlap the mark encrypts the given page.
			if (!bReveal)
				Enc.Encrypt(Page);
			else
				// Clear object to prevent people from knowing about it.
				Enc.Decrypt();
		}


		// Check for the mouse interaction with the image mark
		private bool SetCursorRect(int X, int Y, ImGearRectangle Bounds)
		{
			// Builds a 4x4 grid of image points from the x values Left-p, Left+p, Right-p, Right+p
			// and the y values Top-p, Top+p, Bottom-p, Bottom+p, with p = m_ClickPrecision. Entry
			// 4*i+j pairs the i-th x with the j-th y. Example: bounds from (10,20) to (50,60) give
			// x values 8,12,48,52 and y values 18,22,58,62.
			ImGearPoint[] Points = new ImGearPoint[16];

			Points[0].X = Bounds.Left - m_ClickPrecision;
			Points[0].Y = Bounds.Top - m_ClickPrecision;
			Points[1].X = Bounds.Left - m_ClickPrecision;
			Points[1].Y = Bounds.Top + m_ClickPrecision;
			Points[2].X = Bounds.Left - m_ClickPrecision;
			Points[2].Y = Bounds.Bottom - m_ClickPrecision;
			Points[3].X = Bounds.Left - m_ClickPrecision;
			Points[3].Y = Bounds.Bottom + m_ClickPrecision;

			Points[4].X = Bounds.Left + m_ClickPrecision;
			Points[4].Y = Bounds.Top - m_ClickPrecision;
			Points[5].X = Bounds.Left + m_ClickPrecision;
			Points[5].Y = Bounds.Top + m_ClickPrecision;
			Points[6].X = Bounds.Left + m_ClickPrecision;
			Points[6].Y = Bounds.Bottom - m_ClickPrecision;
			Points[7].X = Bounds.Left + m_ClickPrecision;
			Points[7].Y = Bounds.Bottom + m_ClickPrecision;

			Points[8].X = Bounds.Right - m_ClickPrecision;
			Points[8].Y = Bounds.Top - m_ClickPrecision;
			Points[9].X = Bounds.Right - m_ClickPrecision;
			Points[9].Y = Bounds.Top + m_ClickPrecision;
			Points[10].X = Bounds.Right - m_ClickPrecision;
			Points[10].Y = Bounds.Bottom - m_ClickPrecision;
			Points[11].X = Bounds.Right - m_ClickPrecision;
			Points[11].Y = Bounds.Bottom + m_ClickPrecision;

			Points[12].X = Bounds.Right + m_ClickPrecision;
			Points[12].Y = Bounds.Top - m_ClickPrecision;
			Points[13].X = Bounds.Right + m_ClickPrecision;
			Points[13].Y = Bounds.Top + m_ClickPrecision;
			Points[14].X = Bounds.Right + m_ClickPrecision;
			Points[14].Y = Bounds.Bottom - m_ClickPrecision;
			Points[15].X = Bounds.Right + m_ClickPrecision;
			Points[15].Y = Bounds.Bottom + m_ClickPrecision;

			// Converts the grid to screen coordinates. A rotated or flipped page or display can
			// leave the grid in another order, which the sort below undoes.
			m_ARTPage.ConvertCoordinates(	PageView, PageView.Display, 
												m_Graphics.GetGraphics(),
												ImGearCoordConvModes.IMAGE_TO_SCREEN, Points);

			ImGearPointComparer PointComparer = new ImGearPointComparer();
			// Sorting by X then Y restores column order on screen for any orientation, as long as
			// the bounds are wider and taller than a handle. Entries 0 to 7 then span the left
			// strip, 8 to 15 the right strip, 0 to 13 the top strip and 2 to 15 the bottom strip.
			Array.Sort(Points, PointComparer);


			// Check all corners
			if ((	X >= Points[0].X && X <= Points[7].X && Y >= Points[0].Y && Y <= Points[7].Y) &&
				(	X >= Points[0].X && X <= Points[13].X && Y >= Points[0].Y && Y <= Points[13].Y))
			{
				// A pointer in both the left and top strips is on the screen's top-left corner.
				// Corners are tested before sides because a corner point also lies in two side
				// strips. The combined page and display orientation maps that screen corner to the
				// image corner ResizeRect must move; under ORIENT_TOP_LEFT it is NW.
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.NE; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.SW; break;
				}
                
				// The cursor stays screen-relative: a top-left/bottom-right diagonal, whichever
				// image corner was chosen.
				PageView.Cursor = Cursors.SizeNWSE;
				return true;
			}

			// Right strip and bottom strip: the screen's bottom-right corner, which becomes SE
			// under ORIENT_TOP_LEFT.
			if ((	X >= Points[8].X && X <= Points[15].X && Y >= Points[8].Y && Y <= Points[15].Y) &&
				(	X >= Points[2].X && X <= Points[15].X && Y >= Points[2].Y && Y <= Points[15].Y))
			{
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.SW; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.NE; break;
				}
                
				PageView.Cursor = Cursors.SizeNWSE;
				return true;
			}


			// Check all corners
			if ((	X >= Points[0].X && X <= Points[7].X && Y >= Points[0].Y && Y <= Points[7].Y) &&
				(	X >= Points[2].X && X <= Points[15].X && Y >= Points[2].Y && Y <= Points[15].Y))
			{
				// Left strip and bottom strip: the screen's bottom-left corner, which becomes SW
				// under ORIENT_TOP_LEFT and shows the other diagonal cursor.
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.NW; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.SE; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.NW; break;
				}
                
				PageView.Cursor = Cursors.SizeNESW;
				return true;
			}

			// Right strip and top strip: the screen's top-right corner, which becomes NE under
			// ORIENT_TOP_LEFT.
			if ((	X >= Points[8].X && X <= Points[15].X && Y >= Points[8].Y && Y <= Points[15].Y) &&
				(	X >= Points[0].X && X <= Points[13].X && Y >= Points[0].Y && Y <= Points[13].Y))
			{
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.SE; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.SW; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.NE; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.NW; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.SE; break;
				}
                
				PageView.Cursor = Cursors.SizeNESW;
				return true;
			}


			// Check left and right sides
			if (X >= Points[0].X && X <= Points[7].X && Y >= Points[0].Y && Y <= Points[7].Y)
			{
				// Only the left strip matched, so the pointer is on the left side away from both
				// corners. In the example grid at one-to-one scale with no offset, the pointer
				// (11,40) lands here, and W is chosen under ORIENT_TOP_LEFT.
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.N; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.W; break;
				}
                
				PageView.Cursor = Cursors.SizeWE;
				return true;
			}

			// Right strip alone gives E under ORIENT_TOP_LEFT; the quarter-turn orientations map
			// it to N or S instead.
			if (X >= Points[8].X && X <= Points[15].X && Y >= Points[8].Y && Y <= Points[15].Y)
			{
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.S; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.E; break;
				}
                
				PageView.Cursor = Cursors.SizeWE;
				return true;
			}



			// Check top and bottom sides
			if (X >= Points[0].X && X <= Points[13].X && Y >= Points[0].Y && Y <= Points[13].Y)
			{
				// Top strip alone gives N under ORIENT_TOP_LEFT. Because corners were tested
				// first, only the middle part of the side reaches here.
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.E; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.S; break;
				}

				PageView.Cursor = Cursors.SizeNS;
				return true;
			}

			// Bottom strip alone gives S under ORIENT_TOP_LEFT.
			if (X >= Points[2].X && X <= Points[15].X && Y >= Points[2].Y && Y <= Points[15].Y)
			{
				switch(ImGearOrientation.Combine(m_ARTPage.Orientation, PageView.Display.Orientation).Value)
				{
					case ImGearOrientationModes.ORIENT_TOP_LEFT: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_LEFT_BOTTOM: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT: m_Resize = ImGearARTFormsResizeType.N; break;
					case ImGearOrientationModes.ORIENT_RIGHT_TOP: m_Resize = ImGearARTFormsResizeType.W; break;

					case ImGearOrientationModes.ORIENT_TOP_RIGHT: m_Resize = ImGearARTFormsResizeType.E; break;
					case ImGearOrientationModes.ORIENT_LEFT_TOP: m_Resize = ImGearARTFormsResizeType.W; break;
					case ImGearOrientationModes.ORIENT_BOTTOM_LEFT: m_Resize = ImGearARTFormsResizeType.S; break;
					case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM: m_Resize = ImGearARTFormsResizeType.N; break;
				}

				PageView.Cursor = Cursors.SizeNS;
				return true;
			}

			// Outside every strip, m_Resize and the cursor are left as they were. SetCursor has
			// already set SizeAll for this case and does not use the result.
			return false;
		}

		// Check for the mouse interaction with the image point
		private bool SetCursorPoint(int X, int Y, ImGearPoint Point)
		{
			// Makes a square of side 2p around the vertex in image units. After conversion and the
			// X-then-Y sort, entry 0 is its smallest screen corner and entry 3 its largest.
			// Example at one-to-one scale: a vertex at (30,40) accepts pointers from (28,38) to
			// (32,42).
			ImGearPoint[] Points = new ImGearPoint[4];

			Points[0].X = Point.X - m_ClickPrecision;
			Points[0].Y = Point.Y - m_ClickPrecision;
			Points[1].X = Point.X - m_ClickPrecision;
			Points[1].Y = Point.Y + m_ClickPrecision;

			Points[2].X = Point.X + m_ClickPrecision;
			Points[2].Y = Point.Y - m_ClickPrecision;
			Points[3].X = Point.X + m_ClickPrecision;
			Points[3].Y = Point.Y + m_ClickPrecision;

			m_ARTPage.ConvertCoordinates(	PageView, PageView.Display, 
				m_Graphics.GetGraphics(),
				ImGearCoordConvModes.IMAGE_TO_SCREEN, Points);

			ImGearPointComparer PointComparer = new ImGearPointComparer();
			Array.Sort(Points, PointComparer);

			// Check
			if ((	X >= Points[0].X && X <= Points[3].X && Y >= Points[0].Y && Y <= Points[3].Y))
			{
				// POINT tells ResizeRect's callers that a vertex, not a box side, was hit. The
				// vertex index is stored by SetCursor, and the hand cursor is what MouseDown and
				// the text cases test afterwards.
				m_Resize = ImGearARTFormsResizeType.POINT;
                
				PageView.Cursor = Cursors.Hand;
				return true;
			}

			return false;
		}

		// Change the coordinates, according to selected resizing mode
		private void ResizeRect(ref int X, ref int Y, ref int Width, ref int Height)
		{
			// Points[1] is the live pointer in image units: during a resize m_SelPoints holds the
			// press point and the pointer, which MouseMove keeps current. The opposite side stays
			// fixed and the moved side goes to the pointer. Nothing stops the size from reaching
			// zero or below when the pointer passes the fixed side.
			ImGearPoint[] Points = GetImagePoints();

			switch (m_Resize)
			{
				// The west edge moves to the pointer and the east edge stays. X=10, Width=40 and
				// pointer x=5 give Width 40-(5-10)=45 and X=5, so the right edge stays at 50.
				case ImGearARTFormsResizeType.W:
					Width  -= (Points[1].X - X);
					X = Points[1].X;
					break;
				// This reduces to Width = pointer x - X. X=10 and pointer x=60 give Width 50.
				case ImGearARTFormsResizeType.E:
					Width  += (Points[1].X - X) - Width;
					break;
				// Same as W on the vertical axis: the top follows the pointer and the bottom
				// stays.
				case ImGearARTFormsResizeType.N:
					Height -= (Points[1].Y - Y);
					Y = Points[1].Y;
					break;
				// Height becomes pointer y - Y, and the top stays where it was.
				case ImGearARTFormsResizeType.S:
					Height += (Points[1].Y - Y) - Height;
					break;
				// Corners combine the two matching side rules, one per axis.
				case ImGearARTFormsResizeType.NW:
					Height -= (Points[1].Y - Y);
					Y = Points[1].Y;
					Width  -= (Points[1].X - X);
					X = Points[1].X;
					break;
				case ImGearARTFormsResizeType.NE:
					Height -= (Points[1].Y - Y);
					Y = Points[1].Y;
					Width  += (Points[1].X - X) - Width;
					break;
				case ImGearARTFormsResizeType.SW:
					Height += (Points[1].Y - Y) - Height;
					Width -= (Points[1].X - X);
					X = Points[1].X;
					break;
				case ImGearARTFormsResizeType.SE:
					Height += (Points[1].Y - Y) - Height;
					Width  += (Points[1].X - X) - Width;
					break;		
			}
		}

		// Change the coordinates of resizable point
		private ImGearPoint ResizePoint()
		{
			// Returns the live pointer in image units as the new vertex position; the caller
			// stores it at the index chosen on hover.
			ImGearPoint[] Points = GetImagePoints();

			return new ImGearPoint(Points[1].X, Points[1].Y);
		}

		private void LoadARTMarkAttrsDialog(Object sender, EventArgs e)
		{
			// Edits CurMark, which the right-click or double-click handler set just before.
			ImGearARTPropertyDialog Dialog = new ImGearARTPropertyDialog(PageView, CurMark);

			// Attribute changes are reported only when the dialog is confirmed.
			if (Dialog.ShowDialog(PageView) == DialogResult.OK)
			{
				if (ToolBar.NotifyModifyMark != null)
					ToolBar.NotifyModifyMark(m_ARTPage, CurMark, ImGearARTModifyReason.ATTRIBUTE_CHANGE);
			}
				
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
			Dialog.Dispose();
			// Clearing the current mark ends any in-place text edit it had.
			CurMark = null;
		}

		private void CutSelectedMarks(Object sender, EventArgs e)
		{
			// The selected marks are gathered first and handed over in one call, so the page is
			// not changed while it is enumerated.
			ArrayList MarkList = new ArrayList();
			
			foreach(ImGearARTMark Mark in m_ARTPage)
			{
				if (m_ARTPage.MarkIsSelected(Mark))
					MarkList.Add(Mark);
			}

			m_ARTPage.CutMarks(MarkList);
			// Cut marks leave the page, so the current mark is cleared.
			CurMark = null;
			PageView.Update();
		}

		private void CopySelectedMarks(Object sender, EventArgs e)
		{
			ArrayList MarkList = new ArrayList();
			
			foreach(ImGearARTMark Mark in m_ARTPage)
			{
				if (m_ARTPage.MarkIsSelected(Mark))
					MarkList.Add(Mark);
			}

			// Copy leaves both the page and the current mark unchanged; only a repaint follows.
			m_ARTPage.CopyMarks(MarkList);
			PageView.Update();
		}

		private void DeleteSelectedMarks(Object sender, EventArgs e)
		{
			ArrayList MarkList = new ArrayList();

			foreach(ImGearARTMark Mark in m_ARTPage)
			{
				if (m_ARTPage.MarkIsSelected(Mark))
				{
					MarkList.Add(Mark);

					// Each delete is reported while the mark is still on the page, before the
					// batch removal below.
					if (ToolBar.NotifyDeleteMark != null)
						ToolBar.NotifyDeleteMark(m_ARTPage, Mark);
				}
			}

			// Removal happens once, after every notification has fired.
			m_ARTPage.RemoveMarks(MarkList);
			CurMark = null;
			PageView.Update();
		}

		private void BringToFrontSelectedMark(Object sender, EventArgs e)
		{
			// Z-order commands act only on CurMark, the right-clicked mark, not on the whole
			// selection.
			m_ARTPage.MarkBringToFront(CurMark);
			PageView.Update();
		}

		private void SendToBackSelectedMark(Object sender, EventArgs e)
		{
			// Like BringToFront, this moves only CurMark within the page's drawing order.
			m_ARTPage.MarkSendToBack(CurMark);
			PageView.Update();
		}

		/// <summary>
		/// Switches mode and picks the preview painter that PageView calls after drawing; m_Action
		/// is written last. RESIZE has no case, so it keeps whatever painter is registered, and
		/// CREATE with an unlisted mark type registers nothing new.
		/// </summary>
		private void SetAction(ImGearARTFormsAction Action, ImGearARTMarkType Button)
		{
			switch (Action)
			{
				case ImGearARTFormsAction.NONE:
					// Returning to idle drops the preview, cuts the collected points to one, ends
					// text editing by clearing the current mark and resets the handle choice.
					PageView.RegisterAfterDraw(null);
					// One entry is the minimum: MouseMove writes to the last element and AddPoint
					// appends after it.
					m_SelPoints = new Point[1];
					CurMark = null;
					m_Resize = ImGearARTFormsResizeType.W;
					m_ResizePointIdx = -1;
					if (ToolBar != null)
					{
						// Clearing the toolbar button makes the next left press select instead of
						// creating another mark of the same type; this step is skipped when
						// ToolBar is null.
						ToolBar.Button = ImGearARTMarkType.ART_MARKTYPE_UNDEFINED;

						ToolBar.btnSelect.Focus();
						PageView.Focus();
					}
					break;

				case ImGearARTFormsAction.SELECT:
					// Area selection paints the dotted rectangle between the press point and the
					// pointer.
					PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawSelector));
					break;

				case ImGearARTFormsAction.MOVE:
					// Moving shows no preview; the marks themselves move in MouseMove.
					PageView.RegisterAfterDraw(null);
					break;

				case ImGearARTFormsAction.CREATE:
					// Each creatable type gets a painter matching its rough shape.
					// Rectangle-bounded types get a filled or outline box, ellipses an ellipse,
					// and two-point types a line. Multi-point types get a polyline, polygon or
					// curve, and text types a text box.
					switch (Button)
					{
						case ImGearARTMarkType.ART_MARKTYPE_AUDIO:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_BUTTON:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_EMBED:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_REF:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_HOTSPOT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT_FILLED:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT_HOLLOW:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_HIGHLIGHTER:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_REDACTION:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledEllipse));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_FILLED:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledEllipse));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_HOLLOW:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowEllipse));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_LINE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawLine));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ARROW:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawLine));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RULER:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawLine));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_PROTRACTOR:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawPolyline));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POLYLINE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawPolyline));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_FREELINE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawPolyline));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledPolygon));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON_FILLED:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledPolygon));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON_HOLLOW:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowPolygon));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawRichText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_NOTE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawHollowText));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_PIN_UP_TEXT:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawFilledRect));
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POINT:
						{
							// Points need no preview; the mark is placed on release.
							PageView.RegisterAfterDraw(null);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_CURVE:
						{
							PageView.RegisterAfterDraw(new ImGearPageView.AfterDraw(DrawCurve));
							break;
						}
					}
					break;
			}
			m_Action = Action;
		}
		
		// Get points from screen coordinates to image ones
		private ImGearPoint[] GetImagePoints()
		{
			// Copies the screen points and converts them to image coordinates. The result has the
			// same length and order as m_SelPoints, which itself is not changed.
			ImGearPoint[] Points = new ImGearPoint[m_SelPoints.Length];

			for (int i=0;i<m_SelPoints.Length;i++)
			{
				Points[i].X = m_SelPoints[i].X;
				Points[i].Y = m_SelPoints[i].Y;
			}

			m_ARTPage.ConvertCoordinates( PageView, PageView.Display,
													m_Graphics.GetGraphics(),
													ImGearCoordConvModes.SCREEN_TO_IMAGE, Points);
			return Points;
		}

		// Point mode functions
		private void AddPoint(int X, int Y)
		{
			// Appends by copying into a new array one longer. Freehand drawing calls this on every
			// mouse move, so a long stroke grows it one point at a time.
			Point[] Points = new Point[m_SelPoints.Length+1];

			for (int i=0;i<m_SelPoints.Length;i++)
				Points[i] = m_SelPoints[i];

			Points[m_SelPoints.Length].X = X;
			Points[m_SelPoints.Length].Y = Y;

			m_SelPoints = Points;
		}

		private void RemoveLastPoint()
		{
			// Never drops below one point, because MouseMove always writes the last element. In a
			// double-click, the second press removes the point the first press added, so the
			// clicked spot is kept only once.
			if (m_SelPoints.Length > 1)
			{
				Point[] Points = new Point[m_SelPoints.Length-1];

				for (int i=0;i<Points.Length;i++)
					Points[i] = m_SelPoints[i];

				m_SelPoints = Points;
			}

		}

		
		// Visualization functions
		private void DrawSelector(Graphics gr)
		{
			// Draws only when a second point exists; like the other box painters it normalises the
			// rectangle so a drag in any direction gives a positive size.
			if (m_SelPoints.Length > 1)
			{
				Pen pen = new Pen(m_SelectorColor);
				pen.DashStyle = DashStyle.Dot;
				// Min picks the top-left corner and Abs+1 the size. Corners (30,40) and (10,15)
				// give x=10, y=15, width 21, height 26, and a press without movement still draws a
				// one-pixel box.
				gr.DrawRectangle( pen,Math.Min(m_SelPoints[0].X,m_SelPoints[1].X),
											Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y),
											Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1,
											Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
			}
		}

		private void DrawHollowRect(Graphics gr)
		{
			// Unlike DrawSelector, this and the painters below read m_SelPoints[1] without a
			// check. They are only registered in CREATE, which MouseDown enters after AddPoint has
			// made at least two points.
			Pen pen = new Pen(m_MarkColor);

			gr.DrawRectangle(	pen, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X),
				Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y),
				Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1,
				Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawFilledRect(Graphics gr)
		{
			SolidBrush brush = new SolidBrush(m_MarkColor);

			gr.FillRectangle(	brush, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X),
				Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y),
				Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1,
				Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawHollowEllipse(Graphics gr)
		{
			Pen pen = new Pen(m_MarkColor);

			gr.DrawEllipse(	pen, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X),
				Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y),
				Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1,
				Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawFilledEllipse(Graphics gr)
		{
			SolidBrush brush = new SolidBrush(m_MarkColor);

			gr.FillEllipse(	brush, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X),
				Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y),
				Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1,
				Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawLine(Graphics gr)
		{
			Pen pen = new Pen(m_MarkColor);
			
			gr.DrawLine(pen,m_SelPoints[0].X, m_SelPoints[0].Y,m_SelPoints[1].X, m_SelPoints[1].Y);
		}

		private void DrawFilledPolygon(Graphics gr)
		{
			// Two points enclose no area, so the pair is shown as a line until a third vertex is
			// clicked.
			if (m_SelPoints.Length == 2)
			{
				Pen pen = new Pen(m_MarkColor);

				gr.DrawLine(pen, m_SelPoints[0].X, m_SelPoints[0].Y,m_SelPoints[1].X, m_SelPoints[1].Y);
				return;
			}

			// From three points on, the vertices in click order, plus the one under the pointer,
			// are filled as one polygon.
			SolidBrush brush = new SolidBrush(m_MarkColor);

			gr.FillPolygon(brush, m_SelPoints);
		}

		private void DrawHollowPolygon(Graphics gr)
		{
			Pen pen = new Pen(m_MarkColor);

			if (m_SelPoints.Length == 2)
			{
				gr.DrawLine(pen, m_SelPoints[0].X, m_SelPoints[0].Y,m_SelPoints[1].X, m_SelPoints[1].Y);
				return;
			}

			gr.DrawPolygon(pen, m_SelPoints);
		}

		private void DrawPolyline(Graphics gr)
		{
			Pen pen = new Pen(m_MarkColor);
			
			// DrawLines needs at least two points, which CREATE mode guarantees.
			gr.DrawLines(pen, m_SelPoints);
		}

		private void DrawCurve(Graphics gr)
		{
			Pen pen = new Pen(m_MarkColor);

			// Draws a smooth curve through every collected point, including the one under the
			// pointer.
			gr.DrawCurve(pen, m_SelPoints);
		}
		
		private void DrawText(Graphics gr)
		{
			// Text previews fill with the text colour and then outline the same rectangle in
			// black.
			SolidBrush brush1 = new SolidBrush(m_TextFillColor);
			gr.FillRectangle(brush1, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X), Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y), Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1, Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);

			Pen pen = new Pen(Color.Black);
			gr.DrawRectangle(pen, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X), Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y), Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1, Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawRichText(Graphics gr)
		{
			SolidBrush brush1 = new SolidBrush(m_RichTextFillColor);
			gr.FillRectangle(brush1, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X), Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y), Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1, Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
			
			Pen pen = new Pen(Color.Black);
			gr.DrawRectangle(pen, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X), Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y), Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1, Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		private void DrawHollowText(Graphics gr)
		{
			// Outline only, in the half-transparent mark colour.
			Pen pen = new Pen(m_MarkColor);
			
			gr.DrawRectangle(pen, Math.Min(m_SelPoints[0].X,m_SelPoints[1].X), Math.Min(m_SelPoints[0].Y,m_SelPoints[1].Y), Math.Abs(m_SelPoints[1].X - m_SelPoints[0].X)+1, Math.Abs(m_SelPoints[1].Y - m_SelPoints[0].Y)+1);
		}

		/// <summary>
		/// Chooses the hover cursor and, for a selected mark, which handle a press would grab. With
		/// a creation tool chosen, the cursor is always a crosshair. Otherwise empty space gets the
		/// arrow, and a selected mark gets SizeAll, which SetCursorRect or SetCursorPoint may
		/// replace. An unselected mark leaves the cursor unchanged.
		/// </summary>
		public override void SetCursor(int X, int Y)
		{
			switch(ToolBar.Button)
			{
				case ImGearARTMarkType.ART_MARKTYPE_UNDEFINED:
				{
					// A negative index means the pointer is over no mark.
					int Idx = HitTest(X, Y);
					if (Idx < 0)
					{
						PageView.Cursor = Cursors.Arrow;
						return;
					}

					if (m_ARTPage.MarkIsSelected(Idx))
					{
						PageView.Cursor = Cursors.SizeAll;
					
						// And check people trying to resize the shape
						ImGearARTMark Mark = m_ARTPage.MarkGet(Idx);
						// Box-shaped types test their bounds' side and corner strips, and
						// line-like types test each end. Multi-point types test every vertex, and
						// text marks with a callout test the box and then the callout tip.
						switch (Mark.Type)
						{
							case ImGearARTMarkType.ART_MARKTYPE_AUDIO:
								SetCursorRect(X, Y, Mark.Bounds);
								break; 

							case ImGearARTMarkType.ART_MARKTYPE_BUTTON:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_IMAGE:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_IMAGE_EMBED:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_IMAGE_REF:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_HOTSPOT:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_RECT:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_RECT_FILLED:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_RECT_HOLLOW:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_HIGHLIGHTER:
								SetCursorRect(X, Y, Mark.Bounds);
								break;
								
							case ImGearARTMarkType.ART_MARKTYPE_REDACTION:
								SetCursorRect(X, Y, Mark.Bounds);
								break;
								
							case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_FILLED:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_HOLLOW:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_LINE:
							{
								// Both ends are tested. When they lie within one handle of each
								// other, the end point wins because it is tested second.
								ImGearARTLine Line = (ImGearARTLine)Mark;
								if (SetCursorPoint(X, Y, Line.StartPoint))
									m_ResizePointIdx = 0;
								if (SetCursorPoint(X, Y, Line.EndPoint))
									m_ResizePointIdx = 1;
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_ARROW:
							{
								ImGearARTArrow Arrow = (ImGearARTArrow)Mark;
								if (SetCursorPoint(X, Y, Arrow.StartPoint))
									m_ResizePointIdx = 0;
								if (SetCursorPoint(X, Y, Arrow.EndPoint))
									m_ResizePointIdx = 1;
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_RULER:
							{
								ImGearARTRuler Ruler = (ImGearARTRuler)Mark;
								if (SetCursorPoint(X, Y, Ruler.StartPoint))
									m_ResizePointIdx = 0;
								if (SetCursorPoint(X, Y, Ruler.EndPoint))
									m_ResizePointIdx = 1;
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_PROTRACTOR:
							{
								ImGearARTProtractor Protractor = (ImGearARTProtractor)Mark;
								if (SetCursorPoint(X, Y, Protractor.StartPoint))
									m_ResizePointIdx = 0;
								// Start, head and end map to indices 0, 1 and 2, the order
								// MouseMove uses when dragging them.
								if (SetCursorPoint(X, Y, Protractor.HeadPoint))
									m_ResizePointIdx = 1;
								if (SetCursorPoint(X, Y, Protractor.EndPoint))
									m_ResizePointIdx = 2;
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_POLYLINE:
							{
								ImGearARTPolyline Polyline = (ImGearARTPolyline)Mark;
								// Vertices are tested in order, and the first one within reach of
								// the pointer wins.
								for(int i = 0; i < Polyline.NumberOfPoints; i++)
								{
									if (SetCursorPoint(X, Y, Polyline.GetPoint(i)))
									{
										m_ResizePointIdx = i;
										break;
									}
								}
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_POLYGON:
							{
								ImGearARTPolygon Polygon = (ImGearARTPolygon)Mark;
								for(int i = 0; i < Polygon.NumberOfPoints; i++)
								{
									if (SetCursorPoint(X, Y, Polygon.GetPoint(i)))
									{
										m_ResizePointIdx = i;
										break;
									}
								}
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_POLYGON_FILLED:
							{
								ImGearARTFilledPolygon FilledPolygon = (ImGearARTFilledPolygon)Mark;
								for(int i = 0; i < FilledPolygon.NumberOfPoints; i++)
								{
									if (SetCursorPoint(X, Y, FilledPolygon.GetPoint(i)))
									{
										m_ResizePointIdx = i;
										break;
									}
								}
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_POLYGON_HOLLOW:
							{
								ImGearARTHollowPolygon HollowPolygon = (ImGearARTHollowPolygon)Mark;
								for(int i = 0; i < HollowPolygon.NumberOfPoints; i++)
								{
									if (SetCursorPoint(X, Y, HollowPolygon.GetPoint(i)))
									{
										m_ResizePointIdx = i;
										break;
									}
								}
								break;
							}


							case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_TEXT:
							{
								ImGearARTText Text = (ImGearARTText)Mark;
								SetCursorRect(X, Y, Mark.Bounds);
								if (Text.Callout != null)
								{
									// The callout tip is stored relative to the mark's origin, so
									// its image position is the mark's X,Y plus the callout
									// offset; MouseMove writes it back the same way.
									SetCursorPoint(X, Y, new ImGearPoint(Text.X + Text.Callout.X, Text.Y + Text.Callout.Y));
									// The return value of SetCursorPoint is not used. A hand
									// cursor shows the tip was hit, which sets index 0 for a
									// callout drag; otherwise -1 keeps the box resize chosen just
									// above.
									if (PageView.Cursor == Cursors.Hand)
										m_ResizePointIdx = 0; 
									else
										m_ResizePointIdx = -1;
								}
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
							{
								ImGearARTTextCallout Text = (ImGearARTTextCallout)Mark;
								SetCursorRect(X, Y, Mark.Bounds);
								if (Text.Callout != null)
								{
									SetCursorPoint(X, Y, new ImGearPoint(Text.X + Text.Callout.X, Text.Y + Text.Callout.Y));
									if (PageView.Cursor == Cursors.Hand)
										m_ResizePointIdx = 0; 
									else
										m_ResizePointIdx = -1;
								}
								break;
							}

							case ImGearARTMarkType.ART_MARKTYPE_NOTE:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_PIN_UP_TEXT:
								SetCursorRect(X, Y, Mark.Bounds);
								break;

							case ImGearARTMarkType.ART_MARKTYPE_CURVE:
							{
								ImGearARTCurve Curve = (ImGearARTCurve)Mark;
								for(int i = 0; i < Curve.NumberOfPoints; i++)
								{
									if (SetCursorPoint(X, Y, Curve.GetPoint(i)))
									{
										m_ResizePointIdx = i;
										break;
									}
								}
								break;
							}
						}
					}

					break;
				}

				// Any chosen creation tool shows a crosshair over the whole view.
				default:
					PageView.Cursor = Cursors.Cross;
					break;
			}
		}

		/// <summary>
		/// Left presses collect points and start modes; right presses cancel a creation or open the
		/// mark menu. Other buttons do nothing.
		/// </summary>
		public override void MouseDown(Object sender, MouseEventArgs e)
		{
			switch (e.Button)
			{
				case MouseButtons.Right:
				{
					// Right presses in MOVE, RESIZE or SELECT mode do nothing.
					switch (m_Action)
					{
						case ImGearARTFormsAction.CREATE:
						{
							// A right press during creation abandons the shape under way, dropping
							// its preview and collected points.
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
							PageView.Update();
							break;
						}

						case ImGearARTFormsAction.NONE:
						{
							// A right press on a mark makes it current and selected, then offers a
							// context menu for it.
							int Idx = HitTest(e.X, e.Y);
							if (Idx != -1)
							{
								// Assigning CurMark ends any text edit still open on the
								// previously current mark.
								CurMark = m_ARTPage.MarkGet(Idx);
								// Without aggregate selection, the clicked mark replaces the
								// selection; with it, the mark is added.
								if (!AggregateSelect)
									m_ARTPage.SelectMarks(false);
								m_ARTPage.MarkSelect(CurMark, true);
								PageView.Update();
							
								// Cut, Copy and Delete act on the whole selection, while
								// BringToFront, SendToBack and Properties act on CurMark. Items
								// titled "-" are separators, and Cancel has no handler, so
								// choosing it only closes the menu.
								ContextMenu CMenu = new ContextMenu();
								CMenu.MenuItems.Add("Cut", new EventHandler(CutSelectedMarks));
								CMenu.MenuItems.Add("Copy", new EventHandler(CopySelectedMarks));
								CMenu.MenuItems.Add("Delete", new EventHandler(DeleteSelectedMarks));
							
								CMenu.MenuItems.Add("-");
							
								CMenu.MenuItems.Add("BringToFront", new EventHandler(BringToFrontSelectedMark));
								CMenu.MenuItems.Add("SendToBack", new EventHandler(SendToBackSelectedMark));
							
								CMenu.MenuItems.Add("-");
							
								CMenu.MenuItems.Add("Properties", new EventHandler(LoadARTMarkAttrsDialog));
							
								CMenu.MenuItems.Add("-");
							
								CMenu.MenuItems.Add("Cancel");
								CMenu.Show(PageView, new Point(e.X, e.Y));
							}
							break;
						}
					}
					break;
				}

				case MouseButtons.Left:
				{
					// Points are collected before the mode switch. A single press appends the
					// press location, and the second press of a double-click removes the point the
					// first one added.
					if (e.Clicks == 1)
						AddPoint(e.X, e.Y);
					else
						RemoveLastPoint();
					switch (m_Action)
					{
						case ImGearARTFormsAction.NONE:
						{
							if (ToolBar.Button == ImGearARTMarkType.ART_MARKTYPE_UNDEFINED)
							{
								// With no creation tool, a press on a mark selects it and brings
								// it to the front; a press on empty space starts an area
								// selection.
								int Idx = HitTest(e.X, e.Y);
								if (Idx != -1)
								{
									CurMark = m_ARTPage.MarkGet(Idx);
									if (!AggregateSelect)
										m_ARTPage.SelectMarks(false);
									m_ARTPage.MarkSelect(CurMark, true);
									// Every left press on a mark raises it to the top of the
									// drawing order.
									m_ARTPage.MarkBringToFront(CurMark);
									
									// A double-click first arrives as a single press, which starts
									// a move or resize that its release ends. The press with
									// Clicks 2 then lands here: text marks begin in-place editing
									// and other types open the property dialog.
									if (e.Clicks == 2)
									{
										switch (CurMark.Type)
										{
											case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
												// Rich text also gets a formatting toolbar bound to
												// the mark's control before editing begins.
												m_RTFToolBar = new ImGearARTRTFToolBar(PageView, ((ImGearARTRichText)CurMark).Control);
												m_RTFToolBar.Show();
												((ImGearARTRichText)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_TEXT:
												((ImGearARTText)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
												((ImGearARTTextCallout)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_NOTE:
												((ImGearARTNote)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE:
												((ImGearARTTextFromFile)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP:
												((ImGearARTTextStamp)CurMark).BeginEdit(PageView, PageView.Display);
												break;

											case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
												((ImGearARTTypedText)CurMark).BeginEdit(PageView, PageView.Display);
												break;										

											default:
												// Call the dialog to edit current mark attributes
												LoadARTMarkAttrsDialog(sender, e);
												break;
										}
									}
									else if (PageView.Cursor == Cursors.SizeAll || PageView.Cursor == Cursors.Arrow)
									{
										// SizeAll or Arrow means no resize handle was chosen on
										// hover, so the press moves the whole selection.
										PageView.Cursor = Cursors.SizeAll;
										SetAction(ImGearARTFormsAction.MOVE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
										// The anchor becomes the press point. m_SelPoints now
										// holds anchor and pointer, and MouseMove moves the
										// selection by their difference.
										m_SelPoints[0].X = e.X;
										m_SelPoints[0].Y = e.Y;
									}
									else
									{
										// Any other cursor is a resize or hand cursor from
										// SetCursorRect or SetCursorPoint, so the press grabs the
										// chosen side, corner or vertex.
										SetAction(ImGearARTFormsAction.RESIZE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
									}
								}
								else
								{
									// Clicking empty space clears the selection before the rubber
									// band starts.
									m_ARTPage.SelectMarks(false);
									SetAction(ImGearARTFormsAction.SELECT, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
								}
								// The repaint shows the new selection state whether or not a mark
								// was hit.
								PageView.Update();
							}
							else
							{
								// With a creation tool chosen, the selection is cleared and
								// creation starts. The two collected points are the shape's first
								// corner and the pointer.
								m_ARTPage.SelectMarks(false);
								SetAction(ImGearARTFormsAction.CREATE, ToolBar.Button);
							}
							break;
						}

						case ImGearARTFormsAction.CREATE:
						{
							// A double-click finishes a multi-point mark from every collected
							// point. Single clicks for these types only add vertices, because
							// MouseUp returns early for them.
							if (e.Clicks > 1)
							{
								ImGearARTMark Mark = null;
								ImGearRGBQuad BlackColor = new ImGearRGBQuad(0,0,0);
								// All vertices are converted to image coordinates, the space
								// AddMark is told to expect.
								ImGearPoint[] Points = GetImagePoints();

								switch (ToolBar.Button)
								{
									case ImGearARTMarkType.ART_MARKTYPE_POLYLINE:
										{
											ImGearRGBQuad GreenColor = new ImGearRGBQuad(0,255,0);

											Mark = new ImGearARTPolyline(Points, GreenColor, 
																					ImGearARTPenStyle.ART_PENSTYLE_SOLID, 
																					1, m_DefaultOpacity, false);
											break;
										}

									case ImGearARTMarkType.ART_MARKTYPE_POLYGON:
										{
											ImGearRGBQuad BlueColor = new ImGearRGBQuad(0,0,255);

											Mark = new ImGearARTPolygon(	Points, BlueColor, 
																						BlackColor, 
																						ImGearARTPenStyle.ART_PENSTYLE_SOLID,
																						1, m_DefaultOpacity);
											break;
										}

									case ImGearARTMarkType.ART_MARKTYPE_POLYGON_FILLED:
										{
											ImGearRGBQuad BlueColor = new ImGearRGBQuad(0,0,255);

											Mark = new ImGearARTFilledPolygon(Points, BlueColor);
											break;
										}

									case ImGearARTMarkType.ART_MARKTYPE_POLYGON_HOLLOW:
										{
											ImGearRGBQuad BlueColor = new ImGearRGBQuad(0,0,255);

											Mark = new ImGearARTHollowPolygon(	Points, BlueColor, 2, false);
											break;
										}

									case ImGearARTMarkType.ART_MARKTYPE_CURVE:
										{
											ImGearRGBQuad WhiteColor = new ImGearRGBQuad(255,255,255);

											Mark = new ImGearARTCurve(	Points, WhiteColor, 
																				ImGearARTPenStyle.ART_PENSTYLE_SOLID,
																				1, 0.6F, m_DefaultOpacity);
											break;
										}
								}

								if (ToolBar.NotifyPreCreateMark != null)
									ToolBar.NotifyPreCreateMark(m_ARTPage, Mark);
								// AddMark returns an index; the mark fetched back by that index is
								// the one selected and reported.
								Mark = m_ARTPage.MarkGet(m_ARTPage.AddMark(Mark, ImGearARTCoordinatesType.ART_COORD_IMAGE));
								m_ARTPage.MarkSelect(Mark, true);
								// Because the mode is now MOVE, the release that ends the
								// double-click passes through MouseUp's MOVE case, which returns
								// to NONE. Any pointer motion before that release moves the new
								// mark.
								SetAction(ImGearARTFormsAction.MOVE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
								
								PageView.Update();

								if (ToolBar.NotifyCreateMark != null)
									ToolBar.NotifyCreateMark(m_ARTPage, Mark);
							}
							else
							{
								// A protractor is complete after three single clicks. Presses at
								// A, B and C, with the pointer resting where it last moved, leave
								// A, B, C and the trailing pointer point: four entries.
								if (m_SelPoints.Length == 4)
								{
									switch (ToolBar.Button)
									{
										case ImGearARTMarkType.ART_MARKTYPE_PROTRACTOR:
										{
											ImGearRGBQuad RedColor = new ImGearRGBQuad(255,0,0);

											// Only the first three entries are used, as start,
											// head and end; the fourth is the trailing pointer
											// point.
											ImGearPoint[] Points = GetImagePoints();
											ImGearARTMark Mark = new ImGearARTProtractor(	Points[0], Points[1], 
																								Points[2], RedColor);
											if (ToolBar.NotifyPreCreateMark != null)
												ToolBar.NotifyPreCreateMark(m_ARTPage, Mark);
											// The protractor is added, selected and put into MOVE
											// like the double-click marks, so its final release
											// returns to NONE.
											Mark = m_ARTPage.MarkGet(m_ARTPage.AddMark(Mark, ImGearARTCoordinatesType.ART_COORD_IMAGE));
											m_ARTPage.MarkSelect(Mark, true);
											SetAction(ImGearARTFormsAction.MOVE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
								
											PageView.Update();

											if (ToolBar.NotifyCreateMark != null)
												ToolBar.NotifyCreateMark(m_ARTPage, Mark);
											break;
										}
									}
								}
							}
							break;
						}
					}
					break;
				}
			}
		}

		// Make an All-to-All mask on horizontal axe
		private ImGearOrientationModes GetHorizontalOrientation(ImGearOrientationModes Orientation)
		{
			// Unlisted values fall back to ORIENT_TOP_LEFT. Every case returns its input except
			// LEFT_BOTTOM and RIGHT_TOP, which swap with each other.
			ImGearOrientationModes Ret = ImGearOrientationModes.ORIENT_TOP_LEFT;
            
			switch (Orientation)
			{
				case ImGearOrientationModes.ORIENT_TOP_LEFT:
					Ret = ImGearOrientationModes.ORIENT_TOP_LEFT;
					break;

				case ImGearOrientationModes.ORIENT_TOP_RIGHT:
					Ret = ImGearOrientationModes.ORIENT_TOP_RIGHT;
					break;

				case ImGearOrientationModes.ORIENT_BOTTOM_LEFT:
					Ret = ImGearOrientationModes.ORIENT_BOTTOM_LEFT;
					break;

				case ImGearOrientationModes.ORIENT_BOTTOM_RIGHT:
					Ret = ImGearOrientationModes.ORIENT_BOTTOM_RIGHT;
					break;

				case ImGearOrientationModes.ORIENT_LEFT_TOP:
					Ret = ImGearOrientationModes.ORIENT_LEFT_TOP;
					break;

				case ImGearOrientationModes.ORIENT_LEFT_BOTTOM:
					Ret = ImGearOrientationModes.ORIENT_RIGHT_TOP;
					break;

				case ImGearOrientationModes.ORIENT_RIGHT_TOP:
					Ret = ImGearOrientationModes.ORIENT_LEFT_BOTTOM;
					break;

				case ImGearOrientationModes.ORIENT_RIGHT_BOTTOM:
					Ret = ImGearOrientationModes.ORIENT_RIGHT_BOTTOM;
					break;
			}

			return Ret;
		}

		/// <summary>
		/// A release ends the current drag. Only CREATE builds something here, and only for types
		/// made from a single drag or click.
		/// </summary>
		public override void MouseUp(Object sender, MouseEventArgs e)
		{
			ImGearPoint[] Points = null;

			switch (m_Action)
			{
				case ImGearARTFormsAction.MOVE:
				{
					// Decrypt any revealed(revealings)
					foreach(ImGearARTMark Mark in m_ARTPage)
					{
						// The first pass decrypts every selected encryption mark. Only then does
						// the second pass let SmartEncrypt decide, for each one, whether to
						// encrypt again, so each overlap test runs with all selected marks already
						// decrypted.
						if (Mark.Type == ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION)
						{
							if (m_ARTPage.MarkIsSelected(Mark))
							{
								ImGearARTEncryption Encryption = (ImGearARTEncryption)Mark;
								Encryption.Decrypt();
							}
						}
					}

					foreach(ImGearARTMark Mark in m_ARTPage)
					{
						if (Mark.Type == ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION)
						{
							if (m_ARTPage.MarkIsSelected(Mark))
							{
								SmartEncrypt(Mark, PageView.Page);
							}
						}
					}

					// A move is reported only when a press on a mark set CurMark, and only that
					// mark is named even if more were moved. After an area selection or a
					// double-click creation, CurMark is null.
					if (ToolBar.NotifyModifyMark != null)
						if (CurMark != null)
							ToolBar.NotifyModifyMark(m_ARTPage, CurMark, ImGearARTModifyReason.MOVE);

					SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
					PageView.Update();
					break;
				}

				case ImGearARTFormsAction.RESIZE:
				{
					// SmartEncrypt returns at once for marks that are not encryption marks, so
					// every resize can pass through it.
					SmartEncrypt(CurMark, PageView.Page);

					if (ToolBar.NotifyModifyMark != null)
						ToolBar.NotifyModifyMark(m_ARTPage, CurMark, ImGearARTModifyReason.RESIZE);

					SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
					PageView.Update();
					break;
				}

				case ImGearARTFormsAction.CREATE:
				{
					ImGearARTMark Mark = null;
					// Black defaults for fill and border, used by the shape and text constructors
					// below.
					ImGearRGBQuad FillColor = new ImGearRGBQuad(0,0,0);
					ImGearRGBQuad BorderColor = new ImGearRGBQuad(0,0,0);

					// Points[0] is where the drag began and Points[1] where it was released, in
					// image units.
					Points = GetImagePoints();
					switch (ToolBar.Button)
					{
						case ImGearARTMarkType.ART_MARKTYPE_AUDIO:
						{
							// Bounds are normalised like the preview: drag corners (40,30) and
							// (10,10) give left 10, top 10, width 31, height 21.
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTAudio(Bounds, "");
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_BUTTON:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTButton(Bounds, "Button");
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTImage(Bounds);
							((ImGearARTImage)Mark).Orientation = GetHorizontalOrientation(m_ARTPage.Orientation.Value);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_EMBED:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);

							// Cancelling the file dialog leaves Mark null, which the check after
							// the switch turns into a plain return to NONE.
							OpenFileDialog dlg = new OpenFileDialog();
							dlg.Title = "Load Image for Embedding";
							dlg.Filter = "All Files (*.*)|*.*";			
							dlg.DefaultExt = "*.*";
							dlg.FilterIndex = 1;
							dlg.RestoreDirectory = true;
										
							if (dlg.ShowDialog() != DialogResult.OK)
								break;

							// The file is opened read-only while others may still read and write
							// it. The page at index 0 goes into the embedded mark, and the stream
							// closes when the block ends.
							using (FileStream ImageStream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
							{
								ImGearPage ImagePage = ImGearFileFormats.LoadPage(ImageStream, 0);
								Mark = new ImGearARTImageEmb(Bounds, ImagePage);
								((ImGearARTImageEmb)Mark).Orientation = GetHorizontalOrientation(m_ARTPage.Orientation.Value);
							}

							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_REF:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);

							OpenFileDialog dlg = new OpenFileDialog();
							dlg.Title = "Load Image Reference";
							dlg.Filter = "All Files (*.*)|*.*";			
							dlg.DefaultExt = "*.*";
							dlg.FilterIndex = 1;
							dlg.RestoreDirectory = true;
										
							if (dlg.ShowDialog() != DialogResult.OK)
								break;
										
							// The mark keeps only the chosen path.
							Mark = new ImGearARTImageRef(Bounds, dlg.FileName);
							((ImGearARTImageRef)Mark).Orientation = GetHorizontalOrientation(m_ARTPage.Orientation.Value);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																		Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							// The user gives each encryption mark its password; cancelling creates no mark.
							InputBox ib = new InputBox("Password", "Please enter password for this part of image.", "", true);
							if (ib.ShowDialog() == DialogResult.OK)
								Mark = new ImGearARTEncryption(Bounds, ib.DlgText);
							// The input box is disposed whether or not a password was entered.
							ib.Dispose();
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_HOTSPOT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad RedColor = new ImGearRGBQuad(255, 0, 0);
							Mark = new ImGearARTHotSpot(Bounds, RedColor, m_DefaultOpacity);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																	Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad RedColor = new ImGearRGBQuad(255, 0, 0);
							Mark = new ImGearARTRectangle(	Bounds, RedColor, BorderColor, ImGearARTPenStyle.ART_PENSTYLE_SOLID,
																1, m_DefaultOpacity);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT_FILLED:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad RedColor = new ImGearRGBQuad(255, 0, 0);
							Mark = new ImGearARTFilledRectangle(Bounds, RedColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RECT_HOLLOW:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad RedColor = new ImGearRGBQuad(255, 0, 0);
							Mark = new ImGearARTHollowRectangle(Bounds, RedColor, 2, false);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_HIGHLIGHTER:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTHighlighter(Bounds, YellowColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_REDACTION:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad BlackColor = new ImGearRGBQuad(0, 0, 0);
							Mark = new ImGearARTRedaction(Bounds, BlackColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTEllipse(Bounds, YellowColor, BorderColor, ImGearARTPenStyle.ART_PENSTYLE_SOLID,
																1, m_DefaultOpacity);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_FILLED:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTFilledEllipse(Bounds, YellowColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_HOLLOW:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTHollowEllipse(Bounds, YellowColor, 2, false);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_LINE:
						{
							ImGearRGBQuad MagentaColor = new ImGearRGBQuad(255, 0, 255);
							Mark = new ImGearARTLine(Points[0], Points[1], MagentaColor,
																		ImGearARTPenStyle.ART_PENSTYLE_SOLID,
																		1, m_DefaultOpacity);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_ARROW:
						{
							ImGearRGBQuad MagentaColor = new ImGearRGBQuad(255, 0, 255);
							Mark = new ImGearARTArrow(Points[0], Points[1], MagentaColor, 1, false);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_RULER:
						{
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTRuler(Points[0], Points[1], YellowColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_FREELINE:
						{
							ImGearRGBQuad CyanColor = new ImGearRGBQuad(0,255,255);

							// The radART3 toolbar option decides whether a freehand stroke is
							// stored as a polyline or a freeline mark.
							if (ToolBar.radART3.Checked)
								Mark = new ImGearARTPolyline(Points, CyanColor, 
																		ImGearARTPenStyle.ART_PENSTYLE_SOLID, 1, 
																		m_DefaultOpacity, false);
							else
								Mark = new ImGearARTFreeLine(Points, CyanColor, 1, false, false);

							break;
						}
						
						case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
											Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTRichText(Bounds, "", YellowColor,
																new ImGearARTBorder(BorderColor, 1, ImGearARTPenStyle.ART_PENSTYLE_SOLID), 
																m_DefaultOpacity);
							((ImGearARTRichText)Mark).Orientation = GetHorizontalOrientation(m_ARTPage.Orientation.Value);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTText(	Bounds, "", FillColor, ImGearARTTextType.TEXT_ASCII, YellowColor,
																new ImGearARTBorder(BorderColor, 1, ImGearARTPenStyle.ART_PENSTYLE_SOLID), 
																false, m_DefaultOpacity, m_DefaultFontName, m_DefaultFontSize,
																m_DefaultFontStyle, null);
							((ImGearARTText)Mark).Orientation = GetHorizontalOrientation(m_ARTPage.Orientation.Value);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTTextCallout(	Bounds, "", FillColor,
																m_DefaultFontName, m_DefaultFontSize,
																m_DefaultFontStyle, null);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_NOTE:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							ImGearRGBQuad YellowColor = new ImGearRGBQuad(255, 255, 0);
							Mark = new ImGearARTNote(	Bounds, "", FillColor, YellowColor,
																m_DefaultFontName, m_DefaultFontSize,
																m_DefaultFontStyle);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTTextFromFile(	Bounds, "Text From File", FillColor,
																			m_DefaultFontName, m_DefaultFontSize,
																			m_DefaultFontStyle);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							// The stamp text is the current local date and time, in the current
							// culture's default format.
							Mark = new ImGearARTTextStamp(	Bounds, DateTime.Now.ToString(), FillColor,
																		m_DefaultFontName, m_DefaultFontSize,
																		m_DefaultFontStyle);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTTypedText(	Bounds, "", FillColor, 
																		m_DefaultFontName, m_DefaultFontSize,
																		m_DefaultFontStyle);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_PIN_UP_TEXT:
						{
							ImGearRectangle Bounds =	new ImGearRectangle(	Math.Min(Points[0].X,Points[1].X), Math.Min(Points[0].Y,Points[1].Y),
																Math.Abs(Points[1].X - Points[0].X)+1,Math.Abs(Points[1].Y - Points[0].Y)+1);
							Mark = new ImGearARTPinUpText(Bounds, "Pin Label", FillColor);
							break;
						}

						case ImGearARTMarkType.ART_MARKTYPE_POINT:
						{
							ImGearRGBQuad DarkRedColor = new ImGearRGBQuad(128,0,0);
							// A point mark is placed where the button was released.
							Mark = new ImGearARTPoint(Points[1], DarkRedColor, 1, m_DefaultOpacity);
							break;
						}

						// Polyline, polygon, curve and protractor types land here and return
						// without changing mode. CREATE therefore continues, and later presses
						// keep adding vertices until MouseDown finishes the mark.
						default:
							return;
					}
					
					// A cancelled file or password dialog leaves no mark to add.
					if (Mark == null)
					{
						SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
						PageView.Update();
						return;
					}

					if (ToolBar.NotifyPreCreateMark != null)
						ToolBar.NotifyPreCreateMark(m_ARTPage, Mark);
					// The page stores the mark in image coordinates; the object fetched back by
					// its index is the one selected and reported.
					Mark = m_ARTPage.MarkGet(m_ARTPage.AddMark(Mark, ImGearARTCoordinatesType.ART_COORD_IMAGE));
					m_ARTPage.MarkSelect(Mark, true);

					switch (ToolBar.Button)
					{
						// A new encryption mark is encrypted at once against the displayed page,
						// and the editor returns to idle.
						case ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION:
							((ImGearARTEncryption)Mark).Encrypt((ImGearPage)PageView.Page);
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);									
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
							// Deselect current mark to prevent it from moving in the
							// very first place when additional text is entered
							m_ARTPage.MarkSelect(Mark, false);
							// SetAction NONE clears the current mark, which would end editing, so
							// BeginEdit and the CurMark assignment must follow it. Setting CurMark
							// then lets the next change of CurMark, or Complete, end the edit and
							// report it.
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
							m_RTFToolBar = new ImGearARTRTFToolBar(PageView, ((ImGearARTRichText)Mark).Control);
							m_RTFToolBar.Show();
							((ImGearARTRichText)Mark).BeginEdit(PageView, PageView.Display);
							CurMark = Mark;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT:
							// Deselect current mark to prevent it from moving in the
							// very first place when additional text is entered
							m_ARTPage.MarkSelect(Mark, false);
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);

							((ImGearARTText)Mark).BeginEdit(PageView, PageView.Display);
							CurMark = Mark;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
							// Deselect current mark to prevent it from moving in the
							// very first place when additional text is entered
							m_ARTPage.MarkSelect(Mark, false);
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);

							((ImGearARTTextCallout)Mark).BeginEdit(PageView, PageView.Display);
							CurMark = Mark;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_NOTE:
							// Deselect current mark to prevent it from moving in the
							// very first place when additional text is entered
							m_ARTPage.MarkSelect(Mark, false);
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);

							((ImGearARTNote)Mark).BeginEdit(PageView, PageView.Display);
							CurMark = Mark;
							break;


						case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
							// Deselect current mark to prevent it from moving in the
							// very first place when additional text is entered
							m_ARTPage.MarkSelect(Mark, false);
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);

							((ImGearARTTypedText)Mark).BeginEdit(PageView, PageView.Display);
							CurMark = Mark;
							break;

						// Other types, including text from file and text stamp, are added without
						// in-place editing.
						default:
							SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
							break;
					}
								
					PageView.Update();

					// Creation is reported after the mark has been added, selected and repainted.
					if (ToolBar.NotifyCreateMark != null)
						ToolBar.NotifyCreateMark(m_ARTPage, Mark);
					break;
				}

				case ImGearARTFormsAction.SELECT:
				{
					// An area selection adds marks whose bounds lie wholly inside the dragged
					// rectangle in image units; marks only partly inside stay unselected. Example:
					// a rectangle from (0,0) to (100,100) selects a mark spanning 10 to 90 but not
					// one reaching 120.
					Points = GetImagePoints();

					foreach(ImGearARTMark Mark in m_ARTPage)
					{
						// This always holds in SELECT, because the press that started it appended
						// a point.
						if (Points.Length > 1)
						{
							if (	Mark.Bounds.Left	>= Math.Min(Points[0].X, Points[1].X))
							{
								if (	Mark.Bounds.Top		>= Math.Min(Points[0].Y, Points[1].Y))
								{
									if (	Mark.Bounds.Right	<= Math.Max(Points[0].X, Points[1].X))
									{
										if (	Mark.Bounds.Bottom	<= Math.Max(Points[0].Y, Points[1].Y))
										{
											m_ARTPage.MarkSelect(Mark, true);
										}
									}
								}
							}
						}
					}

					SetAction(ImGearARTFormsAction.NONE, ImGearARTMarkType.ART_MARKTYPE_UNDEFINED);
					PageView.Update();
					break;
				}
			}
		}

		/// <summary>
		/// Runs on every pointer motion. The hover cursor, and with it the chosen handle, is
		/// updated only when no button is held, so the handle stays fixed during a drag.
		/// </summary>
		public override void MouseMove(Object sender, MouseEventArgs e)
		{
			// Modulation of cursors
			if (e.Button == MouseButtons.None)
				SetCursor(e.X, e.Y);

			// Change last point
			m_SelPoints[m_SelPoints.Length-1].X = e.X;
			// In every mode the last collected point follows the pointer. It is the moving corner
			// of previews, the drag end of moves and the target of resizes.
			m_SelPoints[m_SelPoints.Length-1].Y = e.Y;

			switch (m_Action)
			{
				case ImGearARTFormsAction.NONE:
					break;

				case ImGearARTFormsAction.MOVE:
				{
					foreach(ImGearARTMark Mark in m_ARTPage)
					{
						if (m_ARTPage.MarkIsSelected(Mark))
						{
							// Anchor and pointer are converted to image units; their difference is
							// the move offset.
							ImGearPoint[] Points = GetImagePoints();
							if (Points.Length > 1)
							{
								// Every selected mark moves by the same image-unit offset.
								Mark.Move(Points[1].X - Points[0].X, Points[1].Y - Points[0].Y);
							}
						}
					}
					
					// Moving the anchor to the pointer makes each event apply only the motion
					// since the previous one. Example at one-to-one scale: anchor (100,100) and
					// pointer (105,98) move the marks by (5,-2), and the anchor becomes (105,98).
					m_SelPoints[0].X = e.X;
					m_SelPoints[0].Y = e.Y;
					
					break;
				}

				case ImGearARTFormsAction.RESIZE:
				{
					// Only CurMark is resized, even when more marks are selected. Box types pass
					// their X, Y, Width and Height through ResizeRect and write them back; point
					// types replace the vertex chosen on hover.
					switch(CurMark.Type)
					{
						// Resize can only be applied to the single mark
						case ImGearARTMarkType.ART_MARKTYPE_AUDIO:
							ImGearARTAudio Audio = (ImGearARTAudio)CurMark;

							// X, Y, Width and Height are declared in this case, but the whole
							// switch block shares their scope, so every later case reuses them
							// without declaring them. Moving or removing this case means declaring
							// them before the first use.
							int X = Audio.X;
							int Y = Audio.Y;
							int Width = Audio.Width;
							int Height = Audio.Height;
							// ResizeRect changes only the values its m_Resize case touches; the
							// rest are written back unchanged.
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Audio.X = X;
							Audio.Y = Y;
							Audio.Width = Width;
							Audio.Height = Height;
							break; 

						case ImGearARTMarkType.ART_MARKTYPE_BUTTON:
							ImGearARTButton Button = (ImGearARTButton)CurMark;

							X = Button.X;
							Y = Button.Y;
							Width = Button.Width;
							Height = Button.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Button.X = X;
							Button.Y = Y;
							Button.Width = Width;
							Button.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE:
							ImGearARTImage Image = (ImGearARTImage)CurMark;

							X = Image.X;
							Y = Image.Y;
							Width = Image.Width;
							Height = Image.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Image.X = X;
							Image.Y = Y;
							Image.Width = Width;
							Image.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_EMBED:
							ImGearARTImageEmb ImgEmb = (ImGearARTImageEmb)CurMark;

							X = ImgEmb.X;
							Y = ImgEmb.Y;
							Width = ImgEmb.Width;
							Height = ImgEmb.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							ImgEmb.X = X;
							ImgEmb.Y = Y;
							ImgEmb.Width = Width;
							ImgEmb.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_IMAGE_REF:
							ImGearARTImageRef ImgRef = (ImGearARTImageRef)CurMark;

							X = ImgRef.X;
							Y = ImgRef.Y;
							Width = ImgRef.Width;
							Height = ImgRef.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							ImgRef.X = X;
							ImgRef.Y = Y;
							ImgRef.Width = Width;
							ImgRef.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_ENCRYPTION:
							ImGearARTEncryption Encr = (ImGearARTEncryption)CurMark;

							X = Encr.X;
							Y = Encr.Y;
							Width = Encr.Width;
							Height = Encr.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Encr.X = X;
							Encr.Y = Y;
							Encr.Width = Width;
							Encr.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_HOTSPOT:
							ImGearARTHotSpot HotSpot = (ImGearARTHotSpot)CurMark;

							X = HotSpot.X;
							Y = HotSpot.Y;
							Width = HotSpot.Width;
							Height = HotSpot.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							HotSpot.X = X;
							HotSpot.Y = Y;
							HotSpot.Width = Width;
							HotSpot.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RECT:
							ImGearARTRectangle Rect = (ImGearARTRectangle)CurMark;

							X = Rect.X;
							Y = Rect.Y;
							Width = Rect.Width;
							Height = Rect.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Rect.X = X;
							Rect.Y = Y;
							Rect.Width = Width;
							Rect.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RECT_FILLED:
							ImGearARTFilledRectangle FillRect = (ImGearARTFilledRectangle)CurMark;

							X = FillRect.X;
							Y = FillRect.Y;
							Width = FillRect.Width;
							Height = FillRect.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							FillRect.X = X;
							FillRect.Y = Y;
							FillRect.Width = Width;
							FillRect.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RECT_HOLLOW:
							ImGearARTHollowRectangle HlRect = (ImGearARTHollowRectangle)CurMark;

							X = HlRect.X;
							Y = HlRect.Y;
							Width = HlRect.Width;
							Height = HlRect.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							HlRect.X = X;
							HlRect.Y = Y;
							HlRect.Width = Width;
							HlRect.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_HIGHLIGHTER:
							ImGearARTHighlighter Lighter = (ImGearARTHighlighter)CurMark;

							X = Lighter.X;
							Y = Lighter.Y;
							Width = Lighter.Width;
							Height = Lighter.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Lighter.X = X;
							Lighter.Y = Y;
							Lighter.Width = Width;
							Lighter.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_REDACTION:
							ImGearARTRedaction Redact = (ImGearARTRedaction)CurMark;

							X = Redact.X;
							Y = Redact.Y;
							Width = Redact.Width;
							Height = Redact.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Redact.X = X;
							Redact.Y = Y;
							Redact.Width = Width;
							Redact.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE:
							ImGearARTEllipse Ellipse = (ImGearARTEllipse)CurMark;

							X = Ellipse.X;
							Y = Ellipse.Y;
							Width = Ellipse.Width;
							Height = Ellipse.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Ellipse.X = X;
							Ellipse.Y = Y;
							Ellipse.Width = Width;
							Ellipse.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_FILLED:
							ImGearARTFilledEllipse FillEllipse = (ImGearARTFilledEllipse)CurMark;

							X = FillEllipse.X;
							Y = FillEllipse.Y;
							Width = FillEllipse.Width;
							Height = FillEllipse.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							FillEllipse.X = X;
							FillEllipse.Y = Y;
							FillEllipse.Width = Width;
							FillEllipse.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_ELLIPSE_HOLLOW:
							ImGearARTHollowEllipse HlEllipse = (ImGearARTHollowEllipse)CurMark;

							X = HlEllipse.X;
							Y = HlEllipse.Y;
							Width = HlEllipse.Width;
							Height = HlEllipse.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							HlEllipse.X = X;
							HlEllipse.Y = Y;
							HlEllipse.Width = Width;
							HlEllipse.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_LINE:
							ImGearARTLine Line = (ImGearARTLine)CurMark;

							// The index from hover selects the end: 0 is the start and 1 the end;
							// any other value leaves the line unchanged.
							if (m_ResizePointIdx == 0)
								Line.StartPoint = ResizePoint();
							if (m_ResizePointIdx == 1)
								Line.EndPoint = ResizePoint();
							break;

						case ImGearARTMarkType.ART_MARKTYPE_ARROW:
							ImGearARTArrow Arrow = (ImGearARTArrow)CurMark;

							if (m_ResizePointIdx == 0)
								Arrow.StartPoint = ResizePoint();
							if (m_ResizePointIdx == 1)
								Arrow.EndPoint = ResizePoint();
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RULER:
							ImGearARTRuler Ruler = (ImGearARTRuler)CurMark;

							if (m_ResizePointIdx == 0)
								Ruler.StartPoint = ResizePoint();
							if (m_ResizePointIdx == 1)
								Ruler.EndPoint = ResizePoint();
							break;

						case ImGearARTMarkType.ART_MARKTYPE_PROTRACTOR:
							ImGearARTProtractor Protractor = (ImGearARTProtractor)CurMark;

							if (m_ResizePointIdx == 0)
								Protractor.StartPoint = ResizePoint();
							if (m_ResizePointIdx == 1)
								Protractor.HeadPoint = ResizePoint();
							if (m_ResizePointIdx == 2)
								Protractor.EndPoint = ResizePoint();
							break;

						case ImGearARTMarkType.ART_MARKTYPE_POLYLINE:
							ImGearARTPolyline Polyline = (ImGearARTPolyline)CurMark;
							// The vertex at m_ResizePointIdx follows the pointer.
							Polyline.SetPoint(m_ResizePointIdx, ResizePoint());
							break;

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON:
							ImGearARTPolygon Polygon = (ImGearARTPolygon)CurMark;
							Polygon.SetPoint(m_ResizePointIdx, ResizePoint());
							break;

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON_FILLED:
							ImGearARTFilledPolygon FPolygon = (ImGearARTFilledPolygon)CurMark;
							FPolygon.SetPoint(m_ResizePointIdx, ResizePoint());
							break;

						case ImGearARTMarkType.ART_MARKTYPE_POLYGON_HOLLOW:
							ImGearARTHollowPolygon HlPolygon = (ImGearARTHollowPolygon)CurMark;
							HlPolygon.SetPoint(m_ResizePointIdx, ResizePoint());
							break;

						case ImGearARTMarkType.ART_MARKTYPE_RICH_TEXT:
							ImGearARTRichText RichText = (ImGearARTRichText)CurMark;

							X = RichText.X;
							Y = RichText.Y;
							Width = RichText.Width;
							Height = RichText.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							RichText.X = X;
							RichText.Y = Y;
							RichText.Width = Width;
							RichText.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT:
							ImGearARTText Text = (ImGearARTText)CurMark;

							// -1 means hover found the box rather than the callout tip, so the
							// rectangle is resized; otherwise the tip follows the pointer.
							if (m_ResizePointIdx == -1)
							{
								X = Text.X;
								Y = Text.Y;
								Width = Text.Width;
								Height = Text.Height;
								ResizeRect(ref X, ref Y, ref Width, ref Height);
								Text.X = X;
								Text.Y = Y;
								Text.Width = Width;
								Text.Height = Height;
							}
							else if (Text.Callout != null)
							{
								// The tip is stored relative to the mark's origin: a pointer at
								// (70,80) on a mark at (50,50) gives a callout of (20,30).
								ImGearPoint pt = ResizePoint();
								Text.Callout.X = pt.X - Text.X;
								Text.Callout.Y = pt.Y - Text.Y;
							}
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_CALLOUT:
							ImGearARTTextCallout Text2 = (ImGearARTTextCallout)CurMark;

							if (m_ResizePointIdx == -1)
							{
								X = Text2.X;
								Y = Text2.Y;
								Width = Text2.Width;
								Height = Text2.Height;
								ResizeRect(ref X, ref Y, ref Width, ref Height);
								Text2.X = X;
								Text2.Y = Y;
								Text2.Width = Width;
								Text2.Height = Height;
							}
							else if (Text2.Callout != null)
							{
								ImGearPoint pt = ResizePoint();
								Text2.Callout.X = pt.X - Text2.X;
								Text2.Callout.Y = pt.Y - Text2.Y;
							}
							break;

						case ImGearARTMarkType.ART_MARKTYPE_NOTE:
							ImGearARTNote Note = (ImGearARTNote)CurMark;

							X = Note.X;
							Y = Note.Y;
							Width = Note.Width;
							Height = Note.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Note.X = X;
							Note.Y = Y;
							Note.Width = Width;
							Note.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_FROM_FILE:
							ImGearARTTextFromFile Text3 = (ImGearARTTextFromFile)CurMark;

							X = Text3.X;
							Y = Text3.Y;
							Width = Text3.Width;
							Height = Text3.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Text3.X = X;
							Text3.Y = Y;
							Text3.Width = Width;
							Text3.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TEXT_STAMP:
							ImGearARTTextStamp Text4 = (ImGearARTTextStamp)CurMark;

							X = Text4.X;
							Y = Text4.Y;
							Width = Text4.Width;
							Height = Text4.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Text4.X = X;
							Text4.Y = Y;
							Text4.Width = Width;
							Text4.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_TYPED_TEXT:
							ImGearARTTypedText Text5 = (ImGearARTTypedText)CurMark;

							X = Text5.X;
							Y = Text5.Y;
							Width = Text5.Width;
							Height = Text5.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Text5.X = X;
							Text5.Y = Y;
							Text5.Width = Width;
							Text5.Height = Height;
							break;							

						case ImGearARTMarkType.ART_MARKTYPE_PIN_UP_TEXT:
							ImGearARTPinUpText Pin = (ImGearARTPinUpText)CurMark;

							X = Pin.X;
							Y = Pin.Y;
							Width = Pin.Width;
							Height = Pin.Height;
							ResizeRect(ref X, ref Y, ref Width, ref Height);
							Pin.X = X;
							Pin.Y = Y;
							Pin.Width = Width;
							Pin.Height = Height;
							break;

						case ImGearARTMarkType.ART_MARKTYPE_CURVE:
							ImGearARTCurve Curve = (ImGearARTCurve)CurMark;
							// Curves use the same rule as polylines: the hovered vertex follows
							// the pointer.
							Curve.SetPoint(m_ResizePointIdx, ResizePoint());
							break;
					}
					break;
				}

				case ImGearARTFormsAction.CREATE:
				{
					// Freehand strokes record a vertex on every mouse move while drawing.
					if (ToolBar.Button == ImGearARTMarkType.ART_MARKTYPE_FREELINE)
						AddPoint(e.X, e.Y);
					break;
				}
			}

			// A repaint on every move keeps previews, moved marks and resized marks in step with
			// the pointer.
			PageView.Update();
		}
		/// <summary>
		/// Orders points by X, then by Y, both ascending, so a converted grid of handle points can
		/// be read back by index. Example: (5,9), (3,7) and (5,2) sort to (3,7), (5,2), (5,9).
		/// </summary>
		private class ImGearPointComparer: IComparer
		{
			public int Compare(Object x, Object y)
			{
				ImGearPoint PointX = (ImGearPoint)x;
				ImGearPoint PointY = (ImGearPoint)y;

				if (PointX.X < PointY.X)
					return -1;
				if (PointX.X > PointY.X)
					return 1;
				if (PointX.Y < PointY.Y)
					return -1;
				if (PointX.Y > PointY.Y)
					return 1;
				return 0;
			}
		}
		
		/// <summary>
		/// Editor modes as the handlers use them. NONE is idle, SELECT drags an area selection and
		/// CREATE collects a new mark's points. MOVE drags the selection, and RESIZE drags one
		/// handle of CurMark.
		/// </summary>
		internal enum ImGearARTFormsAction
		{
			NONE	= 0,
			SELECT	= 1,
			CREATE	= 2,
			MOVE	= 3,
			RESIZE	= 4
		}

		/// <summary>
		/// ResizeRect treats W as the side at X, E as the side at X+Width, N as the side at Y and S
		/// as the side at Y+Height. The corner values combine two of these, and POINT marks a
		/// vertex drag.
		/// </summary>
		internal enum ImGearARTFormsResizeType
		{
			W	= 0,
			E	= 1,
			N	= 2,
			S	= 3,
			NW	= 4,
			SW	= 5,
			NE	= 6,
			SE	= 7,
			POINT = 8
		}

		/// <summary>
		/// Clearing the current mark through its setter ends any text edit still open and reports
		/// it.
		/// </summary>
		public override void Complete()
		{
			CurMark = null;
		}
	}
}
