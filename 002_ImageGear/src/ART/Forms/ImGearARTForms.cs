/*
 * Connects an annotation page and a page view to one interchangeable processor that edits, runs or
 * views the marks. The class holds a single current processor, and setting Mode swaps it for a new
 * processor of the matching kind on the same page view and page. The swap carries over the toolbar
 * and the button and hot-spot callbacks. Most other properties read or write straight through to
 * the current processor, and the mouse handlers forward events to it once the objects they need
 * are present. The toolbar's select notification routes back into this class and returns it to
 * edit mode.
 */
using ImageGear.ART;
using ImageGear.Types;
using System.Windows.Forms;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
    public sealed class ImGearARTForms
    {
        private ImGearARTProcessor m_Processor = null;

        /// <summary>
        /// Starts as EDIT because every constructor builds an edit processor.
        /// </summary>
        private ImGearARTModes m_Mode = ImGearARTModes.EDIT;
        public ImGearARTModes Mode
        {
            get
            {
                return this.m_Mode;
            }
            // Each assignment, even of the mode already in force, completes the old processor and
            // builds a fresh one on the same page view and page. For an unlisted value only the
            // stored mode changes, and the processor stays as it was.
            set
            {
                this.m_Mode = value;
                // Kept so the callbacks can still be read from it after m_Processor has been
                // replaced.
                ImGearARTProcessor oldProcessor = m_Processor;
                switch (m_Mode)
                {
                    case (ImGearARTModes.EDIT):
                        if (this.m_Processor != null)
                        {
                            m_Processor.Complete();
                        }
                        this.m_Processor = new ImGearARTEditProcessor(m_Processor.PageView,m_Processor.Page);
                        CopyProcessorAttributes(oldProcessor);
                        break;

                    case (ImGearARTModes.RUN):
                        if (m_Processor != null)
                        {
                            m_Processor.Complete();
                        }
                        m_Processor = new ImGearARTRunProcessor(m_Processor.PageView, m_Processor.Page);
                        CopyProcessorAttributes(oldProcessor);
                        // Leaving edit mode clears the selection on the page, then redraws the
                        // view when there is one so the cleared selection shows.
                        m_Processor.Page.SelectMarks(false); 
                        if (m_Processor.PageView != null)
                        {
                            m_Processor.PageView.Update();
                        }
                        break;

                    case (ImGearARTModes.VIEW):
                        if (m_Processor != null)
                        {
                            m_Processor.Complete();
                        }
                        m_Processor = new ImGearARTViewProcessor(m_Processor.PageView, m_Processor.Page);
                        CopyProcessorAttributes(oldProcessor);
                        // Same deselect-and-redraw step as in RUN mode.
                        m_Processor.Page.SelectMarks(false); 
                        if (m_Processor.PageView != null)
                        {
                            m_Processor.PageView.Update();
                        }
                        break;

                    default:
                        break;
                }
            }
        }

        private ImGearARTToolBar m_ToolBar;
        public ImGearARTToolBar ToolBar
        {
            get
            {
                return m_ToolBar;
            }
            set
            {
                m_ToolBar = value;
                if (m_ToolBar != null)
                {
                    // Pressing a toolbar button calls Select, which switches this object back to
                    // edit mode.
                    m_ToolBar.NotifySelect = new ImGearARTToolBar.DelegateSelect(this.Select);
                    // PageView is null while no processor exists, as inside the constructors, so
                    // there the constructor sets the owner form itself.
                    if (PageView != null)
                    {
                        if (PageView.Parent is Form)
                        {
                            m_ToolBar.Owner = PageView.Parent as Form;
                        }
                    }
                    if (m_Processor != null)
                    {
                        m_Processor.ToolBar = ToolBar;
                    }
                }
            }
        }

        public ImGearPageView PageView
        {
            get
            {
                // Returns null instead of reading through a missing processor.
                if (this.m_Processor == null)
                {
                    return null;
                }
                
                return this.m_Processor.PageView;
            }
            set
            {
                // Setters write to the processor directly; every constructor has already created
                // one.
                this.m_Processor.PageView = value;
            }
        }

        public ImGearARTPage Page
        {
            get
            {
                if (this.m_Processor == null)
                {
                    return null;
                }

                return this.m_Processor.Page;
            }
            set
            {
                this.m_Processor.Page = value;
            }
        }

        public ImGearARTPropertyDialog PropertyDialog = new ImGearARTPropertyDialog();
 
        public bool AggregateSelect
        {
            get
            {
                if (this.m_Processor == null)
                {
                    return false;
                }

                return this.m_Processor.AggregateSelect;
            }
            set
            {
                this.m_Processor.AggregateSelect = value;
            }
        }

        public DelegateHotSpotAction HotSpotAction
        {
            get
            {
                if (this.m_Processor == null)
                {
                    return null;
                }

                return this.m_Processor.HotSpotAction;
            }
            set
            {
                this.m_Processor.HotSpotAction = value;
            }
        }

        public DelegateButtonAction ButtonAction
        {
            get
            {
                if (this.m_Processor == null)
                {
                    return null;
                }

                return this.m_Processor.ButtonAction;
            }
            set
            {
                this.m_Processor.ButtonAction = value;
            }
        }

        /// <summary>
        /// Builds an edit processor on a new empty page, with no toolbar attached.
        /// </summary>
        public ImGearARTForms(ImGearPageView PageView)
        {
            this.m_Processor = new ImGearARTEditProcessor(PageView, new ImGearARTPage());
        }

        public ImGearARTForms(ImGearPageView PageView, ImGearARTToolBarModes Modes)
        {
            // ToolBar is assigned before the processor exists, so its setter can neither find the
            // owner form nor hand the toolbar on; both steps are done below.
            this.ToolBar = new ImGearARTToolBar(Modes);
            if (PageView.Parent is Form)
            {
                ToolBar.Owner = PageView.Parent as Form;
            }

            this.m_Processor = new ImGearARTEditProcessor(PageView, new ImGearARTPage());
            this.m_Processor.ToolBar = this.ToolBar;
        }

        /// <summary>
        /// Same as the previous constructor, but works on the given page instead of a new empty
        /// one.
        /// </summary>
        public ImGearARTForms(ImGearPageView PageView, ImGearARTPage Page, ImGearARTToolBarModes Modes)
        {
            this.ToolBar = new ImGearARTToolBar(Modes);
            if (PageView.Parent is Form)
            {
                ToolBar.Owner = PageView.Parent as Form;
            }

            this.m_Processor = new ImGearARTEditProcessor(PageView, Page);
            this.m_Processor.ToolBar = this.ToolBar;
        }

        /// <summary>
        /// Handler for the toolbar's NotifySelect. Whatever button was chosen, it reassigns Mode to
        /// EDIT, which completes the current processor and replaces it with a new edit processor.
        /// </summary>
        private void Select(ImGearARTMarkType Button)
        {
            this.Mode = ImGearARTModes.EDIT;
        }

        /// <summary>
        /// Gives the new processor the current toolbar and the old processor's button and hot-spot
        /// callbacks. AggregateSelect is not among them, so after a mode change it holds whatever
        /// the new processor starts with.
        /// </summary>
        private void CopyProcessorAttributes(ImGearARTProcessor oldProcessor)
        {
            m_Processor.ToolBar            = ToolBar;
            m_Processor.HotSpotAction      = oldProcessor.HotSpotAction;
            m_Processor.ButtonAction       = oldProcessor.ButtonAction;
        }

        /// <summary>
        /// Passes the event on only when a processor, its page view, its page and the view's
        /// Display all exist; otherwise the event is silently ignored.
        /// </summary>
        public void MouseDown(object sender, MouseEventArgs e)
        {
            if (this.m_Processor == null)
            {
                return;
            }

            if (this.m_Processor.PageView == null || this.m_Processor.Page == null)
            {
                return;
            }

            if (this.m_Processor.PageView.Display == null)
            {
                return;
            }

            this.m_Processor.MouseDown(sender, e);
        }

        /// <summary>
        /// Uses the same guards as MouseDown before forwarding.
        /// </summary>
        public void MouseUp(object sender, MouseEventArgs e)
        {
            if (this.m_Processor == null)
            {
                return;
            }

            if (this.m_Processor.PageView == null || this.m_Processor.Page == null)
            {
                return;
            }

            if (this.m_Processor.PageView.Display == null)
            {
                return;
            }

            this.m_Processor.MouseUp(sender, e);
        }

        /// <summary>
        /// Uses the same guards as MouseDown; it runs on every pointer move, so the checks stay
        /// cheap null tests.
        /// </summary>
        public void MouseMove(object sender, MouseEventArgs e)
        {
            if (this.m_Processor == null)
            {
                return;
            }

            if (this.m_Processor.PageView == null || this.m_Processor.Page == null)
            {
                return;
            }

            if (this.m_Processor.PageView.Display == null)
            {
                return;
            }

            this.m_Processor.MouseMove(sender, e);
        }

        /// <summary>
        /// Callback types for the processor's ButtonAction and HotSpotAction, each taking the
        /// button or hot-spot mark concerned.
        /// </summary>
        public delegate void DelegateButtonAction(ImGearARTButton Mark);
        public delegate void DelegateHotSpotAction(ImGearARTHotSpot Mark);
    }
}
