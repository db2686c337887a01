// Imports
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace ImageGear.ART.Forms
{
	/// <summary>
	/// Tool window that selects the annotation mark to create.
	/// </summary>
	public class ImGearARTToolBar : System.Windows.Forms.Form
	{
		#region Mark type values
		private const ImGearARTMarkType MarkNone             = (ImGearARTMarkType)0;
		private const ImGearARTMarkType MarkImageEmbedded    = (ImGearARTMarkType)1;
		private const ImGearARTMarkType MarkImageReferenced  = (ImGearARTMarkType)2;
		private const ImGearARTMarkType MarkLine             = (ImGearARTMarkType)3;
		private const ImGearARTMarkType MarkFreehandLine     = (ImGearARTMarkType)4;
		private const ImGearARTMarkType MarkHollowRect       = (ImGearARTMarkType)5;
		private const ImGearARTMarkType MarkFilledRect       = (ImGearARTMarkType)6;
		private const ImGearARTMarkType MarkTypedText        = (ImGearARTMarkType)7;
		private const ImGearARTMarkType MarkTextFromFile     = (ImGearARTMarkType)8;
		private const ImGearARTMarkType MarkTextStamp        = (ImGearARTMarkType)9;
		private const ImGearARTMarkType MarkAttachANote      = (ImGearARTMarkType)10;
		private const ImGearARTMarkType MarkFilledPolygon    = (ImGearARTMarkType)500;
		private const ImGearARTMarkType MarkHollowPolygon    = (ImGearARTMarkType)501;
		private const ImGearARTMarkType MarkPolyline         = (ImGearARTMarkType)502;
		private const ImGearARTMarkType MarkAudio            = (ImGearARTMarkType)503;
		private const ImGearARTMarkType MarkFilledEllipse    = (ImGearARTMarkType)504;
		private const ImGearARTMarkType MarkHollowEllipse    = (ImGearARTMarkType)505;
		private const ImGearARTMarkType MarkArrow            = (ImGearARTMarkType)506;
		private const ImGearARTMarkType MarkHotSpot          = (ImGearARTMarkType)507;
		private const ImGearARTMarkType MarkRedaction        = (ImGearARTMarkType)508;
		private const ImGearARTMarkType MarkEncrypted        = (ImGearARTMarkType)509;
		private const ImGearARTMarkType MarkRuler            = (ImGearARTMarkType)510;
		private const ImGearARTMarkType MarkProtractor       = (ImGearARTMarkType)511;
		private const ImGearARTMarkType MarkButton           = (ImGearARTMarkType)512;
		private const ImGearARTMarkType MarkTextPinUp        = (ImGearARTMarkType)513;
		private const ImGearARTMarkType MarkHighlighter      = (ImGearARTMarkType)514;
		private const ImGearARTMarkType MarkRichText         = (ImGearARTMarkType)515;
		private const ImGearARTMarkType MarkPoint            = (ImGearARTMarkType)516;
		private const ImGearARTMarkType MarkCurve            = (ImGearARTMarkType)517;
		private const ImGearARTMarkType MarkRectangle        = (ImGearARTMarkType)600;
		private const ImGearARTMarkType MarkEllipse          = (ImGearARTMarkType)601;
		private const ImGearARTMarkType MarkPolygon          = (ImGearARTMarkType)604;
		private const ImGearARTMarkType MarkText             = (ImGearARTMarkType)605;
		private const ImGearARTMarkType MarkImage            = (ImGearARTMarkType)606;
		#endregion

		#region Delegates
		/// <summary>
		/// Callback signatures the owner can assign through the public Notify fields below; each
		/// passes the page and mark involved, and the modify callback also passes the reason.
		/// </summary>
		public delegate void DelegateCreateMark(ImGearARTPage Page, ImGearARTMark Mark);
		public delegate void DelegateDeleteMark(ImGearARTPage Page, ImGearARTMark Mark);
		public delegate void DelegateModifyMark(ImGearARTPage Page, ImGearARTMark Mark, ImGearARTModifyReason Reason);
		public delegate void DelegatePreCreateMark(ImGearARTPage Page, ImGearARTMark Mark);
		public delegate void DelegateSelect(ImGearARTMarkType Button);
		#endregion

		#region Public props
		/// <summary>
		/// The mark type of the last pressed button.
		/// </summary>
		public ImGearARTMarkType Button;

		/// <summary>
		/// NotifySelect is invoked by SelectMark whenever a tool button is clicked, and only if it
		/// is non-null; the other four fields are stored for callers and are not invoked anywhere
		/// in this class.
		/// </summary>
		public DelegateSelect        NotifySelect;
		public DelegatePreCreateMark NotifyPreCreateMark;
		public DelegateCreateMark    NotifyCreateMark;
		public DelegateModifyMark    NotifyModifyMark;
		public DelegateDeleteMark    NotifyDeleteMark;
		#endregion

		#region Private props
		/// <summary>
		/// Chooses which layout InitLayout builds; set by the constructor and changed by the two
		/// radio buttons.
		/// </summary>
		private ImGearARTToolBarModes ArtMode;
		/// <summary>
		/// Holds only the visibility overrides that were set explicitly; a mark type with no entry
		/// counts as visible.
		/// </summary>
		private ButtonVisibility buttonVisibility = new ButtonVisibility();
		#endregion

		#region Constructors
		/// <summary>
		/// InitializeComponent must run first because it creates every control that the tooltip
		/// calls and the layout touch. ArtMode must be set before InitLayout, which reads it.
		/// </summary>
		public ImGearARTToolBar(ImGearARTToolBarModes Modes)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Tool tips
			//
			ttToolTip.SetToolTip(btnSelect, "Select Annotations");
			ttToolTip.SetToolTip(btnText, "Text");
			ttToolTip.SetToolTip(btnLine, "Line");
			ttToolTip.SetToolTip(btnFreehand, "Freehand Polyline");
			ttToolTip.SetToolTip(btnPoint, "Point");
			ttToolTip.SetToolTip(btnCurve, "Curve");
			ttToolTip.SetToolTip(btnRectangle, "Rectangle");
			ttToolTip.SetToolTip(btnEllipse, "Ellipse");
			ttToolTip.SetToolTip(btnPolyline, "Polyline");
			ttToolTip.SetToolTip(btnPolygon, "Polygon");
			ttToolTip.SetToolTip(btnAudio, "Audio");
			ttToolTip.SetToolTip(btnImage, "Image");
			ttToolTip.SetToolTip(btnRuler, "Ruler");
			ttToolTip.SetToolTip(btnProtractor, "Protractor");
			ttToolTip.SetToolTip(btnEncryption, "Encryption");
			ttToolTip.SetToolTip(btnButton, "Button");
			ttToolTip.SetToolTip(btnLEGPinUpText, "Pin-Up Text");
			ttToolTip.SetToolTip(btnRichText, "Rich Text");
			ttToolTip.SetToolTip(btnLEGFilledRect, "Filled Rectangle");
			ttToolTip.SetToolTip(btnLEGHollowRect, "Hollow Rectangle");
			ttToolTip.SetToolTip(btnLEGFilledEllipse, "Filled Ellipse");
			ttToolTip.SetToolTip(btnLEGHollowEllipse, "Hollow Ellipse");
			ttToolTip.SetToolTip(btnLEGFilledPolygon, "Filled Polygon");
			ttToolTip.SetToolTip(btnLEGHollowPolygon, "Hollow Polygon");
			ttToolTip.SetToolTip(btnLEGArrow, "Arrow");
			ttToolTip.SetToolTip(btnLEGHighlighter, "Highlighter");
			ttToolTip.SetToolTip(btnLEGTypedText, "Typed Text");
			ttToolTip.SetToolTip(btnLEGTextStamp, "Text Stamp");
			ttToolTip.SetToolTip(btnLEGAttachANote, "Attach a Note");
			ttToolTip.SetToolTip(btnLEGTextFromFile, "Text from File");
			ttToolTip.SetToolTip(btnLEGImageEmb, "Embedded Image");
			ttToolTip.SetToolTip(btnLEGImageRef, "Image Reference");
			ttToolTip.SetToolTip(btnLEGRedaction, "Redaction");
			ttToolTip.SetToolTip(btnHotSpot, "Hot Spot");
			// Both mode radio buttons share the same tooltip text.
			ttToolTip.SetToolTip(radART2, "ToolBar set options");
			ttToolTip.SetToolTip(radART3, "ToolBar set options");

			// Stored before InitLayout so the matching ART 3.0 or ART 2.0 layout is built; any
			// other mode value builds nothing.
			ArtMode = Modes;
			InitLayout();
		}
		#endregion

		#region Button visibility
		/// <summary>
		/// Every call rebuilds the whole layout at once, so changing several buttons relays the
		/// window several times. A rebuild also resets Button to MarkNone and focuses btnSelect,
		/// without calling NotifySelect.
		/// </summary>
		public void SetButtonVisible(ImGearARTMarkType Id, bool Visible)
		{
			buttonVisibility[Id] = Visible;
			InitLayout();
		}

		/// <summary>
		/// A missing key means visible. Only a stored false hides a button: no entry gives true,
		/// true gives true, false gives false. The Contains check comes first because the indexer
		/// would unbox a null for a missing key and throw.
		/// </summary>
		public bool IsButtonVisible(ImGearARTMarkType Id)
		{
			return !buttonVisibility.Contains(Id) || buttonVisibility[Id];
		}

		/// <summary>
		/// Typed wrapper over DictionaryBase that maps a mark type to a bool visibility flag,
		/// stored boxed in the base hashtable.
		/// </summary>
		private class ButtonVisibility : System.Collections.DictionaryBase
		{
			public ButtonVisibility()
			{
			}

			/// <summary>
			/// The getter casts the stored object to bool, so reading a key that was never set
			/// throws instead of returning false; callers go through IsButtonVisible.
			/// </summary>
			public bool this[ImGearARTMarkType key]
			{
				get
				{
					return (bool)Dictionary[key];
				}
				set
				{
					// Adds the key or overwrites it, so repeated calls for the same mark keep only
					// the last value.
					Dictionary[key] = value;
				}
			}

			/// <summary>
			/// Keys and Values expose the underlying hashtable collections directly.
			/// </summary>
			public ICollection Keys
			{
				get
				{
					return Dictionary.Keys;
				}
			}

			public ICollection Values
			{
				get
				{
					return Dictionary.Values;
				}
			}

			/// <summary>
			/// Unlike the indexer setter, Add throws if the key is already present.
			/// </summary>
			public void Add(ImGearARTMarkType key, bool value)
			{
				Dictionary.Add(key, value);
			}

			/// <summary>
			/// Reports only whether an override exists, not its value.
			/// </summary>
			public bool Contains(ImGearARTMarkType key)
			{
				return Dictionary.Contains(key);
			}

			public void Remove(ImGearARTMarkType key)
			{
				Dictionary.Remove(key);
			}
		}
		#endregion

		#region Layout
		/// <summary>
		/// Places a button in the two column grid when it is visible.
		/// </summary>
		private bool SetButtonPosition(System.Windows.Forms.Button Btn, ImGearARTMarkType MarkType, int tabIndex)
		{
			// A hidden button keeps its old Location and TabIndex. The caller advances its counter
			// only when this returns true, so a hidden button leaves no gap in the grid.
			bool visible = IsButtonVisible(MarkType);
			Btn.Visible = visible;
			if (visible)
			{
				// Slot 0 belongs to btnSelect at (8,8), so tool buttons start at slot 1. Even
				// slots fall in the left column and odd slots in the right, on 24-pixel cells.
				// Example: tabIndex 0 gives slot 1 at (32,8), tabIndex 1 gives slot 2 at (8,32),
				// and tabIndex 2 gives slot 3 at (32,32).
				int position = tabIndex + 1;
				int x = 8 + 24 * (position % 2);
				int y = 8 + 24 * (position / 2);
				Btn.TabIndex = position;
				Btn.Location = new Point(x, y);
			}
			return visible;
		}

		/// <summary>
		/// Two separate checks; a mode matching neither leaves the controls as they are.
		/// </summary>
		private void InitLayout()
		{
			if (ArtMode == ImGearARTToolBarModes.ART30)
				InitART30();

			if (ArtMode == ImGearARTToolBarModes.ART20)
				InitART20();
		}

		/// <summary>
		/// Places the radio buttons below the tool buttons and sizes the window.
		/// </summary>
		private void FinishLayout(int count, bool art3)
		{
			// count excludes btnSelect, so the grid holds count+1 cells. Bumping an even count to
			// odd makes the integer division below round the row count up. Example: count 2 means
			// 3 cells; it becomes 3, and (3+1)/2 gives 2 rows. Without the bump, (2+1)/2 would
			// give only 1 row. With count 0 it becomes 1, giving the single row that holds
			// btnSelect.
			if (count % 2 == 0)
				++count;

			// Y coordinate just below the last button row, e.g. 8 + 24*2 = 56 for two rows.
			int bottom = 8 + 24 * ((count + 1) / 2);
			// The Checked state is set here so the radio buttons match the mode even when the
			// layout was chosen by the constructor rather than by a click. The width stays fixed
			// at 70 and the height follows the row count.
			radART3.Checked  = art3;
			radART3.Location = new Point(8, bottom + 8);
			radART2.Checked  = !art3;
			radART2.Location = new Point(8, bottom + 24);
			Size = new Size(70, bottom + 24 + 48);
		}

		private void InitART30()
		{
			// Lays out the ART 3.0 set in this fixed order; any button whose override is false is
			// skipped and the following ones move up.
			this.Text = "ART 3.0";
			int count = 0;
			btnSelect.Location = new Point(8, 8);
			btnSelect.TabIndex = count;

			if (SetButtonPosition(btnText, MarkText, count)) ++count;
			if (SetButtonPosition(btnLine, MarkLine, count)) ++count;
			if (SetButtonPosition(btnFreehand, MarkFreehandLine, count)) ++count;
			if (SetButtonPosition(btnPoint, MarkPoint, count)) ++count;
			if (SetButtonPosition(btnCurve, MarkCurve, count)) ++count;
			if (SetButtonPosition(btnRectangle, MarkRectangle, count)) ++count;
			if (SetButtonPosition(btnEllipse, MarkEllipse, count)) ++count;
			if (SetButtonPosition(btnPolygon, MarkPolygon, count)) ++count;
			if (SetButtonPosition(btnPolyline, MarkPolyline, count)) ++count;
			if (SetButtonPosition(btnAudio, MarkAudio, count)) ++count;
			if (SetButtonPosition(btnImage, MarkImage, count)) ++count;
			if (SetButtonPosition(btnRuler, MarkRuler, count)) ++count;
			if (SetButtonPosition(btnProtractor, MarkProtractor, count)) ++count;
			if (SetButtonPosition(btnEncryption, MarkEncrypted, count)) ++count;
			if (SetButtonPosition(btnButton, MarkButton, count)) ++count;
			if (SetButtonPosition(btnHotSpot, MarkHotSpot, count)) ++count;
			if (SetButtonPosition(btnRichText, MarkRichText, count)) ++count;

			// These buttons are hidden regardless of any visibility override, so SetButtonVisible
			// has no effect on them in this mode.
			btnLEGArrow.Visible         = false;
			btnLEGFilledRect.Visible    = false;
			btnLEGHollowRect.Visible    = false;
			btnLEGFilledEllipse.Visible = false;
			btnLEGHollowEllipse.Visible = false;
			btnLEGFilledPolygon.Visible = false;
			btnLEGHollowPolygon.Visible = false;
			btnLEGRedaction.Visible     = false;
			btnLEGHighlighter.Visible   = false;
			btnLEGTypedText.Visible     = false;
			btnLEGTextStamp.Visible     = false;
			btnLEGAttachANote.Visible   = false;
			btnLEGTextFromFile.Visible  = false;
			btnLEGImageEmb.Visible      = false;
			btnLEGImageRef.Visible      = false;
			btnLEGPinUpText.Visible     = false;

			FinishLayout(count, true);
			// ART 2.0 sets a different tooltip on btnFreehand, so it is restored here when
			// switching back.
			ttToolTip.SetToolTip(btnFreehand, "Freehand Polyline");
			btnSelect.Focus();
			// The selection is cleared without calling NotifySelect, so a listener still holds the
			// previous mark type.
			Button = MarkNone;
		}

		private void InitART20()
		{
			this.Text = "ART 2.0";
			int count = 0;
			btnSelect.Location = new Point(8, 8);
			btnSelect.TabIndex = count;

			// btnText is hidden, but the counter still advances, so slot 1 beside btnSelect stays
			// empty. btnLine then lands in slot 2 at (8,32), and FinishLayout counts the empty
			// cell too.
			btnText.Visible = false;
			++count;
			if (SetButtonPosition(btnLine, MarkLine, count)) ++count;
			if (SetButtonPosition(btnFreehand, MarkFreehandLine, count)) ++count;
			if (SetButtonPosition(btnPoint, MarkPoint, count)) ++count;
			if (SetButtonPosition(btnCurve, MarkCurve, count)) ++count;
			// Hidden regardless of overrides, like btnText, btnPolygon and btnImage in this mode.
			btnRectangle.Visible = false;
			btnEllipse.Visible   = false;
			if (SetButtonPosition(btnLEGArrow, MarkArrow, count)) ++count;
			btnPolygon.Visible = false;
			if (SetButtonPosition(btnPolyline, MarkPolyline, count)) ++count;
			if (SetButtonPosition(btnLEGFilledRect, MarkFilledRect, count)) ++count;
			if (SetButtonPosition(btnLEGHollowRect, MarkHollowRect, count)) ++count;
			if (SetButtonPosition(btnLEGFilledEllipse, MarkFilledEllipse, count)) ++count;
			if (SetButtonPosition(btnLEGHollowEllipse, MarkHollowEllipse, count)) ++count;
			if (SetButtonPosition(btnLEGFilledPolygon, MarkFilledPolygon, count)) ++count;
			if (SetButtonPosition(btnLEGHollowPolygon, MarkHollowPolygon, count)) ++count;
			if (SetButtonPosition(btnLEGRedaction, MarkRedaction, count)) ++count;
			if (SetButtonPosition(btnLEGHighlighter, MarkHighlighter, count)) ++count;
			if (SetButtonPosition(btnLEGTypedText, MarkTypedText, count)) ++count;
			if (SetButtonPosition(btnLEGTextStamp, MarkTextStamp, count)) ++count;
			if (SetButtonPosition(btnLEGAttachANote, MarkAttachANote, count)) ++count;
			if (SetButtonPosition(btnLEGTextFromFile, MarkTextFromFile, count)) ++count;
			if (SetButtonPosition(btnAudio, MarkAudio, count)) ++count;
			// Hidden here, while the embedded and referenced image buttons take part in this
			// layout.
			btnImage.Visible = false;
			if (SetButtonPosition(btnLEGPinUpText, MarkTextPinUp, count)) ++count;
			if (SetButtonPosition(btnLEGImageEmb, MarkImageEmbedded, count)) ++count;
			if (SetButtonPosition(btnLEGImageRef, MarkImageReferenced, count)) ++count;
			if (SetButtonPosition(btnRuler, MarkRuler, count)) ++count;
			if (SetButtonPosition(btnProtractor, MarkProtractor, count)) ++count;
			if (SetButtonPosition(btnEncryption, MarkEncrypted, count)) ++count;
			if (SetButtonPosition(btnButton, MarkButton, count)) ++count;
			if (SetButtonPosition(btnHotSpot, MarkHotSpot, count)) ++count;
			if (SetButtonPosition(btnRichText, MarkRichText, count)) ++count;

			// Passing false checks radART2 and unchecks radART3.
			FinishLayout(count, false);
			ttToolTip.SetToolTip(btnFreehand, "Freehand Line");
			btnSelect.Focus();
			Button = MarkNone;
		}
		#endregion

		#region Dispose
		/// <summary>
		/// The tool window is only hidden, so it can be shown again.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// On an explicit Dispose or Close-triggered disposal, the window is only hidden and
			// base.Dispose is skipped, so the controls and components stay alive for reuse. The
			// full base disposal runs only on the non-disposing path.
			if (disposing)
			{
				this.Hide();
				return;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Button events
		/// <summary>
		/// Button is updated before the callback, so a handler that reads Button sees the new
		/// value.
		/// </summary>
		private void SelectMark(ImGearARTMarkType mark)
		{
			Button = mark;
			if (NotifySelect != null)
				NotifySelect(Button);
		}

		/// <summary>
		/// Each click handler only maps its button to one mark constant; btnSelect maps to
		/// MarkNone, which means no mark is being created.
		/// </summary>
		private void btnSelect_Click(object sender, System.EventArgs e)           { SelectMark(MarkNone); }
		private void btnText_Click(object sender, System.EventArgs e)             { SelectMark(MarkText); }
		private void btnRectangle_Click(object sender, System.EventArgs e)        { SelectMark(MarkRectangle); }
		private void btnEllipse_Click(object sender, System.EventArgs e)          { SelectMark(MarkEllipse); }
		private void btnPolygon_Click(object sender, System.EventArgs e)          { SelectMark(MarkPolygon); }
		private void btnPolyline_Click(object sender, System.EventArgs e)         { SelectMark(MarkPolyline); }
		private void btnLine_Click(object sender, System.EventArgs e)             { SelectMark(MarkLine); }
		private void btnFreehand_Click(object sender, System.EventArgs e)         { SelectMark(MarkFreehandLine); }
		private void btnRuler_Click(object sender, System.EventArgs e)            { SelectMark(MarkRuler); }
		private void btnProtractor_Click(object sender, System.EventArgs e)       { SelectMark(MarkProtractor); }
		private void btnImage_Click(object sender, System.EventArgs e)            { SelectMark(MarkImage); }
		private void btnAudio_Click(object sender, System.EventArgs e)            { SelectMark(MarkAudio); }
		private void btnEncryption_Click(object sender, System.EventArgs e)       { SelectMark(MarkEncrypted); }
		private void btnButton_Click(object sender, System.EventArgs e)           { SelectMark(MarkButton); }
		private void btnLEGPinUpText_Click(object sender, System.EventArgs e)     { SelectMark(MarkTextPinUp); }
		private void btnRichText_Click(object sender, System.EventArgs e)         { SelectMark(MarkRichText); }
		private void btnLEGFilledRect_Click(object sender, System.EventArgs e)    { SelectMark(MarkFilledRect); }
		private void btnLEGHollowRect_Click(object sender, System.EventArgs e)    { SelectMark(MarkHollowRect); }
		private void btnLEGFilledEllipse_Click(object sender, System.EventArgs e) { SelectMark(MarkFilledEllipse); }
		private void btnLEGHollowEllipse_Click(object sender, System.EventArgs e) { SelectMark(MarkHollowEllipse); }
		private void btnLEGFilledPolygon_Click(object sender, System.EventArgs e) { SelectMark(MarkFilledPolygon); }
		private void btnLEGHollowPolygon_Click(object sender, System.EventArgs e) { SelectMark(MarkHollowPolygon); }
		private void btnLEGArrow_Click(object sender, System.EventArgs e)         { SelectMark(MarkArrow); }
		private void btnLEGHighlighter_Click(object sender, System.EventArgs e)   { SelectMark(MarkHighlighter); }
		private void btnLEGTypedText_Click(object sender, System.EventArgs e)     { SelectMark(MarkTypedText); }
		private void btnLEGTextStamp_Click(object sender, System.EventArgs e)     { SelectMark(MarkTextStamp); }
		private void btnLEGAttachANote_Click(object sender, System.EventArgs e)   { SelectMark(MarkAttachANote); }
		private void btnLEGTextFromFile_Click(object sender, System.EventArgs e)  { SelectMark(MarkTextFromFile); }
		private void btnLEGImageEmb_Click(object sender, System.EventArgs e)      { SelectMark(MarkImageEmbedded); }
		private void btnLEGImageRef_Click(object sender, System.EventArgs e)      { SelectMark(MarkImageReferenced); }
		private void btnLEGRedaction_Click(object sender, System.EventArgs e)     { SelectMark(MarkRedaction); }
		private void btnHotSpot_Click(object sender, System.EventArgs e)          { SelectMark(MarkHotSpot); }
		private void btnPoint_Click(object sender, System.EventArgs e)            { SelectMark(MarkPoint); }
		private void btnCurve_Click(object sender, System.EventArgs e)            { SelectMark(MarkCurve); }

		/// <summary>
		/// Switching mode rebuilds the layout, which also clears Button to MarkNone.
		/// </summary>
		private void radART3_Click(object sender, System.EventArgs e)
		{
			ArtMode = ImGearARTToolBarModes.ART30;
			InitLayout();
		}

		private void radART2_Click(object sender, System.EventArgs e)
		{
			ArtMode = ImGearARTToolBarModes.ART20;
			InitLayout();
		}
		#endregion

		#region Key forwarding
		/// <summary>
		/// Passes the key to the owner form's protected key handler.
		/// </summary>
		private void ForwardKey(string handlerName, KeyEventArgs e)
		{
			// With no owner form the key is dropped. OnKeyDown and OnKeyUp are protected, so they
			// are found by reflection on Form with NonPublic and Instance binding; Invoke
			// dispatches virtually, so the owner's override runs. The new KeyEventArgs is built
			// from KeyCode alone, so modifier keys are not passed on, and Handled set by the owner
			// does not reach e.
			if (Owner != null)
			{
				MethodInfo handler = typeof(Form).GetMethod(handlerName, BindingFlags.Instance | BindingFlags.NonPublic);
				handler.Invoke(Owner, new object[] { new KeyEventArgs(e.KeyCode) });
			}
		}

		/// <summary>
		/// KeyPreview is enabled in InitializeComponent, so the form sees keys before the focused
		/// button does.
		/// </summary>
		private void ImGearARTToolBar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ForwardKey("OnKeyDown", e);
		}

		private void ImGearARTToolBar_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ForwardKey("OnKeyUp", e);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// btnSelect is public and radART3 is internal, so code outside this class can reach them;
		/// the other controls are private.
		/// </summary>
		private System.Windows.Forms.RadioButton radART2;
		internal System.Windows.Forms.RadioButton radART3;
		private System.Windows.Forms.ToolTip ttToolTip;
		private System.Windows.Forms.Button btnLEGArrow;
		public System.Windows.Forms.Button btnSelect;
		private System.Windows.Forms.Button btnText;
		private System.Windows.Forms.Button btnAudio;
		private System.Windows.Forms.Button btnHotSpot;
		private System.Windows.Forms.Button btnRuler;
		private System.Windows.Forms.Button btnProtractor;
		private System.Windows.Forms.Button btnImage;
		private System.Windows.Forms.Button btnEncryption;
		private System.Windows.Forms.Button btnButton;
		private System.Windows.Forms.Button btnFreehand;
		private System.Windows.Forms.Button btnPolygon;
		private System.Windows.Forms.Button btnLine;
		private System.Windows.Forms.Button btnEllipse;
		private System.Windows.Forms.Button btnRectangle;
		private System.Windows.Forms.Button btnPolyline;
		private System.Windows.Forms.Button btnLEGPinUpText;
		private System.Windows.Forms.Button btnLEGTypedText;
		private System.Windows.Forms.Button btnLEGTextStamp;
		private System.Windows.Forms.Button btnLEGTextFromFile;
		private System.Windows.Forms.Button btnLEGRedaction;
		private System.Windows.Forms.Button btnLEGImageEmb;
		private System.Windows.Forms.Button btnLEGHollowRect;
		private System.Windows.Forms.Button btnLEGHollowPolygon;
		private System.Windows.Forms.Button btnLEGHollowEllipse;
		private System.Windows.Forms.Button btnLEGHighlighter;
		private System.Windows.Forms.Button btnLEGFilledRect;
		private System.Windows.Forms.Button btnLEGFilledPolygon;
		private System.Windows.Forms.Button btnLEGFilledEllipse;
		private System.Windows.Forms.Button btnLEGAttachANote;
		private System.Windows.Forms.Button btnLEGImageRef;
		private System.Windows.Forms.Button btnRichText;
		private System.Windows.Forms.Button btnPoint;
		private System.Windows.Forms.Button btnCurve;

		/// <summary>
		/// Sets the initial locations, tab indexes and client size, which InitLayout then
		/// overwrites for btnSelect, every placed button and the window. Hidden buttons keep these
		/// values. Button images load from the form's resources under the key "&lt;control
		/// name&gt;.Image". Every control is added to Controls, and each click handler is wired
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImGearARTToolBar));
			this.radART2 = new System.Windows.Forms.RadioButton();
			this.radART3 = new System.Windows.Forms.RadioButton();
			this.ttToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.btnLEGArrow = new System.Windows.Forms.Button();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnText = new System.Windows.Forms.Button();
			this.btnAudio = new System.Windows.Forms.Button();
			this.btnHotSpot = new System.Windows.Forms.Button();
			this.btnRuler = new System.Windows.Forms.Button();
			this.btnRichText = new System.Windows.Forms.Button();
			this.btnProtractor = new System.Windows.Forms.Button();
			this.btnImage = new System.Windows.Forms.Button();
			this.btnEncryption = new System.Windows.Forms.Button();
			this.btnButton = new System.Windows.Forms.Button();
			this.btnFreehand = new System.Windows.Forms.Button();
			this.btnPolygon = new System.Windows.Forms.Button();
			this.btnLine = new System.Windows.Forms.Button();
			this.btnEllipse = new System.Windows.Forms.Button();
			this.btnRectangle = new System.Windows.Forms.Button();
			this.btnPolyline = new System.Windows.Forms.Button();
			this.btnLEGPinUpText = new System.Windows.Forms.Button();
			this.btnLEGTypedText = new System.Windows.Forms.Button();
			this.btnLEGTextStamp = new System.Windows.Forms.Button();
			this.btnLEGTextFromFile = new System.Windows.Forms.Button();
			this.btnLEGRedaction = new System.Windows.Forms.Button();
			this.btnLEGImageEmb = new System.Windows.Forms.Button();
			this.btnLEGHollowRect = new System.Windows.Forms.Button();
			this.btnLEGHollowPolygon = new System.Windows.Forms.Button();
			this.btnLEGHollowEllipse = new System.Windows.Forms.Button();
			this.btnLEGHighlighter = new System.Windows.Forms.Button();
			this.btnLEGFilledRect = new System.Windows.Forms.Button();
			this.btnLEGFilledPolygon = new System.Windows.Forms.Button();
			this.btnLEGFilledEllipse = new System.Windows.Forms.Button();
			this.btnLEGAttachANote = new System.Windows.Forms.Button();
			this.btnLEGImageRef = new System.Windows.Forms.Button();
			this.btnPoint = new System.Windows.Forms.Button();
			this.btnCurve = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radART2
			// 
			this.radART2.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radART2.Location = new System.Drawing.Point(8, 450);
			this.radART2.Name = "radART2";
			this.radART2.Size = new System.Drawing.Size(72, 16);
			this.radART2.TabIndex = 51;
			this.radART2.Text = "ART 2.0";
			this.radART2.Click += new System.EventHandler(this.radART2_Click);
			// 
			// radART3
			// 
			this.radART3.Font = new System.Drawing.Font("Microsoft Sans Serif", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.radART3.Location = new System.Drawing.Point(8, 432);
			this.radART3.Name = "radART3";
			this.radART3.Size = new System.Drawing.Size(72, 16);
			this.radART3.TabIndex = 50;
			this.radART3.Text = "ART 3.0";
			this.radART3.Click += new System.EventHandler(this.radART3_Click);
			// 
			// btnLEGArrow
			// 
			this.btnLEGArrow.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGArrow.Image")));
			this.btnLEGArrow.Location = new System.Drawing.Point(8, 208);
			this.btnLEGArrow.Name = "btnLEGArrow";
			this.btnLEGArrow.Size = new System.Drawing.Size(24, 24);
			this.btnLEGArrow.TabIndex = 8;
			this.btnLEGArrow.Click += new System.EventHandler(this.btnLEGArrow_Click);
			// 
			// btnSelect
			// 
			this.btnSelect.AccessibleDescription = "";
			this.btnSelect.Image = ((System.Drawing.Image)(resources.GetObject("btnSelect.Image")));
			this.btnSelect.Location = new System.Drawing.Point(8, 8);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(24, 24);
			this.btnSelect.TabIndex = 11;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// btnText
			// 
			this.btnText.Image = ((System.Drawing.Image)(resources.GetObject("btnText.Image")));
			this.btnText.Location = new System.Drawing.Point(32, 8);
			this.btnText.Name = "btnText";
			this.btnText.Size = new System.Drawing.Size(24, 24);
			this.btnText.TabIndex = 12;
			this.btnText.Click += new System.EventHandler(this.btnText_Click);
			// 
			// btnAudio
			// 
			this.btnAudio.Image = ((System.Drawing.Image)(resources.GetObject("btnAudio.Image")));
			this.btnAudio.Location = new System.Drawing.Point(8, 104);
			this.btnAudio.Name = "btnAudio";
			this.btnAudio.Size = new System.Drawing.Size(24, 24);
			this.btnAudio.TabIndex = 40;
			this.btnAudio.Click += new System.EventHandler(this.btnAudio_Click);
			// 
			// btnHotSpot
			// 
			this.btnHotSpot.Image = ((System.Drawing.Image)(resources.GetObject("btnHotSpot.Image")));
			this.btnHotSpot.Location = new System.Drawing.Point(8, 176);
			this.btnHotSpot.Name = "btnHotSpot";
			this.btnHotSpot.Size = new System.Drawing.Size(24, 24);
			this.btnHotSpot.TabIndex = 47;
			this.btnHotSpot.Click += new System.EventHandler(this.btnHotSpot_Click);
			// 
			// btnRuler
			// 
			this.btnRuler.Image = ((System.Drawing.Image)(resources.GetObject("btnRuler.Image")));
			this.btnRuler.Location = new System.Drawing.Point(8, 128);
			this.btnRuler.Name = "btnRuler";
			this.btnRuler.Size = new System.Drawing.Size(24, 24);
			this.btnRuler.TabIndex = 42;
			this.btnRuler.Click += new System.EventHandler(this.btnRuler_Click);
			// 
			// btnRichText
			// 
			this.btnRichText.Image = ((System.Drawing.Image)(resources.GetObject("btnRichText.Image")));
			this.btnRichText.Location = new System.Drawing.Point(32, 176);
			this.btnRichText.Name = "btnRichText";
			this.btnRichText.Size = new System.Drawing.Size(24, 24);
			this.btnRichText.TabIndex = 46;
			this.btnRichText.Click += new System.EventHandler(this.btnRichText_Click);
			// 
			// btnProtractor
			// 
			this.btnProtractor.Image = ((System.Drawing.Image)(resources.GetObject("btnProtractor.Image")));
			this.btnProtractor.Location = new System.Drawing.Point(32, 128);
			this.btnProtractor.Name = "btnProtractor";
			this.btnProtractor.Size = new System.Drawing.Size(24, 24);
			this.btnProtractor.TabIndex = 43;
			this.btnProtractor.Click += new System.EventHandler(this.btnProtractor_Click);
			// 
			// btnImage
			// 
			this.btnImage.Image = ((System.Drawing.Image)(resources.GetObject("btnImage.Image")));
			this.btnImage.Location = new System.Drawing.Point(32, 104);
			this.btnImage.Name = "btnImage";
			this.btnImage.Size = new System.Drawing.Size(24, 24);
			this.btnImage.TabIndex = 41;
			this.btnImage.Click += new System.EventHandler(this.btnImage_Click);
			// 
			// btnEncryption
			// 
			this.btnEncryption.Image = ((System.Drawing.Image)(resources.GetObject("btnEncryption.Image")));
			this.btnEncryption.Location = new System.Drawing.Point(8, 152);
			this.btnEncryption.Name = "btnEncryption";
			this.btnEncryption.Size = new System.Drawing.Size(24, 24);
			this.btnEncryption.TabIndex = 44;
			this.btnEncryption.Click += new System.EventHandler(this.btnEncryption_Click);
			// 
			// btnButton
			// 
			this.btnButton.Image = ((System.Drawing.Image)(resources.GetObject("btnButton.Image")));
			this.btnButton.Location = new System.Drawing.Point(32, 152);
			this.btnButton.Name = "btnButton";
			this.btnButton.Size = new System.Drawing.Size(24, 24);
			this.btnButton.TabIndex = 45;
			this.btnButton.Click += new System.EventHandler(this.btnButton_Click);
			// 
			// btnFreehand
			// 
			this.btnFreehand.Image = ((System.Drawing.Image)(resources.GetObject("btnFreehand.Image")));
			this.btnFreehand.Location = new System.Drawing.Point(32, 32);
			this.btnFreehand.Name = "btnFreehand";
			this.btnFreehand.Size = new System.Drawing.Size(24, 24);
			this.btnFreehand.TabIndex = 35;
			this.btnFreehand.Click += new System.EventHandler(this.btnFreehand_Click);
			// 
			// btnPolygon
			// 
			this.btnPolygon.Image = ((System.Drawing.Image)(resources.GetObject("btnPolygon.Image")));
			this.btnPolygon.Location = new System.Drawing.Point(8, 80);
			this.btnPolygon.Name = "btnPolygon";
			this.btnPolygon.Size = new System.Drawing.Size(24, 24);
			this.btnPolygon.TabIndex = 38;
			this.btnPolygon.Click += new System.EventHandler(this.btnPolygon_Click);
			// 
			// btnLine
			// 
			this.btnLine.Image = ((System.Drawing.Image)(resources.GetObject("btnLine.Image")));
			this.btnLine.Location = new System.Drawing.Point(8, 32);
			this.btnLine.Name = "btnLine";
			this.btnLine.Size = new System.Drawing.Size(24, 24);
			this.btnLine.TabIndex = 34;
			this.btnLine.Click += new System.EventHandler(this.btnLine_Click);
			// 
			// btnEllipse
			// 
			this.btnEllipse.Image = ((System.Drawing.Image)(resources.GetObject("btnEllipse.Image")));
			this.btnEllipse.Location = new System.Drawing.Point(32, 56);
			this.btnEllipse.Name = "btnEllipse";
			this.btnEllipse.Size = new System.Drawing.Size(24, 24);
			this.btnEllipse.TabIndex = 37;
			this.btnEllipse.Click += new System.EventHandler(this.btnEllipse_Click);
			// 
			// btnRectangle
			// 
			this.btnRectangle.Image = ((System.Drawing.Image)(resources.GetObject("btnRectangle.Image")));
			this.btnRectangle.Location = new System.Drawing.Point(8, 56);
			this.btnRectangle.Name = "btnRectangle";
			this.btnRectangle.Size = new System.Drawing.Size(24, 24);
			this.btnRectangle.TabIndex = 36;
			this.btnRectangle.Click += new System.EventHandler(this.btnRectangle_Click);
			// 
			// btnPolyline
			// 
			this.btnPolyline.Image = ((System.Drawing.Image)(resources.GetObject("btnPolyline.Image")));
			this.btnPolyline.Location = new System.Drawing.Point(32, 80);
			this.btnPolyline.Name = "btnPolyline";
			this.btnPolyline.Size = new System.Drawing.Size(24, 24);
			this.btnPolyline.TabIndex = 39;
			this.btnPolyline.Click += new System.EventHandler(this.btnPolyline_Click);
			// 
			// btnLEGPinUpText
			// 
			this.btnLEGPinUpText.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGPinUpText.Image")));
			this.btnLEGPinUpText.Location = new System.Drawing.Point(32, 400);
			this.btnLEGPinUpText.Name = "btnLEGPinUpText";
			this.btnLEGPinUpText.Size = new System.Drawing.Size(24, 24);
			this.btnLEGPinUpText.TabIndex = 62;
			this.btnLEGPinUpText.Click += new System.EventHandler(this.btnLEGPinUpText_Click);
			// 
			// btnLEGTypedText
			// 
			this.btnLEGTypedText.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGTypedText.Image")));
			this.btnLEGTypedText.Location = new System.Drawing.Point(8, 328);
			this.btnLEGTypedText.Name = "btnLEGTypedText";
			this.btnLEGTypedText.Size = new System.Drawing.Size(24, 24);
			this.btnLEGTypedText.TabIndex = 56;
			this.btnLEGTypedText.Click += new System.EventHandler(this.btnLEGTypedText_Click);
			// 
			// btnLEGTextStamp
			// 
			this.btnLEGTextStamp.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGTextStamp.Image")));
			this.btnLEGTextStamp.Location = new System.Drawing.Point(32, 328);
			this.btnLEGTextStamp.Name = "btnLEGTextStamp";
			this.btnLEGTextStamp.Size = new System.Drawing.Size(24, 24);
			this.btnLEGTextStamp.TabIndex = 57;
			this.btnLEGTextStamp.Click += new System.EventHandler(this.btnLEGTextStamp_Click);
			// 
			// btnLEGTextFromFile
			// 
			this.btnLEGTextFromFile.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGTextFromFile.Image")));
			this.btnLEGTextFromFile.Location = new System.Drawing.Point(32, 352);
			this.btnLEGTextFromFile.Name = "btnLEGTextFromFile";
			this.btnLEGTextFromFile.Size = new System.Drawing.Size(24, 24);
			this.btnLEGTextFromFile.TabIndex = 59;
			this.btnLEGTextFromFile.Click += new System.EventHandler(this.btnLEGTextFromFile_Click);
			// 
			// btnLEGRedaction
			// 
			this.btnLEGRedaction.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGRedaction.Image")));
			this.btnLEGRedaction.Location = new System.Drawing.Point(8, 304);
			this.btnLEGRedaction.Name = "btnLEGRedaction";
			this.btnLEGRedaction.Size = new System.Drawing.Size(24, 24);
			this.btnLEGRedaction.TabIndex = 54;
			this.btnLEGRedaction.Click += new System.EventHandler(this.btnLEGRedaction_Click);
			// 
			// btnLEGImageEmb
			// 
			this.btnLEGImageEmb.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGImageEmb.Image")));
			this.btnLEGImageEmb.Location = new System.Drawing.Point(8, 376);
			this.btnLEGImageEmb.Name = "btnLEGImageEmb";
			this.btnLEGImageEmb.Size = new System.Drawing.Size(24, 24);
			this.btnLEGImageEmb.TabIndex = 60;
			this.btnLEGImageEmb.Click += new System.EventHandler(this.btnLEGImageEmb_Click);
			// 
			// btnLEGHollowRect
			// 
			this.btnLEGHollowRect.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGHollowRect.Image")));
			this.btnLEGHollowRect.Location = new System.Drawing.Point(32, 232);
			this.btnLEGHollowRect.Name = "btnLEGHollowRect";
			this.btnLEGHollowRect.Size = new System.Drawing.Size(24, 24);
			this.btnLEGHollowRect.TabIndex = 49;
			this.btnLEGHollowRect.Click += new System.EventHandler(this.btnLEGHollowRect_Click);
			// 
			// btnLEGHollowPolygon
			// 
			this.btnLEGHollowPolygon.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGHollowPolygon.Image")));
			this.btnLEGHollowPolygon.Location = new System.Drawing.Point(32, 280);
			this.btnLEGHollowPolygon.Name = "btnLEGHollowPolygon";
			this.btnLEGHollowPolygon.Size = new System.Drawing.Size(24, 24);
			this.btnLEGHollowPolygon.TabIndex = 53;
			this.btnLEGHollowPolygon.Click += new System.EventHandler(this.btnLEGHollowPolygon_Click);
			// 
			// btnLEGHollowEllipse
			// 
			this.btnLEGHollowEllipse.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGHollowEllipse.Image")));
			this.btnLEGHollowEllipse.Location = new System.Drawing.Point(32, 256);
			this.btnLEGHollowEllipse.Name = "btnLEGHollowEllipse";
			this.btnLEGHollowEllipse.Size = new System.Drawing.Size(24, 24);
			this.btnLEGHollowEllipse.TabIndex = 51;
			this.btnLEGHollowEllipse.Click += new System.EventHandler(this.btnLEGHollowEllipse_Click);
			// 
			// btnLEGHighlighter
			// 
			this.btnLEGHighlighter.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGHighlighter.Image")));
			this.btnLEGHighlighter.Location = new System.Drawing.Point(32, 304);
			this.btnLEGHighlighter.Name = "btnLEGHighlighter";
			this.btnLEGHighlighter.Size = new System.Drawing.Size(24, 24);
			this.btnLEGHighlighter.TabIndex = 55;
			this.btnLEGHighlighter.Click += new System.EventHandler(this.btnLEGHighlighter_Click);
			// 
			// btnLEGFilledRect
			// 
			this.btnLEGFilledRect.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGFilledRect.Image")));
			this.btnLEGFilledRect.Location = new System.Drawing.Point(8, 232);
			this.btnLEGFilledRect.Name = "btnLEGFilledRect";
			this.btnLEGFilledRect.Size = new System.Drawing.Size(24, 24);
			this.btnLEGFilledRect.TabIndex = 48;
			this.btnLEGFilledRect.Click += new System.EventHandler(this.btnLEGFilledRect_Click);
			// 
			// btnLEGFilledPolygon
			// 
			this.btnLEGFilledPolygon.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGFilledPolygon.Image")));
			this.btnLEGFilledPolygon.Location = new System.Drawing.Point(8, 280);
			this.btnLEGFilledPolygon.Name = "btnLEGFilledPolygon";
			this.btnLEGFilledPolygon.Size = new System.Drawing.Size(24, 24);
			this.btnLEGFilledPolygon.TabIndex = 52;
			this.btnLEGFilledPolygon.Click += new System.EventHandler(this.btnLEGFilledPolygon_Click);
			// 
			// btnLEGFilledEllipse
			// 
			this.btnLEGFilledEllipse.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGFilledEllipse.Image")));
			this.btnLEGFilledEllipse.Location = new System.Drawing.Point(8, 256);
			this.btnLEGFilledEllipse.Name = "btnLEGFilledEllipse";
			this.btnLEGFilledEllipse.Size = new System.Drawing.Size(24, 24);
			this.btnLEGFilledEllipse.TabIndex = 50;
			this.btnLEGFilledEllipse.Click += new System.EventHandler(this.btnLEGFilledEllipse_Click);
			// 
			// btnLEGAttachANote
			// 
			this.btnLEGAttachANote.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGAttachANote.Image")));
			this.btnLEGAttachANote.Location = new System.Drawing.Point(8, 352);
			this.btnLEGAttachANote.Name = "btnLEGAttachANote";
			this.btnLEGAttachANote.Size = new System.Drawing.Size(24, 24);
			this.btnLEGAttachANote.TabIndex = 58;
			this.btnLEGAttachANote.Click += new System.EventHandler(this.btnLEGAttachANote_Click);
			// 
			// btnLEGImageRef
			// 
			this.btnLEGImageRef.Image = ((System.Drawing.Image)(resources.GetObject("btnLEGImageRef.Image")));
			this.btnLEGImageRef.Location = new System.Drawing.Point(32, 376);
			this.btnLEGImageRef.Name = "btnLEGImageRef";
			this.btnLEGImageRef.Size = new System.Drawing.Size(24, 24);
			this.btnLEGImageRef.TabIndex = 61;
			this.btnLEGImageRef.Click += new System.EventHandler(this.btnLEGImageRef_Click);
			// 
			// btnPoint
			// 
			this.btnPoint.Image = ((System.Drawing.Image)(resources.GetObject("btnPoint.Image")));
			this.btnPoint.Location = new System.Drawing.Point(8, 472);
			this.btnPoint.Name = "btnPoint";
			this.btnPoint.Size = new System.Drawing.Size(24, 24);
			this.btnPoint.TabIndex = 63;
			this.btnPoint.Click += new System.EventHandler(this.btnPoint_Click);
			// 
			// btnCurve
			// 
			this.btnCurve.Image = ((System.Drawing.Image)(resources.GetObject("btnCurve.Image")));
			this.btnCurve.Location = new System.Drawing.Point(32, 472);
			this.btnCurve.Name = "btnCurve";
			this.btnCurve.Size = new System.Drawing.Size(24, 24);
			this.btnCurve.TabIndex = 64;
			this.btnCurve.Click += new System.EventHandler(this.btnCurve_Click);
			// 
			// ImGearARTToolBar
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(66, 504);
			this.Controls.Add(this.btnCurve);
			this.Controls.Add(this.btnPoint);
			this.Controls.Add(this.btnLEGPinUpText);
			this.Controls.Add(this.btnLEGTypedText);
			this.Controls.Add(this.btnLEGTextStamp);
			this.Controls.Add(this.btnLEGTextFromFile);
			this.Controls.Add(this.btnLEGRedaction);
			this.Controls.Add(this.btnLEGImageEmb);
			this.Controls.Add(this.btnLEGHollowRect);
			this.Controls.Add(this.btnLEGHollowPolygon);
			this.Controls.Add(this.btnLEGHollowEllipse);
			this.Controls.Add(this.btnLEGHighlighter);
			this.Controls.Add(this.btnLEGFilledRect);
			this.Controls.Add(this.btnLEGFilledPolygon);
			this.Controls.Add(this.btnLEGFilledEllipse);
			this.Controls.Add(this.btnLEGAttachANote);
			this.Controls.Add(this.btnLEGImageRef);
			this.Controls.Add(this.btnAudio);
			this.Controls.Add(this.btnHotSpot);
			this.Controls.Add(this.btnRuler);
			this.Controls.Add(this.btnRichText);
			this.Controls.Add(this.btnProtractor);
			this.Controls.Add(this.btnImage);
			this.Controls.Add(this.btnEncryption);
			this.Controls.Add(this.btnButton);
			this.Controls.Add(this.btnFreehand);
			this.Controls.Add(this.btnPolygon);
			this.Controls.Add(this.btnLine);
			this.Controls.Add(this.btnEllipse);
			this.Controls.Add(this.btnRectangle);
			this.Controls.Add(this.btnPolyline);
			this.Controls.Add(this.btnText);
			this.Controls.Add(this.btnSelect);
			this.Controls.Add(this.btnLEGArrow);
			this.Controls.Add(this.radART2);
			this.Controls.Add(this.radART3);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImGearARTToolBar";
			this.ShowInTaskbar = false;
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ImGearARTToolBar_KeyUp);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImGearARTToolBar_KeyDown);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
