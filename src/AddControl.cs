/*
 * Builds and fills a form's value controls from two parsed string tables whose rows start with a
 * setting name. The map table holds a setting's value in its last column, and the opt table lists
 * choices or ranges in its third column. A caller sets the static CurrentLocation_x and
 * CurrentLocation_y, calls AddControltoForm, then fills the control with AddValuetoTextbox or
 * AddRangetoControl, and selects a value with SelectCurVal_inComboBox. GetCurrentVal turns a
 * stored value into the text the combobox items use, and UpdateChangedValues cuts it back to its
 * first word when writing edits into a map table.
 */
using DalriZo.Utilities;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace DalriZo
{
    class AddControl
    {
        /// <summary>
        /// The control is matched by its Name, ignoring case, so LabelName must be a control name
        /// and not a label's text.
        /// </summary>
        public void SelectCurVal_inComboBox(string LabelName, string CurrentValue, Form form)
        {
            ZentatorWS Zentator = new ZentatorWS();
            Zentator.Delay(40);
            Thread.Sleep(10);
            foreach (Control c in form.Controls)
            {
                if (c.Name.ToLower() == LabelName.ToLower())
                {
                    ComboBox combobox = c as ComboBox;
                    // ConfigEditForm calls this for textboxes too; for them the cast yields null
                    // and nothing changes.
                    if (combobox != null)
                    {
                        combobox.SelectedItem = CurrentValue;
                    }
                }
            }
        }

        /// <summary>
        /// Only an existing ComboBox of the same name, in any case, stops creation; a TextBox of
        /// that name does not. Type is compared ignoring case, and any other value adds nothing.
        /// </summary>
        public void AddControltoForm(string Type, string ID, bool IsReadonly, Form form)
        {
            foreach(Control c in form.Controls)
            {
                if(c.Name.ToLower() == ID.ToLower())
                {
                    if(c is ComboBox)
                    {
                        return;
                    }
                }
            }
            
            // combobox/textbox selected based on ps file content
            if(Type.ToLower() == "combobox")
            {
                ComboBox combo = new ComboBox();
                combo.Name = ID;
                combo.Enabled = true;
                combo.Size = new Size(142, 20);
                // The position comes from the static CurrentLocation fields, which must be set
                // before the call; IsReadonly is not applied to comboboxes.
                combo.Location = new Point(CurrentLocation_x, CurrentLocation_y);
                combo.Visible = true;
                form.Controls.Add(combo);
                // DoEvents lets pending window messages run before filling continues.
                Application.DoEvents();
            }
            if(Type.ToLower() == "textbox")
            {
                TextBox textbox = new TextBox();
                textbox.Name = ID;
                textbox.ReadOnly = IsReadonly;
                textbox.Size = new Size(142, 20);
                textbox.Location = new Point(CurrentLocation_x, CurrentLocation_y);
                textbox.Visible = true;
                form.Controls.Add(textbox);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The ComboBox is looked up by key first, then by a case-insensitive scan, because the key
        /// lookup may return a control of another type. If no ComboBox is found, the method returns
        /// and nothing changes.
        /// </summary>
        public void AddRangetoControl(string labelName, string[][] parsedOptTableDuplicate, Form mainForm)
        {
            ComboBox comboBox = null;
            if (mainForm.Controls.ContainsKey(labelName))
                comboBox = mainForm.Controls[labelName] as ComboBox;
            if (comboBox is null)
                foreach (Control ctrl in mainForm.Controls)
                    if (ctrl is ComboBox _cb2 && String.Equals(ctrl.Name, labelName, StringComparison.OrdinalIgnoreCase))
                    {
                        comboBox = _cb2;
                        break;
                    }
            if (comboBox is null)
                return;

            // Items are gathered from every opt row whose first column names this control. The old
            // items are replaced only after all rows are read, so with no matching rows the
            // combobox ends up empty.
            List<string> itemNames = new List<string>();
            foreach (var table_row in parsedOptTableDuplicate)
                if (String.Equals(table_row[0], labelName, StringComparison.OrdinalIgnoreCase))
                {
                    string val = table_row[2];
                    // entries with Can be written are control or readonly 
                    if (!val.Contains("CanBeWritten"))
                    {
                        if (!val.Contains("%i"))
                            itemNames.Add(val.Replace("\t", " "));
                        else
                        {
                            // A range entry has start-end before %i and a unit after it. For
                            // "1-3%imm", prefix is "1-3" and suffix is " mm", so start 1 and end 3
                            // add "1 mm", "2 mm" and "3 mm". Text after a space in the end part is
                            // dropped, and an entry whose numbers don't parse adds nothing.
                            int splitIndex = val.IndexOf("%i");
                            string prefix = val.Substring(0, splitIndex);
                            string suffix = val.Substring(splitIndex).Replace("%i", " ");
                            string[] numsBeforeSuffix = prefix.Split('-');
                            if (numsBeforeSuffix.Length >= 2
                                && Int32.TryParse(numsBeforeSuffix[0].Trim(), out int start)
                                && Int32.TryParse(numsBeforeSuffix[1].Trim().Split(' ')[0], out int end)
                                )
                            {
                                // When end is below start, s is zero or less, so the capacity
                                // stays the same and the loop adds nothing.
                                int s = end - start + 1;
                                if (s > 0)
                                    itemNames.Capacity += s;
                                for (int x = start; x <= end; x++)
                                    itemNames.Add(String.Format("{0}{1}", x, suffix));
                            }
                        }
                    }
                }

            // BeginUpdate and EndUpdate hold off repainting while the whole list is swapped.
            comboBox.BeginUpdate();
            comboBox.Items.Clear();
            comboBox.Items.AddRange(itemNames.ToArray());
            comboBox.EndUpdate();
        }

        /// <summary>
        /// Sets the first TextBox whose name matches, ignoring case; with none, the form is
        /// unchanged.
        /// </summary>
        public void AddValuetoTextbox(string ID, string CurrentValue, Form form)
        {
            foreach (Control c in form.Controls)
            {
                if (c.Name.ToLower() == ID.ToLower() && c is TextBox)
                {
                    c.Text = CurrentValue;
                    return;
                }
            }
        }

        /// <summary>
        /// Value controls and labels are removed and disposed. Buttons, CategoryListBox, Note1 and
        /// Note2 stay.
        /// </summary>
        public void RemoveControls(Form main)
        {
            for (int j = 0; j < 10; j++)
            {
                foreach (Control c in main.Controls)
                {
                    // Buttons pass the outer test but neither inner one, so every button stays. A
                    // listbox or label not named as kept is removed and disposed, and any other
                    // control type goes to the else branch.
                    if (c is ListBox || c is Button || c is Label)
                    {
                        if (c is ListBox && c.Name != "CategoryListBox")
                        {
                            main.Controls.Remove(c);
                            c.Dispose();
                        }
                        if (c is Label && c.Name != "Note1" && c.Name != "Note2")
                        {
                            main.Controls.Remove(c);
                            c.Dispose();
                        }
                    }
                    else
                    {
                        main.Controls.Remove(c);
                        c.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the display text for a setting: the last map column, widened from the opt table.
        /// The exact name "Firmware_ID" is looked up as "Firmware". Only the first matching map row
        /// is read, and with none the value starts empty.
        /// </summary>
        public string GetCurrentVal(string printerVar)
        {
            string CurVal = string.Empty;
            string[][] mapTable = MainForm.ParsedMapTable;
            string[][] optTable = MainForm.ParsedOptTable;
            if (printerVar == "Firmware_ID") printerVar = "Firmware";
            for (int i = 0; i < mapTable.Length; i++)
            {
                if (mapTable[i][0].ToLower() == printerVar.ToLower())
                {
                    CurVal = mapTable[i][mapTable[i].Length - 1];
                    break;
                }
            }

            for (int i = 0; i < optTable.Length; i++)
            {
                if (optTable[i][0].ToLower() == printerVar.ToLower())
                {
                    // An opt row that starts with the stored value and is not a range, not a
                    // string entry (leading S) and not of kind none yields its whole text. For
                    // example, stored "2" and row "2\tHigh" return "2 High", the same text
                    // AddRangetoControl builds.
                    if (!string.IsNullOrEmpty(CurVal) && optTable[i][1].ToLower() != "none" && optTable[i][2].IndexOf(CurVal) == 0 && optTable[i][2].IndexOf("%") == -1 && optTable[i][2].IndexOf("S") != 0)
                    {
                        CurVal = optTable[i][2].Replace("\t", " ");
                        CurVal = CurVal.TrimStart('\t', ' ', '\0').TrimEnd('\t', ' ', '\0');
                        return CurVal;
                    }
                    // A range row appends its unit: stored "300" and row "100-600%idpi" give "300
                    // %idpi", then "300 dpi", the same text as the generated item. Each matching
                    // range row appends again; when no row applies, the map value is returned as
                    // is.
                    if (optTable[i][2].IndexOf("%i") != -1 && optTable[i][2].IndexOf("-") != -1)
                    {
                        CurVal = CurVal + " " + optTable[i][2].Substring(optTable[i][2].IndexOf("%i"));
                        CurVal = CurVal.Replace("%i", string.Empty);
                    }
                }
            }
            return CurVal;
        }

        /// <summary>
        /// This copies each shown value into the last column of its map row, matched by control
        /// name ignoring case. Controls with no map row, and comboboxes with no selection, are
        /// skipped.
        /// </summary>
        public void UpdateChangedValues(Form configForm)
        {
            // Writes go to the ParsedMapTable of a newly made ConfigEditForm, which that form
            // takes from MainForm.ParsedMapTable when it is constructed.
            ConfigEditForm editForm = new ConfigEditForm();
            string CurVal = string.Empty;
            string CurKey = string.Empty;

            foreach (Control c in configForm.Controls)
            {
                if (c is ComboBox || c is TextBox)
                {
                    if (c is ComboBox)
                    {
                        ComboBox combobox = (ComboBox)c;
                        // With no selection the control is skipped, so its map row keeps its value.
                        if (combobox.SelectedItem == null)
                            continue;
                        CurVal = combobox.SelectedItem.ToString();
                        CurKey = c.Name.ToLower();
                    }
                    else if (c is TextBox)
                    {
                        CurVal = ((TextBox)c).Text;
                        CurKey = c.Name.ToLower();
                    }
                    // Apart from description and serial_number, only the first word is kept, which
                    // removes the unit GetCurrentVal adds: "300 dpi" is stored as "300" and "2
                    // High" as "2".
                    if (CurKey != "description" && CurKey != "serial_number")
                    {
                        CurVal = CurVal.Split(' ')[0];
                        CurVal = CurVal.Trim();
                    }

                    for (int i = 0; i < editForm.ParsedMapTable.Length; i++)
                    {
                        // Only the first map row whose name matches the lowercased control name is
                        // changed.
                        if (editForm.ParsedMapTable[i][0].ToLower() == CurKey)
                        {
                            // clear current value if string empty
                            if (String.IsNullOrEmpty(CurVal))
                            {
                                // An empty value is stored as a one-character string holding the
                                // null character rather than as an empty string.
                                editForm.ParsedMapTable[i][editForm.ParsedMapTable[i].Length - 1] = '\0'.ToString();
                                break;
                            }
                            // break if current val in parsedmap equal to newly selected val
                            if (editForm.ParsedMapTable[i][editForm.ParsedMapTable[i].Length - 1] == CurVal)
                                break;
                            editForm.ParsedMapTable[i][editForm.ParsedMapTable[i].Length - 1] = CurVal;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Shared by all instances, these hold the position of the next control AddControltoForm
        /// creates; ConfigEditForm sets them for each row.
        /// </summary>
        public static int CurrentLocation_x;
        public static int CurrentLocation_y;
        public AddControl() {
        }
    }
}
