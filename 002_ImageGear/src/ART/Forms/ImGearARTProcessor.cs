using System;
using System.Drawing;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;

namespace ImageGear.ART.Forms
{
    /// <summary>
    /// Abstract ImGearARTProcessor.
    /// </summary>
    internal abstract class ImGearARTProcessor
    {
        protected ImGearPageView m_PageView;
        /// <summary>
        /// MaxForms Page View
        /// </summary>
        public ImGearPageView PageView
        {
            get { return m_PageView; }
            // Each assignment creates a new IGGraphics from the view's own Graphics. The value
            // must implement IImGearScrollableView or the cast throws.
            set
            {
                m_PageView = value;
                // some kind of a stupid trick below, but Graphics class is kind of 
                // lack in functionality, so we turing to ImGearIGGraphics;
                m_Graphics = new IGGraphics(value.CreateGraphics(), (IImGearScrollableView)value);
            }
        }

        protected IGGraphics m_Graphics;

        protected ImGearARTPage m_ARTPage;
        /// <summary>
        /// MaxForms Page.
        /// </summary>
        public virtual ImGearARTPage Page
        {
            get { return m_ARTPage; }
            set { m_ARTPage = value; }
        }

        protected ImGearARTMark m_CurMark;

        public ImGearARTForms.DelegateHotSpotAction HotSpotAction;
        public ImGearARTForms.DelegateButtonAction ButtonAction;
        public bool AggregateSelect;
        public ImGearARTToolBar ToolBar;

        public ImGearARTProcessor(ImGearPageView PageView, ImGearARTPage Page)
        {
            // Goes through the property rather than the field so that m_Graphics is built as well.
            this.PageView = PageView;  
            m_ARTPage = Page;
        }

        /// <summary>
        /// set cursor
        /// </summary>
        /// <param name="X">x-coordinate</param>
        /// <param name="Y">y-coordinate</param>
        public abstract void SetCursor(int X, int Y);

        /// <summary>
        /// hit function
        /// </summary>
        /// <param name="X">cursor x-coordinate</param>
        /// <param name="Y">cursor y-coordinate</param>
        /// <returns>0-based index of the mark at given position</returns>
        public int HitTest(int X, int Y)
        {
            // Probes a plus-shaped area up to 2 pixels out, centre first and then the nearer
            // points, so thin marks can still be hit. For (10,10), the order is x 10,9,11,8,12,
            // then y 9,11,8,12.
            ImGearPoint[] HitPoints = new ImGearPoint[9];
            HitPoints[0].X = X; HitPoints[0].Y = Y;
            HitPoints[1].X = X - 1; HitPoints[1].Y = Y;
            HitPoints[2].X = X + 1; HitPoints[2].Y = Y;
            HitPoints[3].X = X - 2; HitPoints[3].Y = Y;
            HitPoints[4].X = X + 2; HitPoints[4].Y = Y;
            HitPoints[5].X = X; HitPoints[5].Y = Y - 1;
            HitPoints[6].X = X; HitPoints[6].Y = Y + 1;
            HitPoints[7].X = X; HitPoints[7].Y = Y - 2;
            HitPoints[8].X = X; HitPoints[8].Y = Y + 2;
            int Index = -1;
            for (int i = 0; i < HitPoints.Length; i++)
            {
                Index = m_ARTPage.HitTest(HitPoints[i], (IImGearScrollableView)m_PageView, m_PageView.Display, m_Graphics, 0, 0);
                // The first point that hits decides the result, so marks under the centre point
                // win over ones only hit by an offset probe.
                if (Index >= 0) break;
            }
            return Index;
        }
        /// <summary>
        /// Array of System.Drawing.Point structures representing the positions and 
        /// endpoints of the last rectangular for curren selecttion
        /// </summary>
        protected Point[] m_SelPoints = new Point[1];
        
        /// <summary>
        /// MouseDown event handler;
        /// Resets cursors and starts selection or markup;
        /// Checks if point belongs to a markups and determines appropriate action;
        /// sets SelectionPoints to current point, sets CurrentMark to a current markup
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        public abstract void MouseDown(object sender, MouseEventArgs e);
        /// <summary>
        /// MouseUp event handler;
        /// Resets cursors and stops selection or markup;
        /// SelectionPoint = (e.X, e.Y);
        /// Marks[Selected] = new markup rectangle by SelectionPoints
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        public abstract void MouseUp(object sender,MouseEventArgs e);
        /// <summary>
        /// MouseMove event handler;
        /// Resets cursors and draws new rectangle by SelestarionPoints and new position
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="e">event arguments</param>
        public abstract void MouseMove(object sender, MouseEventArgs e);
        /// <summary>
        /// Complete interactive mode.
        /// </summary>
        public abstract void Complete();
    }
}
