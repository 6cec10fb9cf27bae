/*
 * Shows a dialog where the user picks two actors from a multi-select list, optionally starting
 * with one preselected. The list's change handler tracks the earlier pick in lastSelection and the
 * newer one in curSelection. When a third item is clicked, it deselects the earlier pick. OK
 * closes with OK only when both picks are set, and Abort otherwise. SelectedActors then returns
 * the pair, earlier pick first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Squad_Manager.Actors;

namespace Squad_Manager.UI
{
  public class SelectTwoActors : Form
  {
    private bool ignoreChanges;
    private System.ComponentModel.IContainer components;
    private Label label1;
    private Button buttonOK;
    private Button buttonCancel;
    private ListBox listBox;
    /// <summary>
    /// -1 means no pick yet.
    /// </summary>
    int lastSelection = -1;
    int curSelection = -1;

    public SelectTwoActors( List<ActorManager> allActors, ActorManager preselected )
    {
      InitializeComponent();

      // Add all the actors to the listbox
      listBox.BeginUpdate();
      foreach ( ActorManager am in allActors )
      {
        int index = listBox.Items.Add( new ListBoxItem( am.A.Name, am ) );
        if ( am == preselected )
        {
          // This one is selected
          listBox.SetSelected( index, true );
          curSelection = index;
        }
      }
      listBox.EndUpdate();
    }

    /// <summary>
    /// Only valid when both indices are set, as after an OK result.
    /// </summary>
    public List<ActorManager> SelectedActors()
    {
      return new List<ActorManager>()
      {
        ( ActorManager )( ( ListBoxItem ) listBox.Items[lastSelection] ).Tag,
        ( ActorManager )( ( ListBoxItem ) listBox.Items[curSelection] ).Tag
      };
    }

    private void buttonCancel_Click( object sender, EventArgs e )
    {
      DialogResult = DialogResult.Cancel;
      Close();
    }

    private void buttonOK_Click( object sender, EventArgs e )
    {
      if ( lastSelection >= 0 && curSelection >= 0 )
      {
        DialogResult = DialogResult.OK;
      }
      else
      {
        // Abort tells the caller that fewer than two actors were chosen.
        DialogResult = DialogResult.Abort;
      }
      Close();
    }

    private void listBox_SelectedIndexChanged( object sender, EventArgs e )
    {
      if ( ignoreChanges )
      {
        return;
      }
      // With fewer than two items selected, the remaining one (or -1 for none) becomes the current
      // pick and OK is disabled.
      if ( listBox.SelectedIndices.Count < 2 )
      {
        lastSelection = -1;
        curSelection = listBox.SelectedIndex;
        buttonOK.Enabled = false;
        return;
      }
      // Which one didn't we touch
      int newIndex = -1;
      // Finds the index that is neither tracked pick, which is the one just clicked. For example,
      // with picks 1 and 3, clicking 5 gives newIndex 5.
      foreach ( int index in listBox.SelectedIndices )
      {
        if ( index != curSelection && index != lastSelection )
        {
          newIndex = index;
        }
      }
      if ( newIndex != -1 )
      {
        // SetSelected below fires this handler again, so the flag makes that nested call return
        // early.
        ignoreChanges = true;
        // Deselect what was the last selection
        if ( lastSelection >= 0 )
        {
          listBox.SetSelected( lastSelection, false );
        }
        // In the example, item 1 is deselected, lastSelection becomes 3 and curSelection becomes
        // 5.
        lastSelection = curSelection;
        curSelection = newIndex;
        ignoreChanges = false;
      }
      buttonOK.Enabled = true;
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( SelectTwoActors ) );
      label1 = new Label();
      buttonOK = new Button();
      buttonCancel = new Button();
      listBox = new ListBox();
      SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources( label1, "label1" );
      label1.BackColor = System.Drawing.Color.Transparent;
      label1.Name = "label1";
      // 
      // buttonOK
      // 
      resources.ApplyResources( buttonOK, "buttonOK" );
      buttonOK.Name = "buttonOK";
      buttonOK.UseVisualStyleBackColor = true;
      buttonOK.Click += new EventHandler( buttonOK_Click );
      // 
      // buttonCancel
      // 
      resources.ApplyResources( buttonCancel, "buttonCancel" );
      buttonCancel.DialogResult = DialogResult.Cancel;
      buttonCancel.Name = "buttonCancel";
      buttonCancel.UseVisualStyleBackColor = true;
      buttonCancel.Click += new EventHandler( buttonCancel_Click );
      // 
      // listBox
      // 
      resources.ApplyResources( listBox, "listBox" );
      listBox.BackColor = System.Drawing.Color.Black;
      listBox.BorderStyle = BorderStyle.FixedSingle;
      listBox.ForeColor = System.Drawing.Color.Lime;
      listBox.FormattingEnabled = true;
      listBox.Name = "listBox";
      listBox.SelectionMode = SelectionMode.MultiSimple;
      listBox.SelectedIndexChanged += new EventHandler( listBox_SelectedIndexChanged );
      // 
      // SelectTwoActors
      // 
      AcceptButton = buttonOK;
      resources.ApplyResources( this, "$this" );
      AutoScaleMode = AutoScaleMode.Font;
      BackColor = System.Drawing.Color.Black;
      BackgroundImage = Squad_Manager.Properties.Resources.bg;
      CancelButton = buttonCancel;
      Controls.Add( listBox );
      Controls.Add( buttonCancel );
      Controls.Add( buttonOK );
      Controls.Add( label1 );
      ForeColor = System.Drawing.Color.Lime;
      FormBorderStyle = FormBorderStyle.FixedToolWindow;
      Name = "SelectTwoActors";
      ResumeLayout( false );
    }

    private class ListBoxItem
    {
      public ListBoxItem( string name, object tag )
      {
        Name = name;
        Tag = tag;
      }
      /// <summary>
      /// The ListBox displays each item by its ToString text.
      /// </summary>
      public override string ToString()
      {
        return Name;
      }
      public string Name;
      public object Tag;
    }
  }
}
