using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using ImageGear.Core;
using System.Reflection;

namespace ImageGear.Windows.Forms
{
	/// <summary>Provides color profile setup dialog box.</summary>
	public class ImGearColorProfileSettings : System.Windows.Forms.Form
	{

		// Registry keypath and value names for ICC settings.
		private const string RegKeyPath_ = @"Software\DrariVan\GearDotNetUI";
		/// <summary>
		/// All values live under the current user's key and are stored as strings. Enums are stored
		/// by name, and an empty string is read back as "not set".
		/// </summary>
		private const string RegModeValueName_ = "ColorProfileMode";
		private const string RegIntentValueName_ = "ColorProfileIntent";
		private const string RegRGBProfilePathValueName_ = "CMYKColorProfilePath";
		private const string RegCMYKProfilePathValueName_ = "RGBColorProfilePath";

		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.ComboBox cmbRenderingIntents;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnableProfiles;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtCmykProfile;
		private System.Windows.Forms.Button cmdCmykBrowse;

		private System.Windows.Forms.Button cmdRgbBrowse;
		private System.Windows.Forms.TextBox txtRgbProfile;
		private System.Windows.Forms.Label txtRenderingIntents;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// May be null; when it is set, each applied change redraws it.
		/// </summary>
		private ImGearPageView m_PageView = null;
		private System.Windows.Forms.CheckBox chkRememberSettings;
		private System.Windows.Forms.Button cmdReset;
		private System.Windows.Forms.CheckBox chkPreview;

		// Initialized in the constructor or in InitializeAndEnableProfiles.
		private static string s_ImageGearCMYKProfilePath = null;
		/// <summary>
		/// Static, so they outlive the dialog. A later dialog starts from the last profile path
		/// that loaded without error.
		/// </summary>
		private static string s_ImageGearRGBProfilePath = null;

		// Current settings.
		private bool m_Enable;
		/// <summary>
		/// Edited by the controls and pushed to the global manager only through ApplySettings.
		/// </summary>
		private string m_CMYKProfilePath;
		private string m_RGBProfilePath;
		private ImGearRenderingIntents m_Intent;

		// Settings when the dialog box was opened.
		private bool m_EnableOrig;
		/// <summary>
		/// Used by Cancel and by unticking Preview to put the manager back as it was when the
		/// dialog opened.
		/// </summary>
		private string m_CMYKProfilePathOrig;
		private string m_RGBProfilePathOrig;
		private ImGearRenderingIntents m_IntentOrig;

		/// <summary>Creates ImGearColorProfileSettings object.</summary>
		/// <param name="PageView">Source ImGearPageView object.</param>
		public ImGearColorProfileSettings( ImGearPageView PageView )
		{
			InitializeComponent();
			m_PageView = PageView;

			// Initialize profile paths.
			string path = Assembly.GetEntryAssembly().Location;
			// Keeps everything up to and including the last backslash. For example,
			// "C:\App\viewer.exe" gives idx 6, and removing from 7 leaves "C:\App\". With no
			// backslash, idx is -1 and the whole string is removed.
			int idx = path.LastIndexOf("\\");
			path = path.Remove( idx + 1, path.Length - idx - 1);
			// Set only on first use, so paths chosen in an earlier dialog are kept.
			if( s_ImageGearCMYKProfilePath == null )
				s_ImageGearCMYKProfilePath = path + "ig_cmyk_profile.icm";
			if( s_ImageGearRGBProfilePath == null )
				s_ImageGearRGBProfilePath = path + "ig_rgb_profile.icm";

			// Initialize variables.
			m_EnableOrig = ImGearColorProfileManager.EnableProfiles;
			m_CMYKProfilePathOrig = s_ImageGearCMYKProfilePath;
			m_RGBProfilePathOrig = s_ImageGearRGBProfilePath;
			m_IntentOrig = ImGearColorProfileManager.RenderingIntent;

			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
			m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;

			// Initialize rendering intent combo-box ( this will be a .NET enumeration ).
			foreach( ImGearRenderingIntents intent in Enum.GetValues(typeof(ImGearRenderingIntents)))
			{
				cmbRenderingIntents.Items.Add(intent);
			}
			// This fires SelectedIndexChanged, which reassigns m_Intent to the same value. Preview
			// is still off, so nothing is applied yet.
			cmbRenderingIntents.SelectedItem = ImGearColorProfileManager.RenderingIntent;

			// If the enable box changes here, its handler runs but skips ApplySettings because
			// Preview is not yet ticked.
			UpdateControls();

			// Enable the "Remember settings for the next session.":
			chkRememberSettings.Checked = true;

			// Ticked last so that its handler applies all the fields at once, after every field
			// has been set.
			chkPreview.Checked = true;
		}

		/// <summary>Checks if the given ImGearPage requires (a) color profile(s) to be activated.</summary>
		/// <remarks>
		/// If color profiles are not already active and no activation choice has been recorded, 
		/// the method will confirm the user whether it should actually enable it 
		/// (using the ImGearColorProfileActivationCheck dialog box).
		/// If the user answers yes, it will initialize the static ImGearColorProfileManager 
		/// class that wraps access to display color profiles.
		/// The user choice may be recorded in the registry to be applied later on.
		/// </remarks>
		/// <param name="Page">Page object for which to check whether color profiles should be used for display.</param>
		public static void CheckColorMismatch( ImGearPage Page )
		{

			// If color profiles are not enabled, check if we need to use them:
			if( ImGearColorProfileManager.EnableProfiles == false )
			{
				// If the activation choice has already been recorded, return silently.
				if( GetActivationMode() != ImGearColorProfileActivationMode.Undefined )
					return;

				// If the page has no color profile and a simple color space, profiles are useless.
				if( Page is ImGearRasterPage )
				{
					// A page that carries its own profile always reaches the prompt, whatever its
					// colour space.
					if( ((ImGearRasterPage)Page).ColorProfile == null )
					{
						// The mask strips any flag bits, so only the base colour space is
						// compared.
						ImGearColorSpaceIDs colorSpace = Page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorSpaceMask;
						if((colorSpace == ImGearColorSpaceIDs.Unknown ) ||
							(colorSpace == ImGearColorSpaceIDs.CMYK) || 
							(colorSpace == ImGearColorSpaceIDs.RGB) ||
							(colorSpace == ImGearColorSpaceIDs.I))
							return;
					}

					// Ask the user whether color profiles should be activated.
					ImGearColorProfileActivationCheck dlg = new ImGearColorProfileActivationCheck();
					// Declining without "remember" records nothing, so the next page that needs
					// profiles prompts again.
					if( dlg.ShowDialog() == DialogResult.Yes )
					{
						// Initialize and enable profiles
						ImGearColorProfileSettings.InitializeAndEnableProfiles();

						// Accepting without "remember" enables profiles only for this process;
						// later calls return early because EnableProfiles is true.
						if( dlg.RememberChoice )
							ImGearColorProfileSettings.SetActivationMode( ImGearColorProfileActivationMode.Enable );
					}
					else if (dlg.RememberChoice)
					{
						// Disable profiles
						ImGearColorProfileSettings.SetActivationMode( ImGearColorProfileActivationMode.Disable );
					}

				}
			}

		}

		/// <summary> Initializes color profiles and enable color profile support. </summary>
		/// <remarks> 
		/// Rendering intent for ICC color manager is retrieved from the registry. 
		/// CMYK and RGB profiles that are not loaded yet are loaded from the paths returned by the 
		/// RetrieveCMYKProfilePath() and RetrieveRGBProfilePath() methods; if no path is recorded, 
		/// the profile is loaded from the directory of the entry assembly. 
		/// The paths used are kept in ImGearColorProfileSettings.s_ImageGearCMYKProfilePath
		/// and ImGearColorProfileSettings.s_ImageGearRGBProfilePath. <p>
		/// If the CMYK or RGB profiles cannot be loaded, an error message is displayed and ICC support is disabled.<p>
		/// </remarks>
		public static void InitializeAndEnableProfiles()
		{
			// Initialize rendering intent from the registry.
			ImGearColorProfileManager.EnableProfiles = true;
			// Enabled before loading so that the catch below can turn it back off if either file
			// fails.
			ImGearColorProfileManager.RenderingIntent = RetrieveIntent();

			// Initialize profile paths.
			string path = Assembly.GetEntryAssembly().Location;
			int idx = path.LastIndexOf("\\");
			path = path.Remove( idx + 1, path.Length - idx - 1);

			try
			{
				// Initialize CMYK profile.
				if( ImGearColorProfileManager.CmykProfile == null )
				{
					// The static path is replaced only when the profile is actually loaded here;
					// an already loaded profile keeps its path.
					s_ImageGearCMYKProfilePath = ImGearColorProfileSettings.RetrieveCMYKProfilePath();
					if( s_ImageGearCMYKProfilePath == null )
						s_ImageGearCMYKProfilePath = path + "ig_cmyk_profile.icm";
					// If the CMYK file fails, the RGB block is skipped and both end up disabled.
					ImGearColorProfileManager.CmykProfile = 
						new ImGearColorProfile( File.OpenRead( s_ImageGearCMYKProfilePath ) );
				}

				// Initialize RGB profile.
				if( ImGearColorProfileManager.RgbProfile == null )
				{
					s_ImageGearRGBProfilePath = ImGearColorProfileSettings.RetrieveRGBProfilePath();
					if( s_ImageGearRGBProfilePath == null )
						s_ImageGearRGBProfilePath = path + "ig_rgb_profile.icm";
					ImGearColorProfileManager.RgbProfile = 
						new ImGearColorProfile( File.OpenRead( s_ImageGearRGBProfilePath ) );
				}
			}
			catch( Exception ex )
			{
				MessageBox.Show( "Could not initialize color profiles. " + ex.Message + 
					"\n\nICC support has been disabled.", "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error );
				ImGearColorProfileManager.EnableProfiles = false;
			}
		}

		/// <summary>
		/// Set new CMYK profile 
		/// </summary>
		/// <param name="Path">New CMYK profile path. </param>
		private void SetCmykProfile( string Path )
		{
			try
			{
				// The path is recorded only after the profile is built, so the static path always
				// names the last file that loaded. On failure the previous profile and path stay
				// and nothing is thrown.
				ImGearColorProfileManager.CmykProfile = new ImGearColorProfile(File.OpenRead(Path));
				s_ImageGearCMYKProfilePath = Path;
			}
			catch( Exception ex )
			{
				MessageBox.Show( "Could not initialize CMYK color profile. " + ex.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Set new RGB profile 
		/// </summary>
		/// <param name="Path">New RGB profile path. </param>
		private void SetRgbProfile( string Path )
		{
			try
			{
				// Same rule as SetCmykProfile: the previous profile and path survive a failed
				// load.
				ImGearColorProfileManager.RgbProfile = new ImGearColorProfile(File.OpenRead(Path));
				s_ImageGearRGBProfilePath = Path;
			}
			catch( Exception ex )
			{
				MessageBox.Show( "Could not initialize RGB color profile. " + ex.Message, "ICC Profiles", MessageBoxButtons.OK, MessageBoxIcon.Error );
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cmbRenderingIntents = new System.Windows.Forms.ComboBox();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkPreview = new System.Windows.Forms.CheckBox();
			this.chkEnableProfiles = new System.Windows.Forms.CheckBox();
			this.cmdRgbBrowse = new System.Windows.Forms.Button();
			this.cmdCmykBrowse = new System.Windows.Forms.Button();
			this.txtRgbProfile = new System.Windows.Forms.TextBox();
			this.txtCmykProfile = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtRenderingIntents = new System.Windows.Forms.Label();
			this.chkRememberSettings = new System.Windows.Forms.CheckBox();
			this.cmdReset = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// cmbRenderingIntents
			// 
			this.cmbRenderingIntents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbRenderingIntents.Location = new System.Drawing.Point(128, 64);
			this.cmbRenderingIntents.Name = "cmbRenderingIntents";
			this.cmbRenderingIntents.Size = new System.Drawing.Size(288, 24);
			this.cmbRenderingIntents.TabIndex = 1;
			this.cmbRenderingIntents.SelectedIndexChanged += new System.EventHandler(this.cmbRenderingIntents_SelectedIndexChanged);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(320, 272);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(90, 32);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Location = new System.Drawing.Point(216, 272);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(88, 32);
			this.okay.TabIndex = 1;
			this.okay.Text = "OK";
			this.okay.Click += new System.EventHandler(this.okay_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkPreview);
			this.groupBox1.Controls.Add(this.chkEnableProfiles);
			this.groupBox1.Controls.Add(this.cmdRgbBrowse);
			this.groupBox1.Controls.Add(this.cmdCmykBrowse);
			this.groupBox1.Controls.Add(this.txtRgbProfile);
			this.groupBox1.Controls.Add(this.txtCmykProfile);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.cmbRenderingIntents);
			this.groupBox1.Controls.Add(this.txtRenderingIntents);
			this.groupBox1.Controls.Add(this.chkRememberSettings);
			this.groupBox1.Location = new System.Drawing.Point(10, 14);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(478, 242);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Color Profiles";
			// 
			// chkPreview
			// 
			this.chkPreview.Location = new System.Drawing.Point(16, 200);
			this.chkPreview.Name = "chkPreview";
			this.chkPreview.Size = new System.Drawing.Size(352, 24);
			this.chkPreview.TabIndex = 13;
			this.chkPreview.Text = "Preview";
			this.chkPreview.CheckedChanged += new System.EventHandler(this.chkPreview_CheckedChanged);
			// 
			// chkEnableProfiles
			// 
			this.chkEnableProfiles.Location = new System.Drawing.Point(18, 28);
			this.chkEnableProfiles.Name = "chkEnableProfiles";
			this.chkEnableProfiles.Size = new System.Drawing.Size(355, 28);
			this.chkEnableProfiles.TabIndex = 5;
			this.chkEnableProfiles.Text = "Enable color profiles for display";
			this.chkEnableProfiles.CheckedChanged += new System.EventHandler(this.chkEnableProfiles_CheckedChanged);
			// 
			// cmdRgbBrowse
			// 
			this.cmdRgbBrowse.Enabled = false;
			this.cmdRgbBrowse.Location = new System.Drawing.Point(424, 128);
			this.cmdRgbBrowse.Name = "cmdRgbBrowse";
			this.cmdRgbBrowse.Size = new System.Drawing.Size(29, 18);
			this.cmdRgbBrowse.TabIndex = 11;
			this.cmdRgbBrowse.Text = "...";
			this.cmdRgbBrowse.Click += new System.EventHandler(this.cmdRgbBrowse_Click);
			// 
			// cmdCmykBrowse
			// 
			this.cmdCmykBrowse.Enabled = false;
			this.cmdCmykBrowse.Location = new System.Drawing.Point(424, 99);
			this.cmdCmykBrowse.Name = "cmdCmykBrowse";
			this.cmdCmykBrowse.Size = new System.Drawing.Size(29, 19);
			this.cmdCmykBrowse.TabIndex = 10;
			this.cmdCmykBrowse.Text = "...";
			this.cmdCmykBrowse.Click += new System.EventHandler(this.cmdCmykBrowse_Click);
			// 
			// txtRgbProfile
			// 
			this.txtRgbProfile.Enabled = false;
			this.txtRgbProfile.Location = new System.Drawing.Point(128, 124);
			this.txtRgbProfile.Name = "txtRgbProfile";
			this.txtRgbProfile.Size = new System.Drawing.Size(288, 22);
			this.txtRgbProfile.TabIndex = 9;
			this.txtRgbProfile.Text = "";
			// 
			// txtCmykProfile
			// 
			this.txtCmykProfile.Enabled = false;
			this.txtCmykProfile.Location = new System.Drawing.Point(128, 96);
			this.txtCmykProfile.Name = "txtCmykProfile";
			this.txtCmykProfile.Size = new System.Drawing.Size(288, 22);
			this.txtCmykProfile.TabIndex = 8;
			this.txtCmykProfile.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(18, 128);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 18);
			this.label2.TabIndex = 7;
			this.label2.Text = "RGB profile:";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(18, 99);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 19);
			this.label1.TabIndex = 6;
			this.label1.Text = "CMYK profile:";
			// 
			// txtRenderingIntents
			// 
			this.txtRenderingIntents.AutoSize = true;
			this.txtRenderingIntents.Location = new System.Drawing.Point(18, 70);
			this.txtRenderingIntents.Name = "txtRenderingIntents";
			this.txtRenderingIntents.Size = new System.Drawing.Size(104, 18);
			this.txtRenderingIntents.TabIndex = 12;
			this.txtRenderingIntents.Text = "Rendering Intent";
			// 
			// chkRememberSettings
			// 
			this.chkRememberSettings.Location = new System.Drawing.Point(16, 160);
			this.chkRememberSettings.Name = "chkRememberSettings";
			this.chkRememberSettings.Size = new System.Drawing.Size(355, 32);
			this.chkRememberSettings.TabIndex = 5;
			this.chkRememberSettings.Text = "Remember these settings for the next session";
			// 
			// cmdReset
			// 
			this.cmdReset.Location = new System.Drawing.Point(96, 272);
			this.cmdReset.Name = "cmdReset";
			this.cmdReset.Size = new System.Drawing.Size(104, 32);
			this.cmdReset.TabIndex = 7;
			this.cmdReset.Text = "Set defaults";
			this.cmdReset.Click += new System.EventHandler(this.cmdReset_Click);
			// 
			// ImGearColorProfileSettings
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(506, 322);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cmdReset);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImGearColorProfileSettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Color Profile Settings";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void chkEnableProfiles_CheckedChanged( object sender, System.EventArgs e)
		{
			// UpdateControls sets Checked back to the same value, so it does not fire this handler
			// again.
			m_Enable = chkEnableProfiles.Checked;
			UpdateControls();
			if(chkPreview.Checked)
				ApplySettings();
		}

		private void cmdCmykBrowse_Click( object sender, System.EventArgs e)
		{
			OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
			openDlg.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*" ;
			openDlg.FilterIndex = 0 ;

			if( openDlg.ShowDialog() == DialogResult.OK )
			{
				m_CMYKProfilePath = openDlg.FileName;
				UpdateControls();
				if(chkPreview.Checked)
					ApplySettings();
			}
		}

		private void cmdRgbBrowse_Click( object sender, System.EventArgs e)
		{
			OpenFileDialog openDlg = new System.Windows.Forms.OpenFileDialog();
			openDlg.Filter = "Color Profiles (*.icm;*.icc)|*.icm;*.icc|All files (*.*)|*.*" ;
			openDlg.FilterIndex = 0 ;

			if( openDlg.ShowDialog() == DialogResult.OK )
			{
				m_RGBProfilePath = openDlg.FileName;
				UpdateControls();
				if(chkPreview.Checked)
					ApplySettings();
			}
		}

		private void cmbRenderingIntents_SelectedIndexChanged( object sender, System.EventArgs e)
		{
			// Also runs when UpdateControls sets SelectedItem.
			m_Intent = (ImGearRenderingIntents) cmbRenderingIntents.SelectedItem;
			if(chkPreview.Checked)
				ApplySettings();
		}

		private void cancel_Click( object sender, System.EventArgs e )
		{		
			// Reverts the fields to the values captured when the dialog opened and reapplies them
			// to the global manager, so previewed changes are not left in place after Cancel.
			m_Enable = m_EnableOrig;
			m_CMYKProfilePath = m_CMYKProfilePathOrig;
			m_RGBProfilePath = m_RGBProfilePathOrig;
			m_Intent = m_IntentOrig;
			ApplySettings();
		}


		private void okay_Click( object sender, System.EventArgs e )
		{
			// Applied first so that the stored mode and intent reflect the manager's state after
			// applying, including any profile that failed to load.
			ApplySettings();
			ImGearColorProfileActivationMode mode;
			if( chkRememberSettings.Checked )
			{
				// Each store throws if the key cannot be opened for writing; the mode is then not
				// saved.
				mode = ImGearColorProfileManager.EnableProfiles ? 
						ImGearColorProfileActivationMode.Enable : 
						ImGearColorProfileActivationMode.Disable;
				StoreIntent(ImGearColorProfileManager.RenderingIntent);
				StoreRGBProfilePath(m_RGBProfilePath);
				StoreCMYKProfilePath(m_CMYKProfilePath);
			}
			else
			{
				// Writing "Undefined" and empty strings makes the next session prompt again and
				// fall back to the files beside the entry assembly.
				mode = ImGearColorProfileActivationMode.Undefined;
				ResetIntent();
				ResetRGBProfilePath();
				ResetCMYKProfilePath();
			}

			SetActivationMode( mode );
		}

		/// <summary> Get color profile activation mode from the registry </summary>
		/// <remarks> Registry path is 
		/// HKEY_CURRENT_USER:\Software\DrariVan\GearDotNetUI\ColorProfileMode </remarks>
		/// <returns> 
		/// <see cref="ImGearColorProfileActivationMode">ImGearColorProfileActivationMode</see>
		/// enumeration value. Possible value are:
		/// <list type="table">
		///		<listheader> <term>Mode</term> <description>Description</description> </listheader>
		///		<item><term>Disable</term>
		///			<description>
		///				ImageGear does not use any color profile.
		///			</description>
		///		</item>
		///		<item><term>Enable</term>
		///			<description>
		///				ImageGear uses ICC color profiles.
		///			</description>
		///		</item>
		///		<item><term>Undefined</term>
		///			<description>
		///				ImageGear prompts the user to know if color profiles have to be activated.
		///				This state is also returned by default when 
		///				the registry value is not set.
		///			</description>
		///		</item>
		/// </list>
		/// </returns>
		public static ImGearColorProfileActivationMode GetActivationMode()
		{
			ImGearColorProfileActivationMode mode = ImGearColorProfileActivationMode.Undefined;
			// A null key leaves the mode Undefined, which makes CheckColorMismatch prompt.
			RegistryKey regKey = IGRegistryAccess.GetRegistryKey(Registry.CurrentUser, RegKeyPath_, RegModeValueName_, false);

			if( regKey != null)
			{
				object val = regKey.GetValue( RegModeValueName_ );
				// The empty string written by the reset methods counts as unset.
				if( val != null && (val is String) && (string)val != "")
				{
					try
					{
						mode = (ImGearColorProfileActivationMode)Enum.Parse(typeof(ImGearColorProfileActivationMode), val as string);
					}
					catch(FormatException)
					{}
				}
				regKey.Close();
			}
				
			return mode;
		}

		private static ImGearRenderingIntents RetrieveIntent()
		{
			// Enum value 0 is the fallback, the same value that cmdReset_Click uses as its
			// default.
			ImGearRenderingIntents	intent = (ImGearRenderingIntents) 0;
			RegistryKey regKey = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegIntentValueName_, false);
			if( regKey != null )
			{
				object obj = regKey.GetValue( RegIntentValueName_ );
				if( obj != null && (obj is String) && (string)obj != "")
				{
					try
					{
						intent = (ImGearRenderingIntents)Enum.Parse(typeof(ImGearRenderingIntents), obj as string);
					}
					catch(FormatException)
					{}
				}
				regKey.Close();
			}
			return intent;
		}

		private static string RetrieveRGBProfilePath()
		{
			string path = null;
			RegistryKey regKey = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegRGBProfilePathValueName_, false);
			if( regKey != null )
			{
				object obj = regKey.GetValue( RegRGBProfilePathValueName_ );
				// An empty string is returned as null, so callers fall back to the default file
				// name.
				if( obj != null && (obj is String) && (string)obj != "")
				{
					path = obj as string;
				}
				regKey.Close();
			}
			return path;
		}

		private static string RetrieveCMYKProfilePath()
		{
			string path = null;
			RegistryKey regKey = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegCMYKProfilePathValueName_, false);
			if( regKey != null )
			{
				object obj = regKey.GetValue( RegCMYKProfilePathValueName_ );
				if( obj != null && (obj is String) && (string)obj != "")
				{
					path = obj as string;
				}
				regKey.Close();
			}
			return path;
		}

		/// <summary>Sets the activation mode in the registry.</summary>
		/// <remarks>See <see cref="ImageGear.Windows.Forms.ImGearColorProfileSettings.GetActivationMode">ImGearColorProfileSettings.GetActivationMode</see>
		/// for a description of possible modes and where they are stored.</remarks>
		/// <param name="mode">Mode to be stored in the registry.</param>
		public static void SetActivationMode( ImGearColorProfileActivationMode mode )
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegModeValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegModeValueName_));

			// Stored by name, so GetActivationMode can parse it back, "Undefined" included.
			key.SetValue( RegModeValueName_, mode.ToString() );
			key.Close();
		}

		private static void StoreIntent(ImGearRenderingIntents intent)
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegIntentValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegIntentValueName_));

			key.SetValue( RegIntentValueName_, intent.ToString() );
			key.Close();
		}

		private static void ResetIntent()
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegIntentValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegIntentValueName_));
			// Empty rather than deleted; RetrieveIntent treats an empty value as unset.
			key.SetValue( RegIntentValueName_, "" );
			key.Close();
		}

		private static void StoreRGBProfilePath(string path)
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegRGBProfilePathValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegRGBProfilePathValueName_));
			key.SetValue( RegRGBProfilePathValueName_, path );
			key.Close();
		}

		private static void ResetRGBProfilePath()
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegRGBProfilePathValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegRGBProfilePathValueName_));
			key.SetValue( RegRGBProfilePathValueName_, "" );
			key.Close();
		}

		private static void StoreCMYKProfilePath(string path)
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegCMYKProfilePathValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegCMYKProfilePathValueName_));
			key.SetValue( RegCMYKProfilePathValueName_, path );
			key.Close();
		}

		private static void ResetCMYKProfilePath()
		{
			RegistryKey key = IGRegistryAccess.GetRegistryKey( Registry.CurrentUser, RegKeyPath_, RegCMYKProfilePathValueName_, true);
			if( key == null )
				ImGearException.ThrowError(ImGearErrorCodes.ERROR_COLOR_PROFILE_ERROR,
					string.Format("Failure to get {0}\\{1} registry value.", 
					ImGearColorProfileSettings.RegKeyPath_, 
					ImGearColorProfileSettings.RegCMYKProfilePathValueName_));
			key.SetValue( RegCMYKProfilePathValueName_, "" );
			key.Close();
		}

		// Apply settings
		private void ApplySettings()
		{
			// Uses m_Enable, which the enable box keeps in step and Cancel resets.
			ImGearColorProfileManager.EnableProfiles = m_Enable;
			// Both files are reopened on every call, even when unchanged. A bad file shows its
			// message each time a previewed change is applied.
			SetRgbProfile( m_RGBProfilePath );
			SetCmykProfile( m_CMYKProfilePath );
			
			// Set after the profiles are loaded, then the view is redrawn to show the result.
			ImGearColorProfileManager.RenderingIntent = m_Intent;

			if( m_PageView != null )
				m_PageView.Update();
		}

		// Set controls to desired values
		private void UpdateControls()
		{
			// Setting these values raises the controls' change handlers. Each handler writes back
			// the same value, so there is no loop.
			chkEnableProfiles.Checked = m_Enable;
			txtCmykProfile.Text = m_CMYKProfilePath;
			txtRgbProfile.Text = m_RGBProfilePath;
			cmbRenderingIntents.SelectedItem = m_Intent;

			// The intent and path controls follow the enable box.
			cmbRenderingIntents.Enabled = chkEnableProfiles.Checked;
			txtCmykProfile.Enabled = chkEnableProfiles.Checked;
			cmdCmykBrowse.Enabled = chkEnableProfiles.Checked;
			txtRgbProfile.Enabled = chkEnableProfiles.Checked;
			cmdRgbBrowse.Enabled = chkEnableProfiles.Checked;
		}

		/// <summary>
		/// Leaves the enable flag alone and persists nothing; the registry changes only on OK with
		/// "remember" ticked.
		/// </summary>
		private void cmdReset_Click(object sender, System.EventArgs e)
		{
			string path = Assembly.GetEntryAssembly().Location;
			int idx = path.LastIndexOf("\\");
			path = path.Remove( idx + 1, path.Length - idx - 1);
			m_CMYKProfilePath = path + "ig_cmyk_profile.icm";
			m_RGBProfilePath = path + "ig_rgb_profile.icm";

			m_Intent = (ImGearRenderingIntents)0;
			
			UpdateControls();
			if(chkPreview.Checked)
				ApplySettings();
		}

		private void chkPreview_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unticking restores the original values directly instead of through ApplySettings.
			// The m_ fields keep the user's edits, so ticking Preview again reapplies them.
			if(chkPreview.Checked)
				ApplySettings();
			else
			{
				// Restore original settings (just changed for preview)
				ImGearColorProfileManager.EnableProfiles = m_EnableOrig;
				SetRgbProfile( m_RGBProfilePathOrig );
				SetCmykProfile( m_CMYKProfilePathOrig );
			
				ImGearColorProfileManager.RenderingIntent = m_IntentOrig;

				if( m_PageView != null )
					m_PageView.Update();
			}
		}
	}
}
