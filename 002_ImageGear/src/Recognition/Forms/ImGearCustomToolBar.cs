/*
 * Holds the settings of a toolbar of zone buttons: which standard buttons are hidden or
 * customized, kept as bit flags, plus two lists of button settings. One list holds added custom
 * buttons and the other holds replacements for standard buttons. Both are
 * ImGearRecZoneGUICustomBtnParams, an ArrayList-backed collection that stamps each added entry
 * with its position. Each entry carries display text, color, opacity, match flags and a
 * recognition zone model used as a template. The XmlInclude attributes and public parameterless
 * constructors let XmlSerializer write and rebuild the whole tree.
 */
using System;
using System.Xml.Serialization;

using ImageGear.Core;
using ImageGear.Recognition;

namespace ImageGear.Recognition.Forms
{
	#region ImGearRecZoneGUICustomToolBar

	[XmlInclude(typeof(ImGearRecZoneGUICustomBtnParams))]
	public sealed class	ImGearRecZoneGUICustomToolBar
	{
		/// <summary>
		/// Bit flags of hidden standard buttons, set by HideButton and cleared by UnHideButton.
		/// </summary>
		private ImGearRecZoneGUIType									m_HiddenButtonIDs;
		/// <summary>
		/// Bit flags set only when AddCustomizedButton appends a new entry; nothing in this class
		/// clears them.
		/// </summary>
		private ImGearRecZoneGUIType									m_CustomizedButtonIDs;
		private ImGearRecZoneGUICustomBtnParams	m_bpCustomButtons				= new ImGearRecZoneGUICustomBtnParams();
		private ImGearRecZoneGUICustomBtnParams	m_bpCustomizedButtons		= new ImGearRecZoneGUICustomBtnParams();
		private bool																						m_bUtiliyBttnsHidden;
		private string																					m_strSaveByIGVersion				= "";

		public ImGearRecZoneGUICustomToolBar()
		{
		}

		public int	AddCustomButton(ImGearRecZoneGUICustomBtnParam btn)
		{
			return m_bpCustomButtons.Add(btn);
		}

		public bool	ButtonIsCustomized(ImGearRecZoneGUIType id)
		{
			// This is a plain bit test: with flags 3 and id 2, 3 & 2 = 2, so the result is true;
			// with id 4 it is false.
			return ((m_CustomizedButtonIDs != 0) && 
				((m_CustomizedButtonIDs & id) != 0));
		}

		public bool ButtonIsHidden(ImGearRecZoneGUIType id)
		{
			return ((m_HiddenButtonIDs != 0) && 
				((m_HiddenButtonIDs & id) != 0));
		}

		public void HideButton(ImGearRecZoneGUIType tp)
		{
			// Only values 1 through 64 are stored, so 0 or 128 is silently ignored, while a
			// combined value such as 3 passes and hides two buttons.
			if (((int)tp > 64) || ((int)tp < 1))
				return;

			m_HiddenButtonIDs |= tp;
		}

		public void UnHideButton(ImGearRecZoneGUIType tp)
		{
			// Has no range check and clears whatever bits tp carries.
			m_HiddenButtonIDs &= ~tp;
		}

		/// <summary>
		/// For CUSTOM buttons, a CustBttnIdx of -1 appends the button, and Add stamps its new
		/// index. Any other index replaces slot nCustID, not slot CustBttnIdx, and the ArrayList
		/// setter throws ArgumentOutOfRangeException if nCustID is outside the list.
		/// </summary>
		public void	AddCustomizedButton(ImGearRecZoneGUICustomBtnParam btn, ImGearRecZoneGUIType tp, int nCustID)
		{
			// Each non-custom zone type keeps at most one entry in the customized list, found by
			// btn.ZoneType.
			if (btn.ZoneType != ImGearRecZoneGUIType.CUSTOM)
			{
				// Only one custom button for specific zone type
				ImGearRecZoneGUICustomBtnParam exstBtn = GetCustomizedButtonParam(btn.ZoneType);
				if (exstBtn != null)
				{
					// The existing object is updated in place and btn itself is not stored, so
					// CustBttnIdx and any outside references to the entry stay valid.
					exstBtn.Text = btn.Text;
					exstBtn.BackColor = btn.BackColor;
					exstBtn.Opacity = btn.Opacity;
					exstBtn.MatchFlags = btn.MatchFlags;
					exstBtn.ZnModel = btn.ZnModel;
					// don't change ID -> it could be linked to some object in control
				}
				else
				{
					// The flag comes from the tp argument, while the lookup above used
					// btn.ZoneType.
					m_CustomizedButtonIDs |= tp;
					m_bpCustomizedButtons.Add(btn);
				}
			}
			else
			{
				// Custom button
				if (btn.CustBttnIdx == -1)
					m_bpCustomButtons.Add(btn);
				else
					m_bpCustomButtons[nCustID] = btn;
			}
		}

		public ImGearRecZoneGUICustomBtnParam	GetCustomizedButtonParam(ImGearRecZoneGUIType tp)
		{
			foreach (ImGearRecZoneGUICustomBtnParam btn in m_bpCustomizedButtons)
			{
				if (btn.ZoneType == tp)
					return btn;
			}
			return null;
		}

		public ImGearRecZoneGUICustomBtnParam	GetCustomButtonParam(int idx)
		{
			// On an empty list Count() - 1 is -1, so even index 0 returns null instead of
			// throwing.
			if ((m_bpCustomButtons == null) || (idx > (m_bpCustomButtons.Count() - 1)) || (idx < 0))
				return null;

			return m_bpCustomButtons[idx];
		}

		public string SaveByIGVersion
		{ 
			get {return m_strSaveByIGVersion;}
			set {m_strSaveByIGVersion = value;} 
		}
		public bool UtilityButtonsHidden					{get{return m_bUtiliyBttnsHidden;}				set{m_bUtiliyBttnsHidden = value;}}
		public ImGearRecZoneGUICustomBtnParams	CustomButtons			{get{return m_bpCustomButtons;}		set{m_bpCustomButtons = value;}}
		public ImGearRecZoneGUICustomBtnParams	CustomizedButtons {get{return m_bpCustomizedButtons;}	set{m_bpCustomizedButtons = value;}}
		public ImGearRecZoneGUIType							HiddenButtonIDs		{get{return m_HiddenButtonIDs;}		set{m_HiddenButtonIDs = value;}}
		public ImGearRecZoneGUIType							CustomizedButtonIDs		{get{return m_CustomizedButtonIDs;}		set{m_CustomizedButtonIDs = value;}}
	}
	#endregion

	#region ImGearRecZoneGUICustomBtnParams
	[XmlInclude(typeof(ImGearRecZoneGUICustomBtnParam))]
	public class	ImGearRecZoneGUICustomBtnParams : System.Collections.IEnumerable
	{
		private System.Collections.ArrayList	m_alCustBtnParams = new System.Collections.ArrayList();

		public ImGearRecZoneGUICustomBtnParams()
		{
		}

		public int	Count()
		{
			return m_alCustBtnParams.Count;
		}

		public int	Add(object param)
		{
			// Any other object is neither stored nor stamped, and -1 is returned.
			if (param is ImGearRecZoneGUICustomBtnParam)
			{
				// The position is written back so CustBttnIdx mirrors the entry's slot; the
				// indexer setter does no such stamping.
				int nIdx = m_alCustBtnParams.Add(param as ImGearRecZoneGUICustomBtnParam);
				((ImGearRecZoneGUICustomBtnParam)param).CustBttnIdx = nIdx;
				return nIdx;
			}
			return -1;
		}

		public	ImGearRecZoneGUICustomBtnParam	this[int idx]
		{
			get
			{
				// An index at or past Count yields null.
				if ((m_alCustBtnParams.Count > 0) && (m_alCustBtnParams.Count > idx))
					return m_alCustBtnParams[idx] as ImGearRecZoneGUICustomBtnParam;
				
				return null;
			}
			set
			{
				// Replacement leaves the new entry's CustBttnIdx as it was.
				m_alCustBtnParams[idx] = value;
			}
		}

		// IEnumerable
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_alCustBtnParams.GetEnumerator();
		}
	}
	#endregion

	#region ImGearRecZoneGUICustomBtnParam

	public class	ImGearRecZoneGUICustomBtnParam
	{
		/// <summary>
		/// The defaults are a gray color, the text "CUSTOM", opacity 35, no index (-1) and
		/// FILLINGMETHOD matching; the constructors keep them for empty text or low opacity.
		/// </summary>
		ImageGear.Core.ImGearRGBQuad		m_rgbBackColor		= new ImageGear.Core.ImGearRGBQuad(100, 100, 100);
		private string		m_strText					= "CUSTOM";
		private ImGearRecZone		m_znModel					= new ImGearRecZone();
		private ImGearRecZoneGUIType		m_ZnTp;
		private int			m_nOpacity					= 35;
		/// <summary>
		/// Stays -1 until a collection's Add stamps it; AddCustomizedButton reads -1 as "append".
		/// </summary>
		private int			m_nCustBtnIdx				= -1;
    private ImGearRecZoneGUIMatchingFlags	m_mtchFlags	= ImGearRecZoneGUIMatchingFlags.FILLINGMETHOD;
 
    public ImGearRecZoneGUICustomBtnParam(string strBtnDispNm,
      ImGearRecFillingMethod fillMethod,
      ImGearRecZoneType ZnType,
      ImGearRecRecognitionModule recModule,
      ImGearRecFilter recFilter,
      ImGearRecZoneCheckingFlags        checkFlag,
      int nOpacity,
      ImageGear.Core.ImGearRGBQuad faceClr,
      ImGearRecZoneGUIType tp,
      ImGearRecZoneGUIMatchingFlags flgs)
		{
			m_znModel.FillingMethod				= fillMethod;
			m_znModel.Type						= ZnType;
			m_znModel.RecognitionModule				= recModule;
			m_znModel.Filter				= recFilter;
			m_znModel.Checking				= checkFlag;
			m_rgbBackColor						= faceClr;
			if (strBtnDispNm != "")
			  m_strText					= strBtnDispNm;
			// Only 0 keeps the default of 35; negative values are stored.
			if (nOpacity != 0)
				m_nOpacity				= nOpacity;
			m_ZnTp							= tp;
      m_mtchFlags						= flgs;
		}

    public ImGearRecZoneGUICustomBtnParam(string strBtnDispNm,
      int nOpacity,
      ImageGear.Core.ImGearRGBQuad faceClr,
      ImGearRecZone znModel,
      ImGearRecZoneGUIType tp,
      ImGearRecZoneGUIMatchingFlags flgs)
		{
			// Stored by reference, so later edits to znModel by the caller show through here.
			m_znModel						= znModel;
			m_rgbBackColor					= faceClr;
			if (strBtnDispNm != "")
			  m_strText					= strBtnDispNm;
			// Unlike the other constructor, any value below 1 keeps the default of 35.
			if (nOpacity >= 1)
				m_nOpacity = nOpacity;
			m_ZnTp							= tp;
			m_mtchFlags						= flgs;
		}

		/// <summary>
		/// Needed by XmlSerializer, which creates the entry first and then sets its properties.
		/// </summary>
		public ImGearRecZoneGUICustomBtnParam()
		{
		}

		public ImGearRecZone	GetZoneModelClone()
		{
			// Only these five settings are copied, so editing the returned zone never changes the
			// stored model.
			ImGearRecZone znTemp = new ImGearRecZone();
			znTemp.FillingMethod = m_znModel.FillingMethod;
			znTemp.RecognitionModule = m_znModel.RecognitionModule;
			znTemp.Type				= m_znModel.Type;
			znTemp.Checking			= m_znModel.Checking;
			znTemp.Filter			= m_znModel.Filter;
			return znTemp;
		}

		public void AddMatchFlag(ImGearRecZoneGUIMatchingFlags flag)
		{
			m_mtchFlags |= flag;
		}

		public void RemoveMatchFlag(ImGearRecZoneGUIMatchingFlags flag)
		{
			m_mtchFlags &= ~flag;
		}

    
    public ImGearRecZoneGUIMatchingFlags MatchFlags	{get{return m_mtchFlags;}		set{m_mtchFlags = value;}}
    public ImGearRecZoneGUIType			ZoneType	    {get{return m_ZnTp;}						set{m_ZnTp = value;}}
		public int							    Opacity			  {get{return m_nOpacity;}				set{m_nOpacity = value;}}
		public ImGearRecZone		  ZnModel			  {get{return m_znModel;}					set{m_znModel = value;}}
		public string						    Text			    {get{return m_strText;}					set{m_strText = value;}}
		public ImageGear.Core.ImGearRGBQuad	BackColor		{get{return m_rgbBackColor;}		set{m_rgbBackColor = value;}}
		public int							    CustBttnIdx	    {get{return m_nCustBtnIdx;}			set{m_nCustBtnIdx = value;}}
	}
	#endregion
}
