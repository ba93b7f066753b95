/*
 * Lets the user pick a printer model from radio buttons, with the choices narrowed by the
 * communication interface held in MainForm.ComMenuItmChk. On load it checks the button whose text
 * matches MainForm.Model, then enables or disables buttons for that interface, and clears a
 * pre-selection the interface disabled. Every model button shares one CheckedChanged handler that
 * copies the checked button's text into modelName. OK writes modelName back to MainForm.Model and
 * closes the dialog, while Cancel closes it and leaves MainForm.Model as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DalriZo
{
    /// <summary>
    /// Model Selection form which provides the printer model from the list and the pre-defined list is 
    /// based on printer interface
    /// </summary>
    public class ModelSelect : Form
    {
        /// <summary>
        /// Owns timer1, which is created with this container, so Dispose releases the timer through
        /// it.
        /// </summary>
        private IContainer components;
        private RadioButton EdgeRadioButton;
        private RadioButton M950RadioButton;
        private RadioButton BohaRadioButton;
        private RadioButton M9000V1RadioButton;
        /// <summary>
        /// The pre-selection search in the load handler looks only at this box's direct children.
        /// All model buttons share this container, so checking one unchecks the others, even when
        /// Checked is set from code.
        /// </summary>
        private GroupBox ModelGroupBox;
        private RadioButton E880RadioButton;
        private RadioButton Tr80RadioButton;
        private RadioButton XlRadioButton;
        private RadioButton BohaCntrlRadioButton;
        private Timer timer1;
        private Button OkButton;
        private RadioButton UltraRadioButton;
        private RadioButton M9000V2RadioButton;
        private RadioButton E8850RadioButton;
        private RadioButton EdgePlusRadioButton;
        /// <summary>
        /// Only the LPTx case changes this button's Enabled state; the other interfaces leave it as
        /// it was built.
        /// </summary>
        private RadioButton UsbpdRadioButton;
        private Label ControlBoardsLabel;
        private Button CancelBtn;
        private RadioButton M9000V3RadioButton;
        private Label InterfaceLabel;
        private Label InterfaceCaptionLabel;

        /// <summary>
        /// Declaration of variable used for storing model name
        /// </summary>
        private String modelName = String.Empty;

        /// <summary>
        /// Declaration of method for constructing new instance of Model select form
        /// </summary>
        public ModelSelect()
        {
            // Builds the controls and hooks every model button to the shared CheckedChanged
            // handler; the Load handler, which reads MainForm, runs after this.
            InitializeComponent();
        }

        /// <summary>
        /// This method records the user input on the selected radio button
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">Event even data</param>
        private void ModelRadioButton_CheckedChanged(Object sender, EventArgs e)
        {
            //If the user has checked a radio button record the model name
            if ((sender is RadioButton rBtn) && (rBtn.Checked))
            {
                // A change of selection raises CheckedChanged on both buttons, and only the newly
                // checked one passes the test. For example, moving from Edge to TR80 leaves
                // modelName as "TR80", because the event for Edge is ignored.
                modelName = rBtn.Text;
            }
        }

        /// <summary>
        /// Model select form event handling loader method which would be called everytime the form is being loaded
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event even data</param>
        private void ModelSelect_Load(Object sender, EventArgs e)
        {
            BringToFront();

            //Check the model name received from previous form (printer selection) in the Model type group box
            RadioButton modelButton = ModelGroupBox.Controls.OfType<RadioButton>().FirstOrDefault(rb =>
            rb.Text.Equals(MainForm.Model, StringComparison.OrdinalIgnoreCase));

            if (modelButton != null)
            {
                // Setting Checked raises CheckedChanged, which copies the previous model into
                // modelName. Pressing OK without touching the list then writes back the same
                // model. The match is on the displayed text, ignoring case. If nothing matches, or
                // the interface below disables the match, modelName stays empty and OK clears
                // MainForm.Model.
                modelButton.Checked = true;
            }

            //Enable and disable the Model type group box based on interface name and predefined list
            //for that interface
            switch(MainForm.ComMenuItmChk)
            {
                // The enable states below are set after the pre-selection; a pre-selected button
                // they disable is cleared after the switch.
                case MainForm.Comm.Network:
                    // Network allows only BOHA! WS and the two M9000 V1/V2 buttons among those set
                    // here; M9000 V3 and USBPD are not touched. An interface value matching no
                    // case leaves every button enabled as built.
                    EdgeRadioButton.Enabled = false;
                    EdgePlusRadioButton.Enabled= false;
                    M950RadioButton.Enabled = false;
                    BohaRadioButton.Enabled = true;
                    M9000V1RadioButton.Enabled = true;
                    M9000V2RadioButton.Enabled = true;
                    E880RadioButton.Enabled = false;
                    E8850RadioButton.Enabled = false;
                    Tr80RadioButton.Enabled = false;
                    UltraRadioButton.Enabled = false;
                    BohaCntrlRadioButton.Enabled = false;
                    XlRadioButton.Enabled = false;
                    // On Network BOHA! WS replaces a carried-in model that the network does not
                    // allow, or none. It also updates modelName through CheckedChanged.
                    if (modelButton == null || !modelButton.Enabled)
                        BohaRadioButton.Checked = true;
                    break;

                // USB enables every button it sets except BOHA! WS; M9000 V3 and USBPD keep their
                // current state.
                case MainForm.Comm.USB:
                    EdgeRadioButton.Enabled = true;
                    EdgePlusRadioButton.Enabled = true;
                    M950RadioButton.Enabled = true;
                    BohaRadioButton.Enabled = false;
                    M9000V1RadioButton.Enabled = true;
                    M9000V2RadioButton.Enabled = true;
                    E880RadioButton.Enabled = true;
                    E8850RadioButton.Enabled = true;
                    Tr80RadioButton.Enabled = true;
                    UltraRadioButton.Enabled = true;
                    BohaCntrlRadioButton.Enabled = true;
                    XlRadioButton.Enabled = true;
                    break;

                // Serial adds M9000 V3 but disables Ultra, both BOHA! buttons and XL Docking;
                // USBPD is not touched.
                case MainForm.Comm.Serial:
                    EdgeRadioButton.Enabled = true;
                    EdgePlusRadioButton.Enabled = true;
                    M950RadioButton.Enabled = true;
                    BohaRadioButton.Enabled = false;
                    M9000V1RadioButton.Enabled = true;
                    M9000V2RadioButton.Enabled = true;
                    M9000V3RadioButton.Enabled = true;
                    E880RadioButton.Enabled = true;
                    E8850RadioButton.Enabled = true;
                    Tr80RadioButton.Enabled = true;
                    UltraRadioButton.Enabled = false;
                    BohaCntrlRadioButton.Enabled = false;
                    XlRadioButton.Enabled = false;
                    break;

                // LPTx is the only case that sets all fourteen buttons, and it allows just the
                // Edge, Edge+, M950, M9000 V1, E880, E8850 and TR80 models.
                case MainForm.Comm.LPTx:
                    EdgeRadioButton.Enabled = true;
                    EdgePlusRadioButton.Enabled = true;
                    M950RadioButton.Enabled = true;
                    BohaRadioButton.Enabled = false;
                    M9000V1RadioButton.Enabled = true;
                    M9000V2RadioButton.Enabled = false;
                    M9000V3RadioButton.Enabled = false;
                    E880RadioButton.Enabled = true;
                    E8850RadioButton.Enabled = true;
                    Tr80RadioButton.Enabled = true;
                    UltraRadioButton.Enabled = false;
                    BohaCntrlRadioButton.Enabled = false;
                    XlRadioButton.Enabled = false;
                    UsbpdRadioButton.Enabled = false;
                    break;
            }

            // A carried-in model that this interface disables is not kept.
            if (modelButton != null && modelButton.Checked && !modelButton.Enabled)
            {
                // Unchecking raises CheckedChanged, but the handler ignores unchecked buttons, so
                // modelName has to be emptied by hand on the next line. For example, with Model
                // "Ultra" on Serial, the pre-check sets modelName to "Ultra" and Serial disables
                // Ultra, so this block clears it and OK would store an empty model.
                modelButton.Checked = false;
                modelName = String.Empty;
            }

            //Display the interface name
            InterfaceLabel.Text = $"{MainForm.ComMenuItmChk}"; 
        }

        /// <summary>
        /// Event handling method which would be called when user click the model select OK button
        /// </summary>
        /// <param name="sender">Object sctructure which is used to pass the sender information</param>
        /// <param name="e">EventArgs Class used to pass the event data to the event handler</param>
        private void ModelOkButton_Click(Object sender, EventArgs e)
        {
            //Assign the user selected model in the model static variable in the MainForm
            MainForm.Model = modelName;

            // On a modal form, setting DialogResult closes it and ShowDialog returns OK.
            // MainForm.Model is assigned first, so the caller reads the new value when ShowDialog
            // returns.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Event handling method which would be called when user click the model select cancel button.
        /// This method closes the dialog without changing the model
        /// </summary>
        /// <param name="sender">Object sctructure which is used to pass the sender information</param>
        /// <param name="e">EventArgs Class used to pass the event data to the event handler</param>
        private void CancelButton_Click(Object sender, EventArgs e)
        {
            // CancelBtn already has DialogResult.Cancel from the designer, so the click closes the
            // dialog either way. modelName is discarded and MainForm.Model keeps its previous
            // value.
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is null only if InitializeComponent never ran; otherwise disposing it
            // also disposes timer1.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and layout of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.EdgeRadioButton = new RadioButton();
            this.M950RadioButton = new RadioButton();
            this.BohaRadioButton = new RadioButton();
            this.M9000V1RadioButton = new RadioButton();
            this.ModelGroupBox = new GroupBox();
            this.M9000V3RadioButton = new RadioButton();
            this.UsbpdRadioButton = new RadioButton();
            this.EdgePlusRadioButton = new RadioButton();
            this.E8850RadioButton = new RadioButton();
            this.M9000V2RadioButton = new RadioButton();
            this.UltraRadioButton = new RadioButton();
            this.ControlBoardsLabel = new Label();
            this.XlRadioButton = new RadioButton();
            this.E880RadioButton = new RadioButton();
            this.BohaCntrlRadioButton = new RadioButton();
            this.Tr80RadioButton = new RadioButton();
            this.timer1 = new Timer(this.components);
            this.OkButton = new Button();
            this.CancelBtn = new Button();
            this.InterfaceLabel = new Label();
            this.InterfaceCaptionLabel = new Label();
            this.ModelGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // EdgeRadioButton
            // 
            this.EdgeRadioButton.AutoSize = true;
            this.EdgeRadioButton.Location = new Point(32, 28);
            this.EdgeRadioButton.Name = "EdgeRadioButton";
            this.EdgeRadioButton.Size = new Size(50, 17);
            this.EdgeRadioButton.TabIndex = 0;
            this.EdgeRadioButton.TabStop = true;
            this.EdgeRadioButton.Text = "Edge";
            this.EdgeRadioButton.UseVisualStyleBackColor = true;
            this.EdgeRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // M950RadioButton
            // 
            this.M950RadioButton.AutoSize = true;
            this.M950RadioButton.Location = new Point(32, 72);
            this.M950RadioButton.Name = "M950RadioButton";
            this.M950RadioButton.Size = new Size(52, 17);
            this.M950RadioButton.TabIndex = 1;
            this.M950RadioButton.TabStop = true;
            this.M950RadioButton.Text = "M950";
            this.M950RadioButton.UseVisualStyleBackColor = true;
            this.M950RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // BohaRadioButton
            // 
            this.BohaRadioButton.AutoSize = true;
            this.BohaRadioButton.Location = new Point(32, 94);
            this.BohaRadioButton.Name = "BohaRadioButton";
            this.BohaRadioButton.Size = new Size(79, 17);
            this.BohaRadioButton.TabIndex = 3;
            this.BohaRadioButton.TabStop = true;
            this.BohaRadioButton.Text = "BOHA! WS";
            this.BohaRadioButton.UseVisualStyleBackColor = true;
            this.BohaRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // M9000V1RadioButton
            // 
            this.M9000V1RadioButton.AutoSize = true;
            this.M9000V1RadioButton.Location = new Point(32, 116);
            this.M9000V1RadioButton.Name = "M9000V1RadioButton";
            this.M9000V1RadioButton.Size = new Size(74, 17);
            this.M9000V1RadioButton.TabIndex = 2;
            this.M9000V1RadioButton.TabStop = true;
            this.M9000V1RadioButton.Text = "M9000 V1";
            this.M9000V1RadioButton.UseVisualStyleBackColor = true;
            this.M9000V1RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // ModelGroupBox
            // 
            this.ModelGroupBox.Controls.Add(this.M9000V3RadioButton);
            this.ModelGroupBox.Controls.Add(this.UsbpdRadioButton);
            this.ModelGroupBox.Controls.Add(this.EdgePlusRadioButton);
            this.ModelGroupBox.Controls.Add(this.E8850RadioButton);
            this.ModelGroupBox.Controls.Add(this.M9000V2RadioButton);
            this.ModelGroupBox.Controls.Add(this.UltraRadioButton);
            this.ModelGroupBox.Controls.Add(this.ControlBoardsLabel);
            this.ModelGroupBox.Controls.Add(this.XlRadioButton);
            this.ModelGroupBox.Controls.Add(this.E880RadioButton);
            this.ModelGroupBox.Controls.Add(this.BohaCntrlRadioButton);
            this.ModelGroupBox.Controls.Add(this.Tr80RadioButton);
            this.ModelGroupBox.Controls.Add(this.EdgeRadioButton);
            this.ModelGroupBox.Controls.Add(this.BohaRadioButton);
            this.ModelGroupBox.Controls.Add(this.M950RadioButton);
            this.ModelGroupBox.Controls.Add(this.M9000V1RadioButton);
            this.ModelGroupBox.Location = new Point(12, 48);
            this.ModelGroupBox.Name = "ModelGroupBox";
            this.ModelGroupBox.Size = new Size(332, 280);
            this.ModelGroupBox.TabIndex = 5;
            this.ModelGroupBox.TabStop = false;
            this.ModelGroupBox.Text = "Printers";
            // 
            // M9000V3RadioButton
            // 
            this.M9000V3RadioButton.AutoSize = true;
            this.M9000V3RadioButton.Location = new Point(32, 162);
            this.M9000V3RadioButton.Margin = new Padding(2);
            this.M9000V3RadioButton.Name = "M9000V3RadioButton";
            this.M9000V3RadioButton.Size = new Size(74, 17);
            this.M9000V3RadioButton.TabIndex = 12;
            this.M9000V3RadioButton.TabStop = true;
            this.M9000V3RadioButton.Text = "M9000 V3";
            this.M9000V3RadioButton.UseVisualStyleBackColor = true;
            this.M9000V3RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // UsbpdRadioButton
            // 
            this.UsbpdRadioButton.AutoSize = true;
            this.UsbpdRadioButton.Location = new Point(169, 96);
            this.UsbpdRadioButton.Name = "UsbpdRadioButton";
            this.UsbpdRadioButton.Size = new Size(62, 17);
            this.UsbpdRadioButton.TabIndex = 11;
            this.UsbpdRadioButton.TabStop = true;
            this.UsbpdRadioButton.Text = "USBPD";
            this.UsbpdRadioButton.UseVisualStyleBackColor = true;
            this.UsbpdRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // EdgePlusRadioButton
            // 
            this.EdgePlusRadioButton.AutoSize = true;
            this.EdgePlusRadioButton.Location = new Point(32, 50);
            this.EdgePlusRadioButton.Name = "EdgePlusRadioButton";
            this.EdgePlusRadioButton.Size = new Size(56, 17);
            this.EdgePlusRadioButton.TabIndex = 10;
            this.EdgePlusRadioButton.TabStop = true;
            this.EdgePlusRadioButton.Text = "Edge+";
            this.EdgePlusRadioButton.UseVisualStyleBackColor = true;
            this.EdgePlusRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // E8850RadioButton
            // 
            this.E8850RadioButton.AutoSize = true;
            this.E8850RadioButton.Location = new Point(32, 205);
            this.E8850RadioButton.Margin = new Padding(2);
            this.E8850RadioButton.Name = "E8850RadioButton";
            this.E8850RadioButton.Size = new Size(56, 17);
            this.E8850RadioButton.TabIndex = 9;
            this.E8850RadioButton.TabStop = true;
            this.E8850RadioButton.Text = "E8850";
            this.E8850RadioButton.UseVisualStyleBackColor = true;
            this.E8850RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // M9000V2RadioButton
            // 
            this.M9000V2RadioButton.AutoSize = true;
            this.M9000V2RadioButton.Location = new Point(32, 138);
            this.M9000V2RadioButton.Margin = new Padding(2);
            this.M9000V2RadioButton.Name = "M9000V2RadioButton";
            this.M9000V2RadioButton.Size = new Size(74, 17);
            this.M9000V2RadioButton.TabIndex = 8;
            this.M9000V2RadioButton.TabStop = true;
            this.M9000V2RadioButton.Text = "M9000 V2";
            this.M9000V2RadioButton.UseVisualStyleBackColor = true;
            this.M9000V2RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // UltraRadioButton
            // 
            this.UltraRadioButton.AutoSize = true;
            this.UltraRadioButton.Location = new Point(32, 249);
            this.UltraRadioButton.Margin = new Padding(2);
            this.UltraRadioButton.Name = "UltraRadioButton";
            this.UltraRadioButton.Size = new Size(47, 17);
            this.UltraRadioButton.TabIndex = 7;
            this.UltraRadioButton.TabStop = true;
            this.UltraRadioButton.Text = "Ultra";
            this.UltraRadioButton.UseVisualStyleBackColor = true;
            this.UltraRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // ControlBoardsLabel
            // 
            this.ControlBoardsLabel.AutoSize = true;
            this.ControlBoardsLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ControlBoardsLabel.Location = new Point(164, 28);
            this.ControlBoardsLabel.Name = "ControlBoardsLabel";
            this.ControlBoardsLabel.Size = new Size(143, 13);
            this.ControlBoardsLabel.TabIndex = 6;
            this.ControlBoardsLabel.Text = "Control/Docking Boards";
            // 
            // XlRadioButton
            // 
            this.XlRadioButton.AutoSize = true;
            this.XlRadioButton.Location = new Point(169, 74);
            this.XlRadioButton.Name = "XlRadioButton";
            this.XlRadioButton.Size = new Size(81, 17);
            this.XlRadioButton.TabIndex = 4;
            this.XlRadioButton.TabStop = true;
            this.XlRadioButton.Text = "XL Docking";
            this.XlRadioButton.UseVisualStyleBackColor = true;
            this.XlRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // E880RadioButton
            // 
            this.E880RadioButton.AutoSize = true;
            this.E880RadioButton.Location = new Point(32, 183);
            this.E880RadioButton.Name = "E880RadioButton";
            this.E880RadioButton.Size = new Size(50, 17);
            this.E880RadioButton.TabIndex = 5;
            this.E880RadioButton.TabStop = true;
            this.E880RadioButton.Text = "E880";
            this.E880RadioButton.UseVisualStyleBackColor = true;
            this.E880RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // BohaCntrlRadioButton
            // 
            this.BohaCntrlRadioButton.AutoSize = true;
            this.BohaCntrlRadioButton.Location = new Point(169, 52);
            this.BohaCntrlRadioButton.Name = "BohaCntrlRadioButton";
            this.BohaCntrlRadioButton.Size = new Size(98, 17);
            this.BohaCntrlRadioButton.TabIndex = 3;
            this.BohaCntrlRadioButton.TabStop = true;
            this.BohaCntrlRadioButton.Text = "BOHA! WS_T2";
            this.BohaCntrlRadioButton.UseVisualStyleBackColor = true;
            this.BohaCntrlRadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // Tr80RadioButton
            // 
            this.Tr80RadioButton.AutoSize = true;
            this.Tr80RadioButton.Location = new Point(32, 227);
            this.Tr80RadioButton.Name = "Tr80RadioButton";
            this.Tr80RadioButton.Size = new Size(52, 17);
            this.Tr80RadioButton.TabIndex = 4;
            this.Tr80RadioButton.TabStop = true;
            this.Tr80RadioButton.Text = "TR80";
            this.Tr80RadioButton.UseVisualStyleBackColor = true;
            this.Tr80RadioButton.CheckedChanged += new EventHandler(this.ModelRadioButton_CheckedChanged);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            // 
            // OkButton
            // 
            this.OkButton.Location = new Point(364, 285);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new Size(88, 32);
            this.OkButton.TabIndex = 6;
            this.OkButton.Text = "OK";
            this.OkButton.UseVisualStyleBackColor = true;
            this.OkButton.Click += new EventHandler(this.ModelOkButton_Click);
            // 
            // CancelBtn
            // 
            this.CancelBtn.DialogResult = DialogResult.Cancel;
            this.CancelBtn.Location = new Point(364, 241);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.Size = new Size(88, 32);
            this.CancelBtn.TabIndex = 7;
            this.CancelBtn.Text = "CANCEL";
            this.CancelBtn.UseVisualStyleBackColor = true;
            this.CancelBtn.Click += new EventHandler(this.CancelButton_Click);
            // 
            // InterfaceLabel
            // 
            this.InterfaceLabel.AutoSize = true;
            this.InterfaceLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.InterfaceLabel.Location = new Point(130, 21);
            this.InterfaceLabel.Name = "InterfaceLabel";
            this.InterfaceLabel.Size = new Size(94, 13);
            this.InterfaceLabel.TabIndex = 8;
            this.InterfaceLabel.Text = "Interface Name";
            // 
            // InterfaceCaptionLabel
            // 
            this.InterfaceCaptionLabel.AutoSize = true;
            this.InterfaceCaptionLabel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.InterfaceCaptionLabel.Location = new Point(23, 21);
            this.InterfaceCaptionLabel.Name = "InterfaceCaptionLabel";
            this.InterfaceCaptionLabel.Size = new Size(100, 13);
            this.InterfaceCaptionLabel.TabIndex = 9;
            this.InterfaceCaptionLabel.Text = "Selected Interface :";
            // 
            // ModelSelect
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(480, 346);
            this.ControlBox = false;
            this.Controls.Add(this.InterfaceCaptionLabel);
            this.Controls.Add(this.InterfaceLabel);
            this.Controls.Add(this.CancelBtn);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.ModelGroupBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModelSelect";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select Printer model";
            this.Load += new EventHandler(this.ModelSelect_Load);
            this.ModelGroupBox.ResumeLayout(false);
            this.ModelGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
