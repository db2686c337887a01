using System;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.ART;

namespace ImageGear.Windows.Forms.Thumbnails
{
    /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearDragDropOptions/*' />
    public enum ImGearDragDropOptions
    {
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearDragDropOptions/Disable/*' />
        Disable = 0,
        None = Disable, // the name ImGearThumbnailCtl uses
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearDragDropOptions/Drag/*' />
        Drag = 1,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearDragDropOptions/Drop/*' />
        Drop = 2,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearDragDropOptions/DragandDrop/*' />
        DragDrop = 3
    }

    /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearSortOptions/*' />
    public enum ImGearSortOptions
    {
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearSortOptions/NoSort/*' />
        NoSort = 0,
        None = NoSort, // the name ImGearThumbnailCtl uses
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearSortOptions/TitleAscending/*' />
        TitleAscending = 1,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearSortOptions/TitleDescending/*' />
        TitleDescending = 2,
        /// <include file='WindowsForms.xml' path='doc/enum_ImageGear_Windows_Forms_Thumbnails_ImGearSortOptions/UserSort/*' />
        UserSort = 3
    }

    /// <summary>
    /// <para>Contains all the data necessary to display one thumbnail in a thumbnail ctl</para>
    /// <para>Note: It's recommended not to have a lot of copies of this particular interface,
    /// since the most likely object maching this interface is going to be holding an image object</para>
    /// </summary>
    /// 
    public interface IImGearThumbnailItem
    {
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_BitDepth/*' />
        int BitDepth { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Format/*' />
        ImGearFormats Format { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_HighlightBackColor/set/*' />
        Color HighlightBackColor { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Highlighted/set/*' />
        bool Highlighted { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_HighlightForeColor/set/*' />
        Color HighlightForeColor { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ImageSize/*' />
        int ImageSize { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Source/*' />
        ImGearLoadingSelection Source { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Page/*' />
        ImGearPage Page { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_PageNumber/*' />
        int PageNumber { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_PrivateData/*' />
        object PrivateData { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Selected/*' />
        bool Selected { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Thumbnail/*' />
        Image Thumbnail { get; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Title/*' />
        string Title { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ArtPage/set/*' />
        ImGearARTPage ArtPage { get; set; }
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_Update/*' />
        void Update();
    }
   
    /// <summary>
    /// This enum is not marked [Flags], and ColorsAndLayout is its own value rather than ColorsOnly
    /// | LayoutOnly. Test it with equality, not bit masks: with implicit numbering, ColorsOnly is
    /// 0, LayoutOnly is 1 and ColorsAndLayout is 2. A mask test such as (x &amp; LayoutOnly) != 0
    /// would miss ColorsAndLayout, because 2 &amp; 1 is 0. ColorsOnly is 0, so it is also the value
    /// of a default-initialised field. Reordering or inserting members changes these numbers.
    /// </summary>
    internal enum ItemUpdateOptions
    {
        /// <summary>
        /// Default value of the enum (0), because it is listed first and has no explicit value.
        /// </summary>
        ColorsOnly,
        LayoutOnly,
        /// <summary>
        /// Numerically 2, not 3. Do not build it by OR-ing the two values above.
        /// </summary>
        ColorsAndLayout
    }

    /// <summary>
    /// <para>Interface for methods and properties the ImGearThumbnailCtl must
    /// implement to take advantage of the base AxImGearCtl functionality.</para>
    /// </summary>
    public interface IImGearThumbnailCtl
    {
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_BorderStyle/*' />
        BorderStyle BorderStyle {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ItemWidth/*' />
        int ItemWidth {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ItemHeight/*' />
        int ItemHeight {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_XSpacing/*' />
        int XSpacing {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_YSpacing/*' />
        int YSpacing {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_BorderWidth/*' />
        int BorderWidth {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_TitleHeight/*' />
        int TitleHeight {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ShadowWidth/*' />
        int ShadowWidth {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Flat/*' />
        bool Flat {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ShowTitles/*' />
        bool ShowTitles {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_AllPages/*' />
        bool AllPages {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Count/*' />
        int Count {	get;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ShowMagnify/*' />
        bool ShowMagnify {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Font/*' />
        Font Font { get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_ZoomFactor/*' />
        Single ZoomFactor {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_MultiSelect/*' />
        bool MultiSelect {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_SelectionBackColor/*' />
        Color SelectionBackColor {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_SelectionForeColor/*' />
        Color SelectionForeColor {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Interior/*' />
        int Interior {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_DragDropOptions/set/*' />
        ImGearDragDropOptions DragDropOptions {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_HighlightBackColor/*' />
        Color HighlightBackColor {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_HighlightForeColor/set/*' />
        Color HighlightForeColor {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_AutoScroll/set/*' />
        bool AutoScroll {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_LeftMargin/set/*' />
        int LeftMargin {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_TopMargin/set/*' />
        int TopMargin {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_AutoFocus/set/*' />
        bool AutoFocus {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_SortComparer/*' />
        IComparer SortComparer {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/pp_Sort/*' />
        ImGearSortOptions Sort {	get; set;	}
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_FileAppend/*' />
        void FileAppend( ImGearLoadingSelection LoadSelection );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_DirectoryAppend/*' />
        void DirectoryAppend( String Dir, String Filters );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_DeleteAllItems/*' />
        void DeleteAllItems();
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_DeleteItem/*' />
        void DeleteItem( ImGearThumbnailItem Item );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_ReloadAll/*' />
        void ReloadAll();
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_Item/*' />
        ImGearThumbnailItem Item( int Index );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_ReloadItem/*' />
        void ReloadItem( ImGearThumbnailItem Item );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_PageAppend2/*' />
        void PageAppend( ImGearPage PageToAppend, string Name );
        /// <include file='WindowsForms.xml' path='doc/NamespaceThumbnailsDoc/html/m_DocumentAppend2/*' />
        void DocumentAppend( ImGearDocument DocumentToAppend, string Name );
    }

    /// <summary>
    /// Uses the standard (object sender, args) shape, so it can back an event declared with the
    /// usual event syntax. It can also be combined and removed like any multicast delegate. The
    /// return type is void, so only the args object can carry a result back to the raiser. Changing
    /// this signature breaks every subscriber compiled against it.
    /// </summary>
    public delegate void ImGearThumbnailAfterLoadEventHandler( object sender, ImGearThumbnailAfterLoadEventArgs e );

    /// <summary>
    /// Same (object sender, args) shape as the after-load handler, but it takes a different args
    /// type. The two delegates are not interchangeable, so a handler written for one cannot be
    /// attached to an event of the other type.
    /// </summary>
    public delegate void ImGearThumbnailBeforeLoadEventHandler( object sender, ImGearThumbnailBeforeLoadEventArgs e );

    /// <summary>
    /// Same (object sender, args) shape, but the argument is an item-level args type rather than a
    /// load args type. Any event typed with this delegate shares one handler signature, so a single
    /// method can subscribe to several such events and tell them apart only through sender or the
    /// args.
    /// </summary>
    public delegate void ImGearThumbnailItemEventHandler( object sender, ImGearThumbnailItemEventArgs e );
}
