/*
 * A modal dialog shows pasted lines as a table and lets the user choose whether each line is split
 * on commas or on tabs. Lines come in through PasteText, which keeps a copy and fills listView1.
 * Picking another delimiter in comboBox1 runs the same parsing again on that copy. Accept sets
 * DialogResult to OK, and the caller can then read SelectedDelimiter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
  public partial class SelectDelimiter : Form
  {
    public enum Delimiter
    {
      comma,
      tab
    }

    private List<string> lineList = new List<string>();

    public SelectDelimiter()
    {
      InitializeComponent();
      // The designer fills the combo with text items, which are replaced here by enum values so
      // that SelectedDelimiter can cast SelectedItem back to Delimiter.
      comboBox1.Items.Clear();
      comboBox1.Items.Add(Delimiter.comma);
      comboBox1.Items.Add(Delimiter.tab);
      // This raises SelectedIndexChanged, which runs SetText on the still empty lineList and only
      // clears the list view.
      comboBox1.SelectedItem = Delimiter.comma;
    }

    public Delimiter SelectedDelimiter
    {
      get
      {
        if (comboBox1.SelectedItem != null)
          return (Delimiter)comboBox1.SelectedItem;
        else
          return Delimiter.comma;
      }
      set
      {
        comboBox1.SelectedItem = value;
      }
    }

    public List<string> PasteText
    {
      get
      {
        return null;
      }
      set
      {
        SetText(value);
      }
    }

    /// <summary>
    /// A new list is created instead of clearing the old one because the combo handler passes
    /// lineList itself in as strings, and clearing it would empty the input before the loop reads
    /// it.
    /// </summary>
    private void SetText(List<string> strings)
    {
      // Save for use if user changes delimiter
      lineList = new List<string>();

      char[] commaDelimiter = new char[1] { ',' };
      char[] tabDelimiter = new char[1] { '\t' };

      listView1.Columns.Clear();
      listView1.Items.Clear();
      if (strings == null)
        return;

      // Find Most Columns
      int maxColumns = 0;
      // The first pass only counts columns, so every header exists before rows are added. For
      // example, "a,b" and "c" give two columns, and the second row fills only Column 1.
      for (int i = 0; i < strings.Count; i++)
      {
        //Special case need to cope with multiple csv lines in 1 cell
        string line = strings[i];
        lineList.Add(line);
        Hashtable quoteDelimitedStrings = new Hashtable();

        // Each line gets its own table, and both passes wrap the split in the same pre and post
        // calls, so the column count matches the rows built later.
        line = Utilities.CSVPreSplitLine(line, quoteDelimitedStrings);

        string[] sp = null;
        if (SelectedDelimiter == Delimiter.comma)
        {
          sp = line.Split(commaDelimiter);
        }
        else
        {
          sp = line.Split(tabDelimiter);
        }

        Utilities.CSVPostSplitLine(sp, quoteDelimitedStrings);
        maxColumns = Math.Max(maxColumns, sp.Length);
      }

      // Create Columns
      for (int i = 0; i < maxColumns; i++)
      {
        listView1.Columns.Add("Column " + (i + 1));
      }

      for (int i = 0; i < strings.Count; i++)
      {
        //Special case need to cope with multiple csv lines in 1 cell
        string line = strings[i];
        Hashtable quoteDelimitedStrings = new Hashtable();

        line = Utilities.CSVPreSplitLine(line, quoteDelimitedStrings);

        string[] sp = null;
        if (SelectedDelimiter == Delimiter.comma)
        {
          sp = line.Split(commaDelimiter);
        }
        else
        {
          sp = line.Split(tabDelimiter);
        }

        Utilities.CSVPostSplitLine(sp, quoteDelimitedStrings);

        for (int j = 0; j < sp.Length; j++)
        {
          // Split returns at least one piece even for an empty line, so each line adds exactly one
          // item and Items[i] is the row for line i.
          if (j == 0)
            listView1.Items.Add(sp[j]);
          else
            listView1.Items[i].SubItems.Add(sp[j]);
        }
      }
    }

    private void buttonAccept_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
      SetText(lineList);
    }
  }
}
