using System;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Utilities;

namespace ImageGear.Windows.Forms.Thumbnails
{
    /// <summary>
    /// Represents an
    //. event argument class which is used to
    /// report the ImGearThumbnailItem.
    /// </summary>
    public class ImGearThumbnailItemEventArgs : System.EventArgs
    {
        /// <summary>
        /// The item is fixed at construction; a handler can read it but not replace it.
        /// </summary>
        private ImGearThumbnailItem item;

        /// <summary>
        /// The item is stored as given; null is not rejected here.
        /// </summary>
        public ImGearThumbnailItemEventArgs( ImGearThumbnailItem item )
        {
            this.item = item;
        }

        public ImGearThumbnailItem Item
        {
            get { return item; }
        }
    }

    /// <summary>
    /// Represents an event argument class which is used for
    /// BeforeLoad event of an ImGearThumbnailItem.
    /// </summary>
    public class ImGearThumbnailBeforeLoadEventArgs : System.EventArgs
    {
        private ImGearLoadingSelection  source;
        private ImGearPage              page;
        private int                     pageNumber;
        /// <summary>
        /// Skip is the only field a handler can change; source, page and page number are fixed when
        /// the arguments are built.
        /// </summary>
        private bool                    skip;

        /// <summary>
        /// The initial skip value comes from whoever raises the event, so a handler may already see
        /// true before it sets anything.
        /// </summary>
        public ImGearThumbnailBeforeLoadEventArgs
            (
            ImGearLoadingSelection  source, 
            ImGearPage              page, 
            int                     pageNumber, 
            bool                    skip
            ) 
        {
            this.source = source;
            this.page = page;
            this.pageNumber = pageNumber;
            this.skip = skip;
        }

        /// <summary>
        /// Gets a page of an image associated with thumbnail item to
        //. to be loaded to thumbnail.
        /// </summary>
        public ImGearPage Page
        {
            get { return page; }
        }

        /// <summary>
        /// Gets a loading selection of the thumbnail to be loaded.
        /// </summary>
        public ImGearLoadingSelection Source
        {
            get { return source; }
        }

        /// <summary>
        /// Gets a page number within loaded image. In a multiple page
        /// TIFF loaded from a file, it gets a number of the page to 
        /// load to the thumbnail.
        /// </summary>
        public int PageNumber
        {
            get { return pageNumber; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to skip loading of this
        /// image or not. To skip the load operation set this property to
        /// <b>true</b>.
        /// </summary>
        public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }
    }

    /// <summary>
    /// Represents an event argument class which is used for
    /// AfterLoad event of an ImGearThumbnailItem.
    /// </summary>
    public class ImGearThumbnailAfterLoadEventArgs : System.EventArgs
    {
        private ImGearPage  page;
        /// <summary>
        /// Unlike the BeforeLoad arguments, Skip here controls drawing after the load, not the load
        /// itself.
        /// </summary>
        private bool        skip;

        /// <summary>
        /// Page and the initial skip value are taken as given; null is not rejected.
        /// </summary>
        public ImGearThumbnailAfterLoadEventArgs
            (
            ImGearPage  page, 
            bool        skip
            )
        {
            this.page = page;
            this.skip = skip;
        }

        /// <summary>
        /// Gets a page of an image which is associated with the thumbnail item.
        /// </summary>
        public ImGearPage Page
        {
            get { return page; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to skip drawing of this
        /// image after the load operation. To skip the drawing operation 
        /// set this property to <b>true</b>.
        /// </summary>
        public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }
    }
}
