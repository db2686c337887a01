/*
 * Lets the user choose how a camera raw image is loaded and optionally adjust it after loading.
 * IsSuitable accepts only camera raw streams outside thumbnail loading. Configure must come first:
 * it detects the stream's format filter and snapshots three of its control parameters. PreLoadRun
 * asks for a loading mode, and ConfigureLoad writes matching values into those parameters.
 * PostLoadRun shows the adjustment dialog only in Adjust mode. Cleanup puts the snapshotted values
 * back on the filter.
 */
using System.IO;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Exceptions;
using ImageGear.Windows.Forms;


namespace ImageGear.Windows.Forms
{
    /// <summary>
    /// Pops up IGRawImageAdjustBox dialog if user adjustment is requested.
    /// </summary>
    internal sealed class IGRawImageAdjuster : IIGLoadingAdjuster
    {
        private IImGearFormat filter_ = null;
        private CtrlParams ctrlParams_ = null;
        private bool skipPostRun_ = false; // set in ConfigureLoad() but use in PostLoadRun()

        // contol parameters of input filter that must be adjusted before 
        // raw image loading (through input filter's transforms chain)
        private class CtrlParams
        {
            /// <summary>
            /// One named filter parameter, holding both its original value and the value to be
            /// applied.
            /// </summary>
            private class Entry
            {
                public string Name;
                public object Value;  
                public object SavedValue;
                public Entry(string name) { Name = name; }

                public void Save(IImGearFormat filter)
                {
                    ImGearControlParameter param = filter.Parameters.GetByName(this.Name);
                    // Value starts equal to the original, so Apply before any change writes back
                    // the same value.
                    this.Value = this.SavedValue = param.Value;
                }

                public void Apply(IImGearFormat filter)
                {
                    ImGearControlParameter param = filter.Parameters.GetByName(this.Name);
                    param.Value = this.Value;
                }

                public void Restore(IImGearFormat filter)
                {
                    ImGearControlParameter param = filter.Parameters.GetByName(this.Name);
                    param.Value = this.SavedValue;
                }
            }

            IImGearFormat filter_ = null;
            /// <summary>
            /// Each name is looked up on the filter's Parameters on every Save, Apply and Restore.
            /// </summary>
            Entry[] entries_ = new Entry[]
            {
                new Entry("ApplyLowLevelProcessing"),
                new Entry("ApplyColorSpaceConversion"),
                new Entry("ApplyToneCorrection")
            };

            /// <summary>
            /// Snapshotting here gives Restore the values the filter had before ConfigureLoad
            /// changed them.
            /// </summary>
            public CtrlParams(IImGearFormat filter)
            {
                filter_ = filter;
                foreach(Entry e in this.entries_)
                    e.Save(this.filter_);
            }

            public void Apply()
            {
                foreach(Entry e in this.entries_)
                    e.Apply(this.filter_);
            }

            public void Restore()
            {
                foreach(Entry e in this.entries_)
                   e.Restore(this.filter_);
            }

            /// <summary>
            /// Only changes the staged Value; the filter itself is untouched until Apply. An
            /// unknown name makes EntryByName return null, so the access throws
            /// NullReferenceException.
            /// </summary>
            public object this[string parameter]
            {
                get { return this.EntryByName(parameter).Value; }
                set { this.EntryByName(parameter).Value = value; }
            }
       
            private Entry EntryByName(string name)
            {
                foreach(Entry e in this.entries_)
                    if(name == e.Name) return e;
                return null;
            }
        }

        public IGRawImageAdjuster()
        {
        }

        public bool IsSuitable(System.IO.Stream store, ImGearLoadOptions options)
        {
            try
            {
                if (null != options && options.ThumbnailLoading) return false;
                return ImGearFileFormats.IsCameraRawFormat(ImGearFileFormats.Detect(store));
            }
            catch { return false; }
        }

        public void Configure(Stream pageStore)
        {
            this.filter_ = ImGearFileFormats.Detect(pageStore);
            // PreLoadRun calls ConfigureLoad, which writes through ctrlParams_, so this must run
            // first.
            this.ctrlParams_ = new CtrlParams(this.filter_);
        }

        private void ConfigureLoad(IGRawImageLoadingModes loadingMode)
        {
            // Regular sets tone correction, colour conversion and low-level processing all true
            // and skips the post dialog. Raw sets all three false. Adjust keeps only low-level
            // processing on and enables PostLoadRun's dialog.
            this.skipPostRun_ = (IGRawImageLoadingModes.Adjust == loadingMode) ? false : true;
            this.ctrlParams_["ApplyToneCorrection"]  =
            this.ctrlParams_["ApplyColorSpaceConversion"] = (IGRawImageLoadingModes.Regular == loadingMode);

            this.ctrlParams_["ApplyLowLevelProcessing"] = !(IGRawImageLoadingModes.Raw == loadingMode);
            
            // Pushes the staged values onto the filter's parameters.
            this.ctrlParams_.Apply();
        }

        public DialogResult PreLoadRun(IWin32Window owner)
        {
            using(IGRawImageLoadingModesBox loadingModesBox = new IGRawImageLoadingModesBox(IGRawImageLoadingModes.Regular))
            {
                // On cancel, neither the filter parameters nor skipPostRun_ are changed.
                if( DialogResult.OK != loadingModesBox.ShowDialog(owner))
                    return DialogResult.Cancel;

                this.ConfigureLoad(loadingModesBox.Choice);
                return DialogResult.OK;
            }
        }

        public DialogResult PostLoadRun(IWin32Window owner, ImGearPage page)
        {
            if( this.skipPostRun_) return DialogResult.OK;
            using(IGRawImageAdjustBox box = new IGRawImageAdjustBox((ImGearRasterPage)page))
            {
                // The cast throws InvalidCastException if the page is not a raster page.
                return box.ShowDialog(owner);
            }
        }

        public void Cleanup()
        {
            // restore our custom parameters
            if(null != this.filter_)
            {
                this.ctrlParams_.Restore();
                this.ctrlParams_ = null;
                this.filter_ = null;
            }
        }

    }
}
