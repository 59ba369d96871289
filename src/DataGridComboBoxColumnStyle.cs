/*
 * Overlays a drop-down list on a data-grid column's text editor while a cell is edited, then turns
 * the choice back into the cell's value. Edit places the list over the current cell and records
 * the row in comboAtRow. GetColumnValueAtRow turns stored values into display text. Commit writes
 * the selection back and hides the list. comboAtRow is the shared state: only the row it names
 * gets lookup and write-back, and -1 means no row. Calling FillCombo before editing selects a
 * fixed list; otherwise the DataSource, ValueMember and DisplayMember set through ComboBox are
 * used.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace DataGridComboBoxColumn
{
    public class DataGridComboBoxColumnStyle : DataGridTextBoxColumn
    {
        private ComboBox comboBox; // the ComboBox control itself
        private int _xMargin = 2; // x-dimension of margin
        private int _yMargin = 1; // y .. margin
        /// <summary>
        /// Set only together with StaticArray; in this mode index 0 stands for false and index 1
        /// for true.
        /// </summary>
        private bool Boolean = false; // True if contents of the static combo box are "False" and "True"
        private bool StaticArray = false; // True if combo box has static contents
        private int comboAtRow = -1; // this holds the index of the row which displays the ComboBox. -1 if none

        public DataGridComboBoxColumnStyle()
        {
            // create the comboBox
            comboBox = new ComboBox();
            // With DropDownList the user can only pick existing entries, so Text is always an item
            // or empty.
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // handle the event of losing focus
            comboBox.Leave += new EventHandler(ComboBox_Leave);

        }

        public void FillCombo(string[] txt) // a static combo box. Contents are specified here
        {
            Boolean = false;
            StaticArray = true;
            // AddRange appends, so a second call keeps the earlier entries, while the flags take
            // the latest call's mode.
            comboBox.Items.AddRange(txt);
        }

        public void FillCombo(string False, string True) // a static combo box of "True" and "False"
        {
            Boolean = true;
            StaticArray = true;
            // The order is relied on by Edit, GetColumnValueAtRow and Commit, which all treat
            // index 1 as true.
            comboBox.Items.AddRange(new string[] { False, True });
        }

        public ComboBox ComboBox // A public property to be used in the Binding object
        {
            get
            {
                return comboBox;
            }
        }

        // a few DataGridTextBoxColumn properties that are not visible, but are necessary
        protected override void Edit(System.Windows.Forms.CurrencyManager source,
            int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            // The row is marked first, so that the base edit loads the cell's display text into
            // TextBox, which is read below to preselect an entry.
            if (!readOnly && cellIsVisible)
                comboAtRow = rowNum;
            base.Edit(source, rowNum, bounds, readOnly, instantText, cellIsVisible);

            if (!readOnly && cellIsVisible) // show ComboBox
            {
                ComboBox.Show();
                // to position the combo box correctly
                comboBox.Parent = this.TextBox.Parent;
                // get cell's bounds
                Rectangle cellBounds = this.DataGridTableStyle.DataGrid.GetCurrentCellBounds();
                comboBox.Location = cellBounds.Location;
                comboBox.Size = new Size(this.TextBox.Size.Width, comboBox.Size.Height);

                // In yes/no mode any text other than the second item selects index 0, so a blank
                // cell shows the first entry; otherwise FindStringExact gives -1 when nothing
                // matches, leaving no selection.
                if (StaticArray && Boolean)
                    comboBox.SelectedIndex = this.TextBox.Text == ComboBox.Items[1].ToString() ? 1 : 0;
                else
                    comboBox.SelectedIndex = comboBox.FindStringExact(this.TextBox.Text);

                ComboBox.Show();
                comboBox.BringToFront();
                comboBox.Focus();

            }
            else // hide ComboBox 
            {
                ComboBox.Hide();
                comboAtRow = -1;
            }
        }

        // gets called when building the value that will displayed on the simple textbox
        protected override object GetColumnValueAtRow(System.Windows.Forms.CurrencyManager source, int rowNum)
        {
            object objValue = base.GetColumnValueAtRow(source, rowNum);
            // should return the text to be displayed in the textbox

            if (StaticArray)
            {
                // if we're dealing with a boolean combobox
                // we must change the returned value
                if (Boolean)
                {
                    // With items "No" and "Yes", a stored true shows "Yes", DBNull shows "No", and
                    // any other type shows the literal "false".
                    if (objValue.GetType() == typeof(bool) && ComboBox.Items.Count == 2) // we're in the case of a boolean
                        return (bool)objValue == false ? ComboBox.Items[0] : ComboBox.Items[1];
                    else if (objValue.GetType() == typeof(DBNull) && ComboBox.Items.Count == 2) // if the value is NULL, take the "False"
                        return ComboBox.Items[0]; // take the first value of the ComboBox.Items
                    else
                        return "false";
                }

                return objValue;
            }
            else // ComboBox is bound to another data table
                if (comboAtRow == rowNum)
                {
                    // look up comboBox.DataSource for display value with the value objValue
                    if (comboBox.DataSource != null)
                    {
                        // Get the mapped collection for the ComboBox
                        CurrencyManager cmBound =
                            (CurrencyManager)this.DataGridTableStyle.DataGrid.BindingContext[comboBox.DataSource];
                        DataView dv = (DataView)cmBound.List;
                        // Attempt to locate an item with a matching value
                        // If found use the associated display member to
                        // return a corresponding label
                        for (int intRow = 0; intRow < dv.Count; intRow++)
                        {
                            // Linear scan where the first match wins; objValue's Equals needs the
                            // same type, so a boxed int 3 does not equal a boxed long 3.
                            if (objValue.Equals(dv[intRow][comboBox.ValueMember]))
                            {
                                return dv[intRow][comboBox.DisplayMember];
                            }
                        }
                        comboBox.SelectedIndex = comboBox.FindStringExact(this.TextBox.Text);

                        // With no match the cell gets DBNull, which GetText turns into NullText.
                        return System.DBNull.Value;
                    }
                    return System.DBNull.Value;
                }
                else
                    return objValue;
        }

        // the rest of the members overrided
        protected override int GetMinimumHeight()
        {
            return comboBox.PreferredHeight + _yMargin;
        }

        protected override int GetPreferredHeight(Graphics g, object val)
        {
            return base.FontHeight + _yMargin;
        }

        protected override Size GetPreferredSize(Graphics g, object val)
        {
            // The text is measured in the grid's font, rounded up, then padded by a margin on both
            // sides and one below.
            Size size = Size.Ceiling(
                g.MeasureString(GetText(val), this.DataGridTableStyle.DataGrid.Font));

            // adjust for column margins
            size.Width += _xMargin * 2;
            size.Height += _yMargin;

            return size;
        }

        private string GetText(object val)
        {
            // DBNull shows as the column's NullText and null as an empty string.
            if (val == System.DBNull.Value)
                return NullText;
            else
                if (val == null)
                return string.Empty;
            else
                return val.ToString();
        }

        protected override bool Commit(System.Windows.Forms.CurrencyManager dataSource, int rowNum)
        {
            
                // commit the value when the comboBox is pointed to that row
                if (rowNum == comboAtRow)
                {
                    string newText;
                    // Yes/no mode always writes "True" or "False" whatever the labels are, with -1
                    // giving "False". A fixed list writes the shown text. Bound mode writes the
                    // selected row's value member, or an empty string when nothing is selected.
                    if (StaticArray) 
                        if (Boolean)
                            newText = comboBox.SelectedIndex == 1 ? "True" : "False";
                        else
                            newText = comboBox.Text;
                    else 
                        if (comboBox.SelectedItem == null)
                            newText = "";
                        else
                        {
                            // get the row container of the selected item
                            DataRowView rowContainer = (DataRowView)comboBox.SelectedItem;
                            // now get the value member from the row container
                            newText = rowContainer.Row[comboBox.ValueMember].ToString();
                        }
                    // put the object back to the base column
                    try
                    {
                        // A value that cannot be stored fails the commit and leaves the list up.
                        this.SetColumnValueAtRow(dataSource, rowNum, newText);
                    }
                    catch { return false; }
                }
            
                // Hiding and resetting happen on every commit that did not fail, even for a row
                // that did not show the list.
                ComboBox.Hide();
                comboAtRow = -1;
                return base.Commit(dataSource, rowNum);
        }

        /// <summary>
        /// Losing focus only hides the list; a value is written back only through Commit.
        /// </summary>
        private void ComboBox_Leave(object sender, EventArgs e)
        {
            ComboBox.Hide();
        }
    }
}
