// Small replacement for the CristiPotlog wizard control (CristiPotlog.Controls.Wizard), which can't be had:
// written from its callers in Squad Manager (UI/NewActorWizard*.cs), with only the members they use.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CristiPotlog.Controls
{
    /// <summary> A wizard: a row of pages of which one is shown, with Back, Next, Finish and Cancel buttons. </summary>
    public class Wizard : Control
    {
        public delegate void BeforeSwitchPagesEventHandler(object sender, BeforeSwitchPagesEventArgs e);
        public delegate void AfterSwitchPagesEventHandler(object sender, AfterSwitchPagesEventArgs e);

        /// <summary> Raised before a page switch; a handler may change NewIndex (setting it to OldIndex stays on the page). </summary>
        public class BeforeSwitchPagesEventArgs : EventArgs
        {
            public BeforeSwitchPagesEventArgs(int oldIndex, int newIndex)
            {
                OldIndex = oldIndex;
                NewIndex = newIndex;
            }

            public int OldIndex { get; private set; }
            public int NewIndex { get; set; }
        }

        public class AfterSwitchPagesEventArgs : EventArgs
        {
            public AfterSwitchPagesEventArgs(int newIndex)
            {
                NewIndex = newIndex;
            }

            public int NewIndex { get; private set; }
        }

        private const int ButtonBarHeight = 48;

        private WizardPagesCollection pages;
        private Panel pageArea;
        private Panel buttonBar;
        private Button buttonBack;
        private Button buttonNext;
        private Button buttonFinish;
        private Button buttonCancel;
        private int selectedIndex = -1;
        private Image headerImage;
        private Image welcomeImage;

        public event BeforeSwitchPagesEventHandler BeforeSwitchPages;
        public event AfterSwitchPagesEventHandler AfterSwitchPages;
        public event CancelEventHandler Cancel;
        public event EventHandler Finish;

        public Wizard()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            pages = new WizardPagesCollection(this);

            pageArea = new Panel();
            pageArea.Dock = DockStyle.Fill;
            pageArea.BackColor = Color.Transparent;

            buttonBar = new Panel();
            buttonBar.Dock = DockStyle.Bottom;
            buttonBar.Height = ButtonBarHeight;
            buttonBar.BackColor = SystemColors.Control;
            buttonBar.ForeColor = SystemColors.ControlText;
            buttonBar.Paint += new PaintEventHandler(buttonBar_Paint);
            buttonBar.Resize += new EventHandler(buttonBar_Resize);

            buttonBack = createButton("< &Back", new EventHandler(buttonBack_Click));
            buttonNext = createButton("&Next >", new EventHandler(buttonNext_Click));
            buttonFinish = createButton("&Finish", new EventHandler(buttonFinish_Click));
            buttonCancel = createButton("Cancel", new EventHandler(buttonCancel_Click));

            Controls.Add(pageArea);
            Controls.Add(buttonBar);
        }

        private Button createButton(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.Size = new Size(75, 23);
            b.UseVisualStyleBackColor = true;
            b.Click += click;
            buttonBar.Controls.Add(b);
            return b;
        }

        public WizardPagesCollection Pages
        {
            get { return pages; }
        }

        public WizardPage SelectedPage
        {
            get { return (selectedIndex >= 0 && selectedIndex < pages.Count) ? pages[selectedIndex] : null; }
            set { activatePage(pages.IndexOf(value)); }
        }

        public bool BackEnabled
        {
            get { return buttonBack.Enabled; }
            set { buttonBack.Enabled = value; }
        }

        public bool NextEnabled
        {
            get { return buttonNext.Enabled; }
            set { buttonNext.Enabled = value; }
        }

        public bool FinishEnabled
        {
            get { return buttonFinish.Enabled; }
            set { buttonFinish.Enabled = value; }
        }

        public bool CancelEnabled
        {
            get { return buttonCancel.Enabled; }
            set { buttonCancel.Enabled = value; }
        }

        /// <summary> Image in the right corner of the header of standard pages. </summary>
        public Image HeaderImage
        {
            get { return headerImage; }
            set
            {
                headerImage = value;
                if (SelectedPage != null)
                    SelectedPage.Invalidate();
            }
        }

        /// <summary> Image on the left side of welcome and finish pages. </summary>
        public Image WelcomeImage
        {
            get { return welcomeImage; }
            set
            {
                welcomeImage = value;
                if (SelectedPage != null)
                    SelectedPage.Invalidate();
            }
        }

        internal void attachPage(WizardPage page)
        {
            page.Wizard = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            pageArea.Controls.Add(page);
            activatePage(selectedIndex < 0 ? 0 : selectedIndex);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            PerformLayout();             // the designer sets the size while the layout is suspended
            activatePage(selectedIndex); // the pages' styles are known now
        }

        /// <summary> Shows the page at index (without the switch events) and sets the buttons' default state. </summary>
        private void activatePage(int index)
        {
            if (index < 0 || index >= pages.Count)
                return;
            WizardPage old = SelectedPage;
            selectedIndex = index;
            WizardPage page = pages[index];
            page.Visible = true;
            page.BringToFront();
            if (old != null && old != page)
                old.Visible = false;

            buttonBack.Enabled = index > 0;
            buttonNext.Enabled = index < pages.Count - 1;
            buttonFinish.Enabled = page.Style != WizardPageStyle.Welcome;
        }

        private void switchToPage(int newIndex)
        {
            if (newIndex < 0 || newIndex >= pages.Count)
                return;
            BeforeSwitchPagesEventArgs before = new BeforeSwitchPagesEventArgs(selectedIndex, newIndex);
            if (BeforeSwitchPages != null)
                BeforeSwitchPages(this, before);
            if (before.NewIndex == selectedIndex || before.NewIndex < 0 || before.NewIndex >= pages.Count)
                return;
            activatePage(before.NewIndex);
            if (AfterSwitchPages != null)
                AfterSwitchPages(this, new AfterSwitchPagesEventArgs(selectedIndex));
        }

        private void buttonBack_Click(object sender, EventArgs e)
        {
            switchToPage(selectedIndex - 1);
        }

        private void buttonNext_Click(object sender, EventArgs e)
        {
            switchToPage(selectedIndex + 1);
        }

        /// <summary> Finish on an earlier page leads to the last page; on the last page it raises Finish. </summary>
        private void buttonFinish_Click(object sender, EventArgs e)
        {
            if (selectedIndex < pages.Count - 1)
                switchToPage(pages.Count - 1);
            else if (Finish != null)
                Finish(this, EventArgs.Empty);
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            CancelEventArgs args = new CancelEventArgs();
            if (Cancel != null)
                Cancel(this, args);
            Form form = FindForm();
            if (!args.Cancel && form != null)
                form.Close();
        }

        private void buttonBar_Resize(object sender, EventArgs e)
        {
            int x = buttonBar.ClientSize.Width - 10;
            int y = (ButtonBarHeight - buttonCancel.Height) / 2;
            foreach (Button b in new Button[] { buttonCancel, buttonFinish, buttonNext, buttonBack })
            {
                x -= b.Width;
                b.Location = new Point(x, y);
                x -= (b == buttonNext) ? 0 : 8;
            }
        }

        private void buttonBar_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, buttonBar.Width, 0);
            e.Graphics.DrawLine(SystemPens.ControlLightLight, 0, 1, buttonBar.Width, 1);
        }
    }

    /// <summary> The pages of a wizard; a page added here becomes a page of the wizard. </summary>
    public class WizardPagesCollection : Collection<WizardPage>
    {
        private Wizard owner;

        internal WizardPagesCollection(Wizard owner)
        {
            this.owner = owner;
        }

        public void AddRange(WizardPage[] newPages)
        {
            foreach (WizardPage page in newPages)
                Add(page);
        }

        protected override void InsertItem(int index, WizardPage item)
        {
            base.InsertItem(index, item);
            owner.attachPage(item);
        }
    }
}
