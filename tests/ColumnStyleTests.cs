/*
 * Exercises DataGridComboBoxColumnStyle inside a real DataGrid on a shown form, in its fixed-list,
 * two-label bool and lookup modes. Each test builds a one-column table with Table and a style
 * mapped to that column with Column or Lookup, then hosts both through Show. Setting CurrentCell
 * onto the column opens the combo at the stored value, and moving CurrentCell away commits the
 * pick into the DataTable. xUnit makes a fresh instance per test, so each test gets its own form,
 * which is disposed afterwards. Parallel runs are off for the assembly.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DataGridComboBoxColumn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class ColumnStyleTests : IDisposable
    {
        // A DataGrid that lets a test send the mouse-down a double-click makes.
        class Grid : DataGrid
        {
            /// <summary>
            /// Calls the protected OnMouseDown with the left button and a click count of 2, the
            /// arguments a double-click produces, without going through window messages.
            /// </summary>
            public void DoubleClickAt(Point p)
            {
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0));
            }
        }

        /// <summary>
        /// One form per test instance; disposing it also disposes the grids Show added to it.
        /// </summary>
        readonly Form form = new Form();

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Builds table T with one column C of the given type and one row per value; a string array
        /// passed as values spreads into one row per element.
        /// </summary>
        static DataTable Table(Type type, params object[] values)
        {
            DataTable table = new DataTable("T");
            table.Columns.Add("C", type);
            foreach (object value in values)
                table.Rows.Add(value);
            return table;
        }

        static DataGridComboBoxColumnStyle Column()
        {
            DataGridComboBoxColumnStyle column = new DataGridComboBoxColumnStyle();
            column.MappingName = "C";
            return column;
        }

        /// <summary>
        /// Maps a table style to the table's name so the grid uses the given column. It then shows
        /// the form and pumps pending messages, so the grid has its handle and layout before the
        /// test sets cells or reads bounds.
        /// </summary>
        Grid Show(DataTable table, DataGridComboBoxColumnStyle column)
        {
            DataGridTableStyle style = new DataGridTableStyle();
            style.MappingName = table.TableName;
            style.GridColumnStyles.Add(column);
            Grid grid = new Grid();
            grid.Dock = DockStyle.Fill;
            grid.TableStyles.Add(style);
            grid.DataSource = table;
            form.Controls.Add(grid);
            form.Show();
            Application.DoEvents();
            return grid;
        }

        /// <summary>
        /// Lookup column over three fruits: cells hold codes 1 to 3, and the combo shows Apple,
        /// Pear or Plum.
        /// </summary>
        static DataGridComboBoxColumnStyle Lookup()
        {
            DataTable fruits = new DataTable("Fruits");
            fruits.Columns.Add("Code", typeof(int));
            fruits.Columns.Add("Name", typeof(string));
            fruits.Rows.Add(1, "Apple");
            fruits.Rows.Add(2, "Pear");
            fruits.Rows.Add(3, "Plum");
            DataGridComboBoxColumnStyle column = Column();
            column.ComboBox.DataSource = fruits.DefaultView;
            column.ComboBox.ValueMember = "Code";
            column.ComboBox.DisplayMember = "Name";
            return column;
        }

        [Fact]
        public void FixedListWritesThePickedEntry()
        {
            DataTable table = Table(typeof(string), "Apple", "Pear");
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo(new[] { "Apple", "Pear", "Plum" });
            Grid grid = Show(table, column);

            // Row 1 holds Pear, the second entry, so the combo opens at index 1; Plum reaches the
            // table only once the cell changes.
            grid.CurrentCell = new DataGridCell(1, 0);
            Assert.True(column.ComboBox.Visible);
            Assert.Equal(1, column.ComboBox.SelectedIndex);
            column.ComboBox.SelectedIndex = 2;
            grid.CurrentCell = new DataGridCell(0, 0);

            Assert.Equal("Plum", table.Rows[1][0]);
        }

        [Fact]
        public void YesNoShowsLabelsAndStoresBool()
        {
            DataTable table = Table(typeof(bool), true, false);
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo("No", "Yes");
            Grid grid = Show(table, column);

            // True shows Yes and false shows No; when editing, false maps to index 0, and picking
            // index 1 writes true back.
            Assert.Equal("Yes", grid[0, 0]);
            Assert.Equal("No", grid[1, 0]);
            grid.CurrentCell = new DataGridCell(1, 0);
            Assert.Equal(0, column.ComboBox.SelectedIndex);
            column.ComboBox.SelectedIndex = 1;
            grid.CurrentCell = new DataGridCell(0, 0);

            Assert.Equal(true, table.Rows[1][0]);
        }

        [Fact]
        public void LookupShowsNameOfStoredCodeAndWritesPickedCode()
        {
            DataTable table = Table(typeof(int), 3, 2);
            DataGridComboBoxColumnStyle column = Lookup();
            Grid grid = Show(table, column);

            // Rows hold codes 3 and 2; the current cell reads as the name Pear, while the other
            // row still reads its raw code 3, and index 0 (Apple) writes code 1.
            grid.CurrentCell = new DataGridCell(1, 0);
            Assert.Equal("Pear", grid[1, 0]);
            Assert.Equal(3, grid[0, 0]);
            column.ComboBox.SelectedIndex = 0;
            grid.CurrentCell = new DataGridCell(0, 0);

            Assert.Equal(1, table.Rows[1][0]);
        }

        [Fact]
        public void DoubleClickOnHeaderBorderFitsWidestCell()
        {
            string[] texts = { "Fig", "Pomegranate", "Kiwi" };
            DataTable table = Table(typeof(string), texts);
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo(texts);
            Grid grid = Show(table, column);

            // The point is two pixels inside the column's right edge and three above the first
            // row, in the header, and the hit-test assert checks that it is on the resize zone.
            // For example, if Pomegranate measures 70.3 pixels, Ceiling gives 71 and the column
            // must become 75 wide.
            Rectangle cell = grid.GetCellBounds(0, 0);
            Point border = new Point(cell.Right - 2, cell.Top - 3);
            Assert.Equal(DataGrid.HitTestType.ColumnResize, grid.HitTest(border).Type);
            grid.DoubleClickAt(border);

            int widest = 0;
            using (Graphics g = grid.CreateGraphics())
                foreach (string text in texts)
                    widest = Math.Max(widest, Size.Ceiling(g.MeasureString(text, grid.Font)).Width);
            Assert.Equal(widest + 4, column.Width);
        }

        [Fact]
        public void ValuesWithoutEntry()
        {
            DataTable table = Table(typeof(string), "Kiwi");
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo(new[] { "Apple", "Pear" });
            Grid grid = Show(table, column);
            grid.CurrentCell = new DataGridCell(0, 0);
            // Kiwi is not in the list, so nothing is selected.
            Assert.Equal(-1, column.ComboBox.SelectedIndex);
            form.Controls.Clear();

            DataTable mixed = Table(typeof(object), DBNull.Value, "maybe");
            column = Column();
            column.FillCombo("No", "Yes");
            grid = Show(mixed, column);
            // In an object column, DBNull displays as No and the string maybe as false.
            Assert.Equal("No", grid[0, 0]);
            Assert.Equal("false", grid[1, 0]);
            form.Controls.Clear();

            DataTable codes = Table(typeof(int), 9);
            column = Lookup();
            grid = Show(codes, column);
            grid.CurrentCell = new DataGridCell(0, 0);
            // Code 9 has no fruit, so the cell reads DBNull; the combo stays shown after EndEdit
            // with abort false.
            Assert.Equal(DBNull.Value, grid[0, 0]);
            grid.EndEdit(column, 0, false);
            Assert.True(column.ComboBox.Visible);
        }

        [Fact]
        public void LeavingTheListHidesItAndWritesOnlyOnCommit()
        {
            DataTable table = Table(typeof(string), "Apple", "Pear");
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo(new[] { "Apple", "Pear", "Plum" });
            Grid grid = Show(table, column);

            grid.CurrentCell = new DataGridCell(1, 0);
            column.ComboBox.SelectedIndex = 2;
            // Moving focus back to the grid hides the combo without writing; only the later cell
            // change commits Plum.
            grid.Focus();
            Assert.False(column.ComboBox.Visible);
            Assert.Equal("Pear", table.Rows[1][0]);

            grid.CurrentCell = new DataGridCell(0, 0);
            Assert.Equal("Plum", table.Rows[1][0]);
        }

        [Fact]
        public void ReadOnlyGridShowsNoList()
        {
            DataTable table = Table(typeof(string), "Apple", "Pear");
            DataGridComboBoxColumnStyle column = Column();
            column.FillCombo(new[] { "Apple", "Pear" });
            Grid grid = Show(table, column);
            // ReadOnly is set after the grid is shown, and entering a cell afterwards opens no
            // combo.
            grid.ReadOnly = true;

            grid.CurrentCell = new DataGridCell(1, 0);
            Assert.False(column.ComboBox.Visible);
        }
    }
}
