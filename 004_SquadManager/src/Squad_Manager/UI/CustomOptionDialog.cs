/*
 * A dialog that offers one button per dictionary entry, with the key as caption and the value as
 * Tag. Clicking any button stores its Tag in SelectedTag, sets DialogResult to OK and closes the
 * form. The designer's template button supplies the position and style for the generated buttons
 * and is then hidden.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    public partial class CustomOptionDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stays null unless a button was clicked, for example when the dialog is closed from the
        /// title bar.
        /// </summary>
        private object selectedTag;

        public object SelectedTag
        {
            get { return selectedTag; }
        }

        /// <summary>
        /// Buttons are stacked below the template in dictionary enumeration order with a 3-pixel
        /// gap. For a height of 23 their tops are T, T + 26, T + 52 and so on.
        /// </summary>
        public CustomOptionDialog(Dictionary<string, object> options)
            : base()
        {
            InitializeComponent();
            int i = 0;
            Dictionary<string, object>.Enumerator enumerator = options.GetEnumerator();
            while (enumerator.MoveNext())
            {
                Button b = new Button();
                b.Text = enumerator.Current.Key;
                b.Tag = enumerator.Current.Value;
                // Tab order starts at 1 and follows the stacking order.
                b.TabIndex = i + 1;
                b.Top = buttonTemplate.Top + (buttonTemplate.Size.Height + 3) * i;
                ++i;
                b.Left = buttonTemplate.Left;
                b.Size = buttonTemplate.Size;
                b.Anchor = buttonTemplate.Anchor;
                b.BackColor = buttonTemplate.BackColor;
                b.BackgroundImage = buttonTemplate.BackgroundImage;
                b.FlatStyle = buttonTemplate.FlatStyle;
                b.ForeColor = buttonTemplate.ForeColor;
                b.UseVisualStyleBackColor = buttonTemplate.UseVisualStyleBackColor;
                b.Click += new EventHandler(optionSelected);

                this.Controls.Add(b);
            }

            // The first button takes the template's slot, so only the extra rows are added: three
            // options of height 23 add 52. An empty dictionary gives i = 0, which shrinks the form
            // by one row and shows no buttons.
            Height += (buttonTemplate.Height + 3) * (i - 1);

            buttonTemplate.Visible = false;
        }

        public String Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public String QuestionText
        {
            get { return labelQuestion.Text; }
            set { labelQuestion.Text = value; }
        }

        /// <summary>
        /// Shared by the template and every generated button; the sender's Tag becomes the result.
        /// </summary>
        private void optionSelected(Object sender, EventArgs e)
        {
            selectedTag = ((Button)sender).Tag;
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
