using System.Xml.Serialization;

using ImageGear.Formats;
using ImageGear.ART;

namespace ImageGear.ART.Forms
{
    /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModes/*' />
    public enum ImGearARTModes
    {
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModes/EDIT/*' />
        EDIT = 0,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModes/RUN/*' />
        RUN  = 1,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModes/VIEW/*' />
        VIEW = 2,
    }

    /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/*' />
    public enum ImGearARTModifyReason
    {
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/TEXT_EDIT/*' />
        TEXT_EDIT = 0,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/RTF_EDIT/*' />
        RTF_EDIT  = 1,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/ATTRIBUTE_CHANGE/*' />
        ATTRIBUTE_CHANGE = 2,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/MOVE/*' />
        MOVE = 3,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTModifyReason/RESIZE/*' />
        RESIZE = 4
    }

    /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTToolBarModes/*' />
    public enum ImGearARTToolBarModes
    {
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTToolBarModes/ART30/*' />
        ART30 = 0,
        /// <include file='ART.xml' path='doc/enum_ImageGear_ART_Forms_ImGearARTToolBarModes/ART20/*' />
        ART20 = 1,
    }
}
