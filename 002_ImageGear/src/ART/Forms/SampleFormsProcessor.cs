/*
 * Two mouse processors for an annotation page view. The view processor only shows the arrow cursor
 * and copies the pointer into the last selection point. The run processor hit-tests each click and
 * acts on the mark it finds: it plays audio, removes an encryption mark when the right password is
 * entered, raises HotSpotAction, or presses a button and raises ButtonAction on release. It also
 * opens a floating 3D toolbar and forwards drags to it. MouseDown, MouseUp, MouseMove and
 * Show3DToolbar share m_CurMark, so a button press must set it before MouseUp can release it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ImageGear.Windows.Forms;
using ImageGear.Display;
using ImageGear.ART;

namespace ImageGear.ART.Forms
{
	/////////////////////////////////////////////////////////////////////////////
	// ImGearARTViewProcessor class
	/////////////////////////////////////////////////////////////////////////////

	internal sealed class ImGearARTViewProcessor: ImGearARTProcessor
	{
		public ImGearARTViewProcessor(ImGearPageView PageView, ImGearARTPage Page)
			: base(PageView, Page)
		{
		}

		// Sets mouse cursor
		public override void SetCursor(int X, int Y)
		{
			// The position is ignored; in view mode the cursor is the arrow wherever it is.
			m_PageView.Cursor = Cursors.Arrow;
		}

		public override void MouseDown(object sender, MouseEventArgs e)
		{
		}

		public override void MouseUp(object sender, MouseEventArgs e)
		{
		}

		public override void MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
				SetCursor(e.X, e.Y);
			// The last element of m_SelPoints follows the pointer whether or not a button is held.
			m_SelPoints[m_SelPoints.Length - 1].X = e.X;
			m_SelPoints[m_SelPoints.Length - 1].Y = e.Y;
		}

		// Processes Complete command
		public override void Complete()
		{
		}
	}


	/////////////////////////////////////////////////////////////////////////////
	// ImGearARTRunProcessor class
	/////////////////////////////////////////////////////////////////////////////

	internal sealed class ImGearARTRunProcessor: ImGearARTProcessor
	{
		// Private variables
		private ImGearART3DToolBar	m_3DToolBar = null;
		
		// Constructor
		public ImGearARTRunProcessor(ImGearPageView PageView, ImGearARTPage Page)
			: base(PageView, Page)
		{
		}

		public override ImGearARTPage Page
		{
			get { return m_ARTPage; }

			set
			{ 
				m_ARTPage = value; 
				// Passing null closes any open toolbar and clears m_CurMark, so nothing from the
				// old page stays selected.
				Show3DToolbar(null);
			}
		}

		/// <summary>
		/// Returns true only for ImGearARTImage or ImGearARTImageEmb marks whose Page is non-null;
		/// any other mark type gives false.
		/// </summary>
		private bool Is3DImage(ImGearARTMark Mark)
		{
			ImageGear.Core.ImGearPage Page = null;
			if (Mark is ImGearARTImage)
				Page = ((ImGearARTImage)Mark).Page;
			if (Mark is ImGearARTImageEmb)
				Page = ((ImGearARTImageEmb)Mark).Page;
			if (Page != null)
				return true;

			return false;
		}

		// Sets mouse cursor
		public override void SetCursor(int X, int Y)
		{
			// Shows the hand over any mark that HitTest finds (index 0 or more).
			if (HitTest(X, Y) >= 0)
				m_PageView.Cursor = Cursors.Hand;
			else
				m_PageView.Cursor = Cursors.Arrow;
		}

		public override void MouseDown(object sender, MouseEventArgs e)
		{
			int Ind = HitTest(e.X, e.Y);
			if (Ind < 0)
			{
				// Clicking empty space closes the toolbar and clears the current mark.
				Show3DToolbar(null);
				return;
			}

			if (e.Button == MouseButtons.Left)
			{
				ImGearARTMark Mark = Page.MarkGet(Ind);

				switch (Mark.Type)
				{
					case ImGearARTMarkType.Audio:
						string FileName = ((ImGearARTAudio)Mark).FileName;
						Sound.Play(FileName);
						break;
					case ImGearARTMarkType.Encryption:
						InputBox ib = new InputBox("Password", "Please enter password to see this part of image.", "", true); 
						if (ib.ShowDialog() == DialogResult.OK)
						{
							ImGearARTEncryption Enc = (ImGearARTEncryption)Mark;
							// On a match the mark is removed and Mark is set to null, so m_CurMark
							// is cleared. On a wrong password or cancel, m_CurMark becomes the
							// encryption mark.
							if (Enc.Password == ib.DlgText)
							{
								m_ARTPage.MarkRemove(Mark);
								Mark = null;
							}
							else
								MessageBox.Show("Incorrect password!", "Password", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						ib.Dispose();
						m_CurMark = Mark;
						m_PageView.Update();
						break;
					case ImGearARTMarkType.HotSpot:
						if (HotSpotAction != null)
							HotSpotAction((ImGearARTHotSpot)Mark);
						break;
					case ImGearARTMarkType.Button:
						((ImGearARTButton)Mark).State = ImGearARTButtonState.Pressed;
						// Keeping the pressed button in m_CurMark lets MouseUp find it and set it
						// back to Normal.
						m_CurMark = Mark;
						m_PageView.Update();
						break;
					case ImGearARTMarkType.Model3D:
						// The toolbar is opened or reused first, so the press goes to the toolbar
						// for this mark.
						Show3DToolbar(Mark);
						if (m_3DToolBar != null)
							m_3DToolBar.OnMouseDown(e);
						break;
				}
			}
		}

		/// <summary>
		/// Closes the existing toolbar if it is hidden or belongs to another mark. Opens a new one
		/// when the mark changes or none exists. Always ends with m_CurMark set to Mark.
		/// </summary>
		private void Show3DToolbar(ImGearARTMark Mark)
		{
			bool Used = false;

			if (m_3DToolBar != null)
			{
				if ((!m_3DToolBar.Visible) || ((m_CurMark != Mark)))
				{
					m_3DToolBar.Close();
					m_3DToolBar = null;
				}
			}
			if (Mark != null)
			{
				if ((m_CurMark != Mark) || (m_3DToolBar == null))
				{
					if (Is3DImage(Mark))
					{
						ImageGear.Core.ImGearPoint[] Point = new ImageGear.Core.ImGearPoint[1];
						Point[0].X = Mark.Bounds.Left;
						Point[0].Y = Mark.Bounds.Top;
						m_ARTPage.ConvertCoordinates(m_PageView, m_PageView.Display, 
							m_Graphics.GetGraphics(), ImageGear.Display.ImGearCoordConvModes.DataToView, Point);
						Point p = new Point(Point[0].X, Point[0].Y);
						p = m_PageView.PointToScreen(p);
						// Places the toolbar 64 pixels above the mark's top-left corner on screen
						// and clamps it to 0. Example: a screen Y of 40 gives -24, which becomes
						// 0.
						p.Y -= 64;
						if (p.Y < 0)
							p.Y = 0;

						try
						{
							m_3DToolBar = new ImGearART3DToolBar(PageView, Mark);
							m_3DToolBar.SetBounds(p.X, p.Y, 0, 0, BoundsSpecified.Location);
							m_3DToolBar.Show();
							Used = true;
						}
                        catch (Exception) { }
					}
				}
			}
			if ((!Used) && (m_3DToolBar != null) && (m_CurMark != Mark))
			{
				m_3DToolBar.Close();
				m_3DToolBar = null;
			}
			m_CurMark = Mark;
		}

		public override void MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				// A release with no current mark, such as one after clicking empty space, does
				// nothing.
				if (m_CurMark == null)
					return;

				switch (m_CurMark.Type)
				{
					case ImGearARTMarkType.Button:
						((ImGearARTButton)m_CurMark).State = ImGearARTButtonState.Normal;
						m_PageView.Update();
						if (ButtonAction != null)
							ButtonAction((ImGearARTButton)m_CurMark);
						// m_CurMark is cleared after the action so a later release cannot fire it
						// again.
						m_CurMark = null;
						break;
					case ImGearARTMarkType.Model3D:
						if (m_3DToolBar != null)
							m_3DToolBar.OnMouseUp();
						break;
				}
			}
		}

		public override void MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.None)
				SetCursor(e.X, e.Y);
			m_SelPoints[m_SelPoints.Length - 1].X = e.X;
			m_SelPoints[m_SelPoints.Length - 1].Y = e.Y;
			// Dragging with the left button is forwarded only for 3D marks, and the view is
			// repainted after each move.
			if(e.Button == MouseButtons.Left)
			{
				if (m_CurMark == null)
					return;
				switch (m_CurMark.Type)
				{
					case ImGearARTMarkType.Model3D:
						if (m_3DToolBar != null)
						{
							m_3DToolBar.OnMouseMove(e);
							m_PageView.Update();
						}
						break;
				}
			}
		}

		// Processes Complete command
		public override void Complete()
		{
			// Completing closes any toolbar and clears the current mark.
			Show3DToolbar(null);
		}
	}
}
