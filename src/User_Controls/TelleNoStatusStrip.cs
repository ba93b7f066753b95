/*
 * A WinForms user control that wraps one docked StatusStrip and keeps its labels in step with a
 * few backing fields. Each public setter stores its value, rewrites the matching label text and
 * picks a back color. It grays the label when the value is empty or a sentinel ("None",
 * "NotSelected"). The Reset methods restore those sentinels through the same setters, and the
 * progress helpers keep the bar and its percent label together. GetStatusRequest is an event
 * payload carrying a port name and a model key.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalriZo.User_Controls
{
    /// <summary>
    /// Event payload used to request a STATUS refresh from a specific port/model.
    /// </summary>
    public sealed class GetStatusRequest : EventArgs
    {
        public string PortName { get; private set; }
        public string ModelKey { get; private set; }

        /// <summary>
        /// Both properties are set only here, so a request keeps the port and model it was created
        /// with.
        /// </summary>
        public GetStatusRequest(string portName, string modelKey)
        {
            PortName = portName;
            ModelKey = modelKey;
        }
    }

    /// <summary>
    /// Status bar showing interface, data state, map file, model and a progress bar.
    /// </summary>
    public class TelleNoStatusStrip : System.Windows.Forms.UserControl
    {
        private IContainer components;

        private string _statusInterface = string.Empty;
        private string _statusMapFile = string.Empty;
        private string _modelName = string.Empty;
        private bool _dirtyData = false;
        /// <summary>
        /// Both visibility flags default to true, so the map file and interface labels show unless
        /// a caller turns them off.
        /// </summary>
        private bool _statusMapEnabled = true;
        private bool _statusInterfaceEnabled = true;

        public TelleNoStatusStrip()
        {
            if (DesignMode)
                return;

            // Every setter and the Load handler touch the label fields, so they rely on
            // InitializeComponent having run first.
            InitializeComponent();
            this.Load += TelleNoStatusStrip_Load;
        }

        private void TelleNoStatusStrip_Load(object sender, EventArgs e)
        {
            if (ShowStatusMapFile)
                mapFileToolStripStatusLabel.Visible = true;
            else
                mapFileToolStripStatusLabel.Visible = false;
        }

        // -------- Public API --------
        public string StatusInterface
        {
            get { return _statusInterface; }
            set
            {
                _statusInterface = value;
                interfaceStripStatusLabel.Text = "Interface : " + _statusInterface;

                // IsNullOrEmpty short-circuits before Equals, so null never reaches it. "COM3"
                // gives the text "Interface : COM3" on ButtonHighlight, while "None" or an empty
                // value gives a ControlDark label.
                if (string.IsNullOrEmpty(_statusInterface) ||
                    _statusInterface.Equals("None"))
                    interfaceStripStatusLabel.BackColor = SystemColors.ControlDark;
                else
                    interfaceStripStatusLabel.BackColor = SystemColors.ButtonHighlight;
            }
        }

        public string StatusMapFile
        {
            get { return _statusMapFile; }
            set
            {
                _statusMapFile = value;
                mapFileToolStripStatusLabel.Text = "Map File : " + _statusMapFile;

                if (string.IsNullOrEmpty(_statusMapFile) || _statusMapFile.Equals("None"))
                    mapFileToolStripStatusLabel.BackColor = SystemColors.ControlDark;
                else
                    mapFileToolStripStatusLabel.BackColor = SystemColors.ButtonHighlight;
            }
        }

        public string ModelName
        {
            get { return _modelName; }
            set
            {
                _modelName = value;
                modelToolStripStatusLabel.Text = "Model : " + _modelName;

                // NotSelected is the sentinel written by ResetModelNameLabel, and the comparison
                // is exact and case-sensitive.
                if (string.IsNullOrEmpty(_modelName) || _modelName.Equals("NotSelected"))
                    modelToolStripStatusLabel.BackColor = SystemColors.ControlDark;
                else
                    modelToolStripStatusLabel.BackColor = SystemColors.ButtonHighlight;
            }
        }

        public bool DirtyData
        {
            get { return _dirtyData; }
            set
            {
                _dirtyData = value;
                if (_dirtyData)
                {
                    dirtyToolStripStatusLabel.Text = "Data State: Dirty";
                    dirtyToolStripStatusLabel.BackColor = SystemColors.Highlight;
                }
                else
                {
                    dirtyToolStripStatusLabel.Text = "Data State : Clean";
                    dirtyToolStripStatusLabel.BackColor = SystemColors.ButtonHighlight;
                }
            }
        }

        public bool ShowStatusMapFile
        {
            get { return _statusMapEnabled; }
            set
            {
                _statusMapEnabled = value;
                if (!_statusMapEnabled)
                    mapFileToolStripStatusLabel.Visible = false;
                else
                    mapFileToolStripStatusLabel.Visible = true;
            }
        }

        public bool ShowStatusInterface
        {
            get { return _statusInterfaceEnabled; }
            set
            {
                _statusInterfaceEnabled = value;
                if (!_statusInterfaceEnabled)
                    interfaceStripStatusLabel.Visible = false;
                else
                    interfaceStripStatusLabel.Visible = true;
            }
        }

        public void ResetInterfaceStatusLabel()
        {
            // Resetting the interface also clears the progress bar and its percent label.
            StatusInterface = "None";
            UpdateProgress(0);
        }

        public void ResetMapFileStatusLabel()
        {
            StatusMapFile = "None";
        }

        public void ResetModelNameLabel()
        {
            ModelName = "NotSelected";
        }

        public void ResetDirtyData()
        {
            DirtyData = false;
        }

        public bool IsActiveCommSelected()
        {
            // This is a substring test, unlike the exact Equals in the StatusInterface setter, so
            // any interface text containing "None" anywhere counts as no active connection.
            return !(_statusInterface.Contains("None"));
        }

        /// <summary>
        /// Progress update helper: sets a value within the progress bar's range.
        /// </summary>
        public void UpdateProgress(int value)
        {
            // Bounds are inclusive. The percent label shows the raw value, not a share of Maximum:
            // with Maximum 200 and value 50 the bar is a quarter full, but the label reads "50%".
            if (value < toolStripProgressBar.Minimum || value > toolStripProgressBar.Maximum)
                throw new ArgumentOutOfRangeException("value", "Value must be within the progress bar's range.");

            toolStripProgressBar.Value = value;
            progressStripStatusLabel.Text = string.Format("{0}%", value);
        }

        /// <summary>
        /// Set the maximum range of the progress bar.
        /// </summary>
        public void ResetProgressBar(int value)
        {
            // Changing Maximum first lets the ProgressBar clamp its current Value to the new
            // range. UpdateProgress(0) then clears the bar and label, and throws if 0 lies outside
            // the resulting range.
            toolStripProgressBar.Maximum = value;
            UpdateProgress(0);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit Dispose, not on the
            // finalizer path.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private System.Windows.Forms.StatusStrip StatusStrip;
        private System.Windows.Forms.ToolStripStatusLabel interfaceStripStatusLabel;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton;
        private System.Windows.Forms.ToolStripStatusLabel dirtyToolStripStatusLabel;
        private System.Windows.Forms.ToolStripStatusLabel mapFileToolStripStatusLabel;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton1;
        private System.Windows.Forms.ToolStripSplitButton toolStripSplitButton2;
        private System.Windows.Forms.ToolStripStatusLabel modelToolStripStatusLabel;
        /// <summary>
        /// Public so callers can reach the bar directly; setting its Value that way skips
        /// UpdateProgress and leaves the percent label unchanged.
        /// </summary>
        public System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel progressStripStatusLabel;

        /// <summary>
        /// Items appear left to right in AddRange order. The three button images are read from this
        /// type's resources by keys named after the buttons, so renaming a button needs a matching
        /// resource key.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelleNoStatusStrip));
            this.StatusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.interfaceStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.dirtyToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripSplitButton1 = new System.Windows.Forms.ToolStripSplitButton();
            this.mapFileToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripSplitButton2 = new System.Windows.Forms.ToolStripSplitButton();
            this.modelToolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.progressStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // StatusStrip
            // 
            this.StatusStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.StatusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.StatusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.progressStripStatusLabel,
            this.interfaceStripStatusLabel,
            this.toolStripDropDownButton,
            this.dirtyToolStripStatusLabel,
            this.toolStripSplitButton1,
            this.mapFileToolStripStatusLabel,
            this.toolStripSplitButton2,
            this.modelToolStripStatusLabel});
            this.StatusStrip.Location = new System.Drawing.Point(0, 0);
            this.StatusStrip.Name = "StatusStrip";
            this.StatusStrip.Size = new System.Drawing.Size(679, 57);
            this.StatusStrip.TabIndex = 0;
            this.StatusStrip.Text = "statusStrip";
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.BackColor = System.Drawing.SystemColors.ControlDark;
            this.toolStripProgressBar.ForeColor = System.Drawing.Color.Yellow;
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(120, 51);
            // 
            // interfaceStripStatusLabel
            // 
            this.interfaceStripStatusLabel.Name = "interfaceStripStatusLabel";
            this.interfaceStripStatusLabel.Size = new System.Drawing.Size(112, 52);
            this.interfaceStripStatusLabel.Text = "Employed Interface:";
            // 
            // toolStripDropDownButton
            // 
            this.toolStripDropDownButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripDropDownButton.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDropDownButton.Image")));
            this.toolStripDropDownButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton.Name = "toolStripDropDownButton";
            this.toolStripDropDownButton.Size = new System.Drawing.Size(33, 55);
            this.toolStripDropDownButton.Text = "toolStripDropDownButton";
            // 
            // dirtyToolStripStatusLabel
            // 
            this.dirtyToolStripStatusLabel.Name = "dirtyToolStripStatusLabel";
            this.dirtyToolStripStatusLabel.Size = new System.Drawing.Size(69, 52);
            this.dirtyToolStripStatusLabel.Text = "Data Status:";
            // 
            // toolStripSplitButton1
            // 
            this.toolStripSplitButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton1.Image")));
            this.toolStripSplitButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton1.Name = "toolStripSplitButton1";
            this.toolStripSplitButton1.Size = new System.Drawing.Size(36, 55);
            this.toolStripSplitButton1.Text = "toolStripSplitButton1";
            // 
            // mapFileToolStripStatusLabel
            // 
            this.mapFileToolStripStatusLabel.Name = "mapFileToolStripStatusLabel";
            this.mapFileToolStripStatusLabel.Size = new System.Drawing.Size(97, 52);
            this.mapFileToolStripStatusLabel.Text = "Loaded Map File:";
            // 
            // toolStripSplitButton2
            // 
            this.toolStripSplitButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripSplitButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripSplitButton2.Image")));
            this.toolStripSplitButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripSplitButton2.Name = "toolStripSplitButton2";
            this.toolStripSplitButton2.Size = new System.Drawing.Size(36, 55);
            this.toolStripSplitButton2.Text = "toolStripSplitButton2";
            // 
            // modelToolStripStatusLabel
            // 
            this.modelToolStripStatusLabel.Name = "modelToolStripStatusLabel";
            this.modelToolStripStatusLabel.Size = new System.Drawing.Size(147, 52);
            this.modelToolStripStatusLabel.Text = "modelToolStripStatusLabel";
            // 
            // progressStripStatusLabel
            // 
            this.progressStripStatusLabel.Name = "progressStripStatusLabel";
            this.progressStripStatusLabel.Size = new System.Drawing.Size(23, 52);
            this.progressStripStatusLabel.Text = "0%";
            // 
            // TelleNoStatusStrip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.StatusStrip);
            this.Name = "TelleNoStatusStrip";
            this.Size = new System.Drawing.Size(679, 57);
            this.StatusStrip.ResumeLayout(false);
            this.StatusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
