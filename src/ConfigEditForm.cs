/*
 * Lets a user edit settings one group at a time; the list shows one entry per row of
 * ConfigGroupNValues. Double-clicking an entry passes the shown values to UpdateChangedValues,
 * clears the old value controls, and draws a label plus a textbox or combobox for each setting
 * name in that row. The control kind and read-only state come from the opt table and the shown
 * text from GetCurrentVal. A control appears only when both the opt and map tables name the
 * setting. Save & Exit runs UpdateChangedValues again and stores this form's map table into
 * MainForm.ParsedMapTable, while Exit just closes.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using DalriZo.Utilities;

namespace DalriZo
{
    public class ConfigEditForm : Form
    {
        public ConfigEditForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each field holds what MainForm's static members gave at construction; assigning new
        /// tables to MainForm afterwards does not change them.
        /// </summary>
        public string[][] ParsedMapTable = MainForm.ParsedMapTable;
        private readonly string[][] ParsedOptTable = MainForm.ParsedOptTable;
        private readonly string[][] ConfigGroupNValues = MainForm.ConfigGroupNValues;
        /// <summary>
        /// Set to false when the form closes during load because there is no group data.
        /// </summary>
        public bool LoadSuccessful { get; private set; }
        int PrevSelectIndex;
        int CurrentIndex;

        private void ConfigEditForm_Load(object sender, EventArgs e)
        {
            if (ConfigGroupNValues == null)
            {
                this.LoadSuccessful = false;
                this.Close();
                return;
            }
            this.LoadSuccessful = true;

            // add groups to list
            for (int i = 0; i < ConfigGroupNValues.Length; i++)
            {
                // A group named "none" (in any case) is listed as "Printer". List order matches
                // ConfigGroupNValues, so a list index is also a row index into that table.
                string ListItem = ConfigGroupNValues[i][0].ToLower() == "none" 
                    ? "Printer" : ConfigGroupNValues[i][0];
                CategoryListBox.Items.Add(ListItem);
            }
        }

        private void Exitbutton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void SaveNExitbutton_Click(object sender, EventArgs e)
        {
            // update parsed map table
            AddControl addControl = new AddControl();
            addControl.UpdateChangedValues(this);

            // write new values back to the map table
            MainForm.ParsedMapTable = ParsedMapTable;

            // exit
            this.Close();
        }

        private void CategoryListBox_DoubleClick(object sender, EventArgs e)
        {
            // get current index of selected list item
            this.CurrentIndex = this.CategoryListBox.SelectedIndex;
            if (this.CurrentIndex < 0)
                return;

            // when select change is requested
            // save current changes to var
            // clear controls
            // draw new controls based on category selection

            bool IsReadonly = true;
            // IsReadonly, Type and CurrValFound are set before the loop and are not reset for each
            // label. A label whose opt rows set nothing keeps the previous label's Type and
            // IsReadonly, and CurrValFound is reset only after a control is drawn.
            int CurrValFound = 0;
            // Each group row holds the group name in its first column and setting names after it,
            // so n-1 labels are drawn.
            int n = ConfigGroupNValues[CurrentIndex].Length;
            string Type = "Textbox";

            Label[] Labels = new Label[n - 1];

            // Values are read before RemoveControls disposes the controls; in the reverse order,
            // the edits of the group shown last would be lost.
            AddControl addControl = new AddControl();

            // preserve shown values
            addControl.UpdateChangedValues(this);

            // clear all controls except selection/buttons
            addControl.RemoveControls(this);

            // add new controls
            for (int i = 1; i < n; i++)
            {
                string LabelName = ConfigGroupNValues[CurrentIndex][i];
                Label label = new Label();
                Labels[i - 1] = label;
                label.Text = LabelName;
                label.AutoSize = false;
                label.TextAlign = ContentAlignment.MiddleRight;
                label.Size = new Size(142, 20);
                // Rows are 20 pixels apart. For i = 1 the label sits at y 38 and its control at y
                // 40 and x 375, just right of the label's 230 + 142.
                label.Location = new Point(230, 18 + (i * 20));
                this.Controls.Add(label);

                for (int j = 0; j < ParsedOptTable.Length; j++)
                {
                    // A CanBeWritten flag (any case) or kind none sets access: Y means writable,
                    // and N or none means read-only, checked in that order so N wins. The row just
                    // before, if it names the same setting exactly and starts with S, makes a
                    // textbox; otherwise it is a combobox. Any matching row marks the setting
                    // found.
                    if (ParsedOptTable[j][0].ToLower() == LabelName.ToLower())
                    {
                        // if writable flag present or range list
                        if (ParsedOptTable[j][2].IndexOf("CanBeWritten",
                            StringComparison.OrdinalIgnoreCase) != -1 ||
                            ParsedOptTable[j][1].ToLower() == "none")
                        {
                            // writable
                            if (ParsedOptTable[j][2].IndexOf("Y") != -1)
                                IsReadonly = false;

                            // readonly
                            if (ParsedOptTable[j][2].IndexOf("N") != -1 ||
                                ParsedOptTable[j][1].ToLower() == "none")
                                IsReadonly = true;

                            // Range value
                            if (j > 0)
                            {
                                // textbox if string entry
                                if (ParsedOptTable[j-1][2].IndexOf("S") == 0
                                    && ParsedOptTable[j-1][0] == LabelName)
                                {
                                    Type = "Textbox";
                                }
                                else
                                {
                                    Type = "Combobox";
                                }
                            }
                        }
                        CurrValFound = 1;
                    }
                }

                // Get current value based on c# var name
                string CurrentValue = "-1";
                string PrinterVar = string.Empty;

                // Map lookups use Firmware for firmware_id in any case; the name is restored
                // afterwards so the control takes the label's name.
                if (LabelName.ToLower() == "firmware_id")
                    LabelName = "Firmware";

                for (int k = 0; k < ParsedMapTable.Length; k++)
                {
                    if (ParsedMapTable[k][0].ToLower() 
                        == LabelName.ToLower())
                    {
                        // The second-to-last map column only marks the row as found; the shown
                        // text comes from GetCurrentVal.
                        CurrentValue = ParsedMapTable[k][ParsedMapTable[k].Length - 2];
                        PrinterVar = addControl.GetCurrentVal(LabelName);
                        break;
                    }
                }
                if (LabelName.ToLower() == "firmware")
                    LabelName = ConfigGroupNValues[CurrentIndex][i];

                // If parsed opt table has entry
                // and current value found in parsed map table
                // create control and set value
                if (CurrValFound == 1 && CurrentValue != "-1")
                {
                    // draw next control
                    AddControl.CurrentLocation_x = 375;

                    AddControl.CurrentLocation_y = 20 + (i * 20);
                    addControl.AddControltoForm(Type, LabelName, IsReadonly, this);
                    if (Type == "Textbox")
                        addControl.AddValuetoTextbox(LabelName, PrinterVar, this);
                    if (Type == "Combobox")
                        addControl.AddRangetoControl(LabelName, ParsedOptTable, this);
                    // This is called for both kinds but only acts on a ComboBox, setting its
                    // SelectedItem to the GetCurrentVal text.
                    addControl.SelectCurVal_inComboBox(LabelName, PrinterVar, this);
                    CurrValFound = 0;
                }
            }
            this.PrevSelectIndex = CurrentIndex;
        }

        #region Winform Init
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// RemoveControls keeps CategoryListBox, Note1 and Note2 by these exact names and keeps
        /// every button. Renaming one of them here would get it removed on the first double click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigEditForm));
            this.CategoryListBox = new System.Windows.Forms.ListBox();
            this.SaveNExitbutton = new System.Windows.Forms.Button();
            this.Exitbutton = new System.Windows.Forms.Button();
            this.Note2 = new System.Windows.Forms.Label();
            this.Note1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // CategoryListBox
            // 
            this.CategoryListBox.FormattingEnabled = true;
            this.CategoryListBox.ItemHeight = 22;
            this.CategoryListBox.Location = new System.Drawing.Point(42, 32);
            this.CategoryListBox.Name = "CategoryListBox";
            this.CategoryListBox.Size = new System.Drawing.Size(184, 334);
            this.CategoryListBox.TabIndex = 1;
            this.CategoryListBox.DoubleClick += new System.EventHandler(this.CategoryListBox_DoubleClick);
            // 
            // SaveNExitbutton
            // 
            this.SaveNExitbutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SaveNExitbutton.Location = new System.Drawing.Point(28, 440);
            this.SaveNExitbutton.Name = "SaveNExitbutton";
            this.SaveNExitbutton.Size = new System.Drawing.Size(87, 57);
            this.SaveNExitbutton.TabIndex = 2;
            this.SaveNExitbutton.Text = "Save && Exit";
            this.SaveNExitbutton.UseVisualStyleBackColor = true;
            this.SaveNExitbutton.Click += new System.EventHandler(this.SaveNExitbutton_Click);
            // 
            // Exitbutton
            // 
            this.Exitbutton.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Exitbutton.Location = new System.Drawing.Point(139, 440);
            this.Exitbutton.Name = "Exitbutton";
            this.Exitbutton.Size = new System.Drawing.Size(87, 57);
            this.Exitbutton.TabIndex = 3;
            this.Exitbutton.Text = "Exit";
            this.Exitbutton.UseVisualStyleBackColor = true;
            this.Exitbutton.Click += new System.EventHandler(this.Exitbutton_Click);
            // 
            // Note2
            // 
            this.Note2.AutoSize = true;
            this.Note2.Location = new System.Drawing.Point(42, 14);
            this.Note2.Name = "Note2";
            this.Note2.Size = new System.Drawing.Size(261, 22);
            this.Note2.TabIndex = 4;
            this.Note2.Text = "Double Click Item BelowTo Edit";
            // 
            // Note1
            // 
            this.Note1.AutoSize = true;
            this.Note1.Location = new System.Drawing.Point(290, 12);
            this.Note1.Name = "Note1";
            this.Note1.Size = new System.Drawing.Size(457, 22);
            this.Note1.TabIndex = 5;
            this.Note1.Text = "Check Map/Opt File For Accuracy if Control Box Missing";
            // 
            // ConfigEditForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 22F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(626, 519);
            this.Controls.Add(this.Note1);
            this.Controls.Add(this.Note2);
            this.Controls.Add(this.Exitbutton);
            this.Controls.Add(this.SaveNExitbutton);
            this.Controls.Add(this.CategoryListBox);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ConfigEditForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CONFIG EDIT";
            this.Load += new System.EventHandler(this.ConfigEditForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        System.ComponentModel.IContainer components = null;
        ListBox CategoryListBox;
        Button SaveNExitbutton;
        Button Exitbutton;
        Label Note2;
        Label Note1;
        #endregion
    }
}
