// The example: a grid of orders with one DataGridComboBoxColumnStyle in each of its three modes.
using System;
using System.Data;
using System.Windows.Forms;
using DataGridComboBoxColumn;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Windows Forms expects the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Lookup table for the third mode: orders store a fruit's Code, and the grid shows its
            // Name.
            DataTable fruits = new DataTable("Fruits");
            fruits.Columns.Add("Code", typeof(int));
            fruits.Columns.Add("Name", typeof(string));
            fruits.Rows.Add(1, "Apple");
            fruits.Rows.Add(2, "Pear");
            fruits.Rows.Add(3, "Plum");

            // The grid's own data; its table name and column names are what the style mappings
            // below refer to.
            DataTable orders = new DataTable("Orders");
            orders.Columns.Add("Size", typeof(string));
            orders.Columns.Add("Paid", typeof(bool));
            orders.Columns.Add("Fruit", typeof(int));
            orders.Rows.Add("Small", true, 1);
            orders.Rows.Add("Large", false, 3);
            orders.Rows.Add("Medium", false, 2);

            DataGridTableStyle table = new DataGridTableStyle();
            table.MappingName = "Orders";

            // Fixed-list mode: the cell stores the picked string itself, so a stored Size opens
            // preselected only if it is one of these entries.
            DataGridComboBoxColumnStyle size = new DataGridComboBoxColumnStyle();
            size.MappingName = "Size";
            size.HeaderText = "Size";
            size.FillCombo(new string[] { "Small", "Medium", "Large" });
            table.GridColumnStyles.Add(size);

            DataGridComboBoxColumnStyle paid = new DataGridComboBoxColumnStyle();
            paid.MappingName = "Paid";
            paid.HeaderText = "Paid";
            // Two labels on a bool column: index 0 stands for false and index 1 for true, as the
            // tests show.
            paid.FillCombo("No", "Yes");
            table.GridColumnStyles.Add(paid);

            DataGridComboBoxColumnStyle fruit = new DataGridComboBoxColumnStyle();
            fruit.MappingName = "Fruit";
            fruit.HeaderText = "Fruit";
            // Lookup mode: the combo lists fruit names while the cell keeps the Code of the picked
            // row.
            fruit.ComboBox.DataSource = fruits.DefaultView;
            fruit.ComboBox.ValueMember = "Code";
            fruit.ComboBox.DisplayMember = "Name";
            table.GridColumnStyles.Add(fruit);

            DataGrid grid = new DataGrid();
            grid.Dock = DockStyle.Fill;
            grid.TableStyles.Add(table);
            grid.DataSource = orders;

            Form form = new Form();
            form.Text = "DataGridComboBoxColumnStyle";
            form.Controls.Add(grid);
            Application.Run(form);
        }
    }
}
