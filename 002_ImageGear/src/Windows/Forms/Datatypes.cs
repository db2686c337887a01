/*
 * Declares the public magnifier-shape and color-profile activation enums, plus two internal types:
 * a three-value loading mode enum and an interface whose implementers check a page stream,
 * configure from it, and return a DialogResult for a given owner window, once without and once
 * with a page.
 */
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Security.Permissions;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.Image;
using ImageGear.Display;
using ImageGear.Processing;

namespace ImageGear.Windows.Forms
{
    /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearMagnifierShapeType/*' />
    public enum ImGearMagnifierShapeType
    {
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearMagnifierShapeType/Rectangle/*' />
        Rectangle = 0x00,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearMagnifierShapeType/Ellipse/*' />
        Ellipse = 0x01
    }

    /// <summary>
    /// No values are given, so Regular is 0, Adjust 1 and Raw 2, which makes Regular the default of
    /// an unset field.
    /// </summary>
    internal enum IGRawImageLoadingModes
    {
        Regular,
        Adjust,
        Raw
    }

    /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearColorProfileActivationMode/*' />
    public enum ImGearColorProfileActivationMode
    {
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearColorProfileActivationMode/Undefined/*' />
        Undefined = 0,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearColorProfileActivationMode/Disable/*' />
        Disable = 1,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_ImGearColorProfileActivationMode/Enable/*' />
        Enable = 2
    }

    /// <summary>
    /// With no access modifier it is internal to this assembly.
    /// </summary>
    interface IIGLoadingAdjuster
    {
        /// <summary>
        /// Gets both the stream and the load options, so the answer can depend on either.
        /// </summary>
        bool IsSuitable( Stream pageStore, ImGearLoadOptions options );
        void Configure( Stream pageStore );
        DialogResult PreLoadRun( IWin32Window owner );
        DialogResult PostLoadRun( IWin32Window owner, ImGearPage page );
        /// <summary>
        /// Takes no arguments, so anything Configure prepared must be kept by the implementing
        /// object.
        /// </summary>
        void Cleanup();
    }
}
