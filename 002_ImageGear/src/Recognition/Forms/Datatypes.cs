using System;

using ImageGear.Recognition;
using ImageGear.Recognition.OCR;
using ImageGear.Recognition.ICR;
using ImageGear.Recognition.OMR;
using ImageGear.Recognition.Barcode;
using ImageGear.Recognition.Barcode2D;
using ImageGear.Recognition.Barcode1D;

namespace ImageGear.Recognition.Forms
{
    /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/*' /> 
    [Flags]
	public enum ImGearRecZoneGUIType 
	{
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/NULL/*' /> 
        NULL = 0,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/NONE/*' /> 
		NONE = 1,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/OCR/*' /> 
		OCR = 2,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/ICR/*' /> 
		ICR = 4,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/OMR/*' /> 
		OMR = 8,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/BAR_BASIC/*' /> 
		BAR_BASIC = 16,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/BAR_ADV/*' /> 
		BAR_ADV = 32,
		/// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/BAR_2D/*' /> 
		BAR_2D = 64,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/CUSTOM/*' /> 
        CUSTOM = 128,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIType/SELECT/*' /> 
        SELECT = 256,
	}
    
    /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/*' /> 
    [Flags]
    public enum ImGearRecZoneGUIMatchingFlags
    {
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/FILLINGMETHOD/*' /> 
        FILLINGMETHOD = 1,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/RECMODULE/*' /> 
        RECMODULE = 2,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/ZONETYPE/*' /> 
        ZONETYPE = 4,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/FILTER/*' /> 
        FILTER = 8,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/FILTER/*' /> 
        CHECKINGFLAGS = 16,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIMatchingFlags/MATCH_ALL/*' /> 
        MATCH_ALL = 31
    }

    /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIEditMode/*' /> 
    public enum ImGearRecZoneGUIEditMode
    {
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIEditMode/EDIT/*' /> 
        EDIT = 0,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIEditMode/VIEW/*' /> 
        VIEW = 1
    }

    /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIPropertyPageMode/*' /> 
	enum ImGearRecZoneGUIPropertyPageMode
	{
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIPropertyPageMode/UNDEFINED/*' /> 
        UNDEFINED	  = 0,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIPropertyPageMode/ZONE_MODIFY/*' /> 
		ZONE_MODIFY   = 1,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIPropertyPageMode/BUTTON_CREATE/*' /> 
		BUTTON_CREATE = 2,
        /// <include file='RecognitionForms.xml' path='doc/enum_ImageGear_Recognition_Forms_ImGearRecZoneGUIPropertyPageMode/BUTTON_MODIFY/*' /> 
		BUTTON_MODIFY = 3,
	}
}
