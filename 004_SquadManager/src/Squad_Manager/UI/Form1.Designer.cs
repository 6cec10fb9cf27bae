using System;
using System.Drawing;
using System.Windows.Forms;

namespace Squad_Manager.UI
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        private MenuStrip menuStrip;
        private ToolStripMenuItem menuFile;
        private ToolStripMenuItem menuNewCharacter;
        private ToolStripMenuItem menuOpenCharacter;
        private ToolStripMenuItem menuCharacterMRU;
        private ToolStripMenuItem menuSaveCharacter;
        private ToolStripMenuItem menuNpcWizard;
        private ToolStripMenuItem menuLoadFloorplan;
        private ToolStripMenuItem menuFloorplanMRU;
        private ToolStripMenuItem menuExit;
        private ToolStripMenuItem menuScene;
        private ToolStripMenuItem menuNewScene;
        private ToolStripMenuItem menuOpenScene;
        private ToolStripMenuItem menuOpenAutosave;
        private ToolStripMenuItem menuSaveScene;
        private ToolStripMenuItem menuSaveSceneAs;
        private ToolStripMenuItem menuSceneNotes;
        private ToolStripMenuItem menuSceneActions;
        private ToolStripMenuItem menuCombat;
        private ToolStripMenuItem menuNewCombatTurn;
        private ToolStripMenuItem menuNextPass;
        private ToolStripMenuItem menuDice;
        private ToolStripMenuItem menuPresentation;
        private ToolStripMenuItem menuPresent;
        private ToolStripMenuItem menuNetworkStatus;
        private ToolStripMenuItem menuShowImage;
        private ToolStripMenuItem menuDecoration;
        private ToolStripMenuItem menuShowFloorplan;
        private ToolStripMenuItem menuPlaySound;
        private ToolStripMenuItem menuPlaySoundLoop;
        private ToolStripMenuItem menuStopSound;
        private ToolStripMenuItem menuExtras;
        private ToolStripMenuItem menuMapTools;
        private ToolStripMenuItem menuPlugins;
        private ToolStripMenuItem menuOptions;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;
        private FlowLayoutPanel flowActors;
        private ImageViewer.ImageViewerControl imageViewer;
        private TabControl tabPlugins;
        private Splitter splitterPlugins;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new MenuStrip();
            this.menuFile = new ToolStripMenuItem();
            this.menuNewCharacter = new ToolStripMenuItem();
            this.menuOpenCharacter = new ToolStripMenuItem();
            this.menuCharacterMRU = new ToolStripMenuItem();
            this.menuSaveCharacter = new ToolStripMenuItem();
            this.menuNpcWizard = new ToolStripMenuItem();
            this.menuLoadFloorplan = new ToolStripMenuItem();
            this.menuFloorplanMRU = new ToolStripMenuItem();
            this.menuExit = new ToolStripMenuItem();
            this.menuScene = new ToolStripMenuItem();
            this.menuNewScene = new ToolStripMenuItem();
            this.menuOpenScene = new ToolStripMenuItem();
            this.menuOpenAutosave = new ToolStripMenuItem();
            this.menuSaveScene = new ToolStripMenuItem();
            this.menuSaveSceneAs = new ToolStripMenuItem();
            this.menuSceneNotes = new ToolStripMenuItem();
            this.menuSceneActions = new ToolStripMenuItem();
            this.menuCombat = new ToolStripMenuItem();
            this.menuNewCombatTurn = new ToolStripMenuItem();
            this.menuNextPass = new ToolStripMenuItem();
            this.menuDice = new ToolStripMenuItem();
            this.menuPresentation = new ToolStripMenuItem();
            this.menuPresent = new ToolStripMenuItem();
            this.menuNetworkStatus = new ToolStripMenuItem();
            this.menuShowImage = new ToolStripMenuItem();
            this.menuDecoration = new ToolStripMenuItem();
            this.menuShowFloorplan = new ToolStripMenuItem();
            this.menuPlaySound = new ToolStripMenuItem();
            this.menuPlaySoundLoop = new ToolStripMenuItem();
            this.menuStopSound = new ToolStripMenuItem();
            this.menuExtras = new ToolStripMenuItem();
            this.menuMapTools = new ToolStripMenuItem();
            this.menuPlugins = new ToolStripMenuItem();
            this.menuOptions = new ToolStripMenuItem();
            this.statusStrip = new StatusStrip();
            this.statusLabel = new ToolStripStatusLabel();
            this.flowActors = new FlowLayoutPanel();
            this.imageViewer = new ImageViewer.ImageViewerControl();
            this.tabPlugins = new TabControl();
            this.splitterPlugins = new Splitter();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.menuFile, this.menuScene, this.menuCombat, this.menuPresentation, this.menuExtras });
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(1000, 24);
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuNewCharacter, this.menuOpenCharacter, this.menuCharacterMRU, this.menuSaveCharacter, this.menuNpcWizard,
                new ToolStripSeparator(), this.menuLoadFloorplan, this.menuFloorplanMRU,
                new ToolStripSeparator(), this.menuExit });
            this.menuFile.Name = "menuFile";
            this.menuFile.Text = "&Datei";
            this.menuNewCharacter.Name = "menuNewCharacter";
            this.menuNewCharacter.Text = "Neuer &Charakter";
            this.menuNewCharacter.ShortcutKeys = Keys.Control | Keys.N;
            this.menuNewCharacter.Click += new EventHandler(this.menuNewCharacter_Click);
            this.menuOpenCharacter.Name = "menuOpenCharacter";
            this.menuOpenCharacter.Text = "Charakter ö&ffnen...";
            this.menuOpenCharacter.ShortcutKeys = Keys.Control | Keys.O;
            this.menuOpenCharacter.Click += new EventHandler(this.menuOpenCharacter_Click);
            this.menuCharacterMRU.Name = "menuCharacterMRU";
            this.menuCharacterMRU.Text = "Bekannte Charaktere";
            this.menuCharacterMRU.DropDownOpening += new EventHandler(this.menuCharacterMRU_DropDownOpening);
            this.menuCharacterMRU.DropDownItems.Add(new ToolStripMenuItem("-"));
            this.menuSaveCharacter.Name = "menuSaveCharacter";
            this.menuSaveCharacter.Text = "Charakter &speichern";
            this.menuSaveCharacter.ShortcutKeys = Keys.Control | Keys.S;
            this.menuSaveCharacter.Click += new EventHandler(this.menuSaveCharacter_Click);
            this.menuNpcWizard.Name = "menuNpcWizard";
            this.menuNpcWizard.Text = "NSC-&Generator...";
            this.menuNpcWizard.Click += new EventHandler(this.menuNpcWizard_Click);
            this.menuLoadFloorplan.Name = "menuLoadFloorplan";
            this.menuLoadFloorplan.Text = "&Grundriss laden...";
            this.menuLoadFloorplan.ShortcutKeys = Keys.Control | Keys.G;
            this.menuLoadFloorplan.Click += new EventHandler(this.menuLoadFloorplan_Click);
            this.menuFloorplanMRU.Name = "menuFloorplanMRU";
            this.menuFloorplanMRU.Text = "Letzte Grundrisse";
            this.menuFloorplanMRU.DropDownOpening += new EventHandler(this.menuFloorplanMRU_DropDownOpening);
            this.menuFloorplanMRU.DropDownItems.Add(new ToolStripMenuItem("-"));
            this.menuExit.Name = "menuExit";
            this.menuExit.Text = "&Beenden";
            this.menuExit.Click += new EventHandler(this.menuExit_Click);
            // 
            // menuScene
            // 
            this.menuScene.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuNewScene, this.menuOpenScene, this.menuOpenAutosave, this.menuSaveScene, this.menuSaveSceneAs,
                new ToolStripSeparator(), this.menuSceneNotes, this.menuSceneActions });
            this.menuScene.Name = "menuScene";
            this.menuScene.Text = "&Szene";
            this.menuNewScene.Name = "menuNewScene";
            this.menuNewScene.Text = "&Neue Szene";
            this.menuNewScene.Click += new EventHandler(this.menuNewScene_Click);
            this.menuOpenScene.Name = "menuOpenScene";
            this.menuOpenScene.Text = "Szene ö&ffnen...";
            this.menuOpenScene.Click += new EventHandler(this.menuOpenScene_Click);
            this.menuOpenAutosave.Name = "menuOpenAutosave";
            this.menuOpenAutosave.Text = "&Automatisch gespeicherte Szene öffnen";
            this.menuOpenAutosave.Click += new EventHandler(this.menuOpenAutosave_Click);
            this.menuSaveScene.Name = "menuSaveScene";
            this.menuSaveScene.Text = "Szene &speichern";
            this.menuSaveScene.Click += new EventHandler(this.menuSaveScene_Click);
            this.menuSaveSceneAs.Name = "menuSaveSceneAs";
            this.menuSaveSceneAs.Text = "Szene speichern &unter...";
            this.menuSaveSceneAs.Click += new EventHandler(this.menuSaveSceneAs_Click);
            this.menuSceneNotes.Name = "menuSceneNotes";
            this.menuSceneNotes.Text = "Szenen&notizen";
            this.menuSceneNotes.Click += new EventHandler(this.menuSceneNotes_Click);
            this.menuSceneActions.Name = "menuSceneActions";
            this.menuSceneActions.Text = "E&xterne Aktionen...";
            this.menuSceneActions.Click += new EventHandler(this.menuSceneActions_Click);
            // 
            // menuCombat
            // 
            this.menuCombat.DropDownItems.AddRange(new ToolStripItem[] { this.menuNewCombatTurn, this.menuNextPass, new ToolStripSeparator(), this.menuDice });
            this.menuCombat.Name = "menuCombat";
            this.menuCombat.Text = "&Kampf";
            this.menuNewCombatTurn.Name = "menuNewCombatTurn";
            this.menuNewCombatTurn.Text = "Neue &Kampfrunde";
            this.menuNewCombatTurn.ShortcutKeys = Keys.F5;
            this.menuNewCombatTurn.Click += new EventHandler(this.menuNewCombatTurn_Click);
            this.menuNextPass.Name = "menuNextPass";
            this.menuNextPass.Text = "Nächster &Durchgang";
            this.menuNextPass.ShortcutKeys = Keys.F6;
            this.menuNextPass.Click += new EventHandler(this.menuNextPass_Click);
            this.menuDice.Name = "menuDice";
            this.menuDice.Text = "&Würfelproben...";
            this.menuDice.ShortcutKeys = Keys.F7;
            this.menuDice.Click += new EventHandler(this.menuDice_Click);
            // 
            // menuPresentation
            // 
            this.menuPresentation.DropDownItems.AddRange(new ToolStripItem[] {
                this.menuPresent, this.menuNetworkStatus, new ToolStripSeparator(),
                this.menuShowImage, this.menuDecoration, this.menuShowFloorplan, new ToolStripSeparator(),
                this.menuPlaySound, this.menuPlaySoundLoop, this.menuStopSound });
            this.menuPresentation.Name = "menuPresentation";
            this.menuPresentation.Text = "&Präsentation";
            this.menuPresentation.DropDownOpening += new EventHandler(this.menuPresentation_DropDownOpening);
            this.menuPresent.Name = "menuPresent";
            this.menuPresent.Text = "Präsentation &starten";
            this.menuPresent.Click += new EventHandler(this.menuPresent_Click);
            this.menuNetworkStatus.Name = "menuNetworkStatus";
            this.menuNetworkStatus.Text = "Netzwerk&status...";
            this.menuNetworkStatus.Click += new EventHandler(this.menuNetworkStatus_Click);
            this.menuShowImage.Name = "menuShowImage";
            this.menuShowImage.Text = "&Bild zeigen...";
            this.menuShowImage.Click += new EventHandler(this.menuShowImage_Click);
            this.menuDecoration.Name = "menuDecoration";
            this.menuDecoration.Text = "Bild&rahmen";
            this.menuShowFloorplan.Name = "menuShowFloorplan";
            this.menuShowFloorplan.Text = "&Grundriss zeigen";
            this.menuShowFloorplan.Click += new EventHandler(this.menuShowFloorplan_Click);
            this.menuPlaySound.Name = "menuPlaySound";
            this.menuPlaySound.Text = "Sound &abspielen...";
            this.menuPlaySound.Click += new EventHandler(this.menuPlaySound_Click);
            this.menuPlaySoundLoop.Name = "menuPlaySoundLoop";
            this.menuPlaySoundLoop.Text = "Sound in &Schleife abspielen...";
            this.menuPlaySoundLoop.Click += new EventHandler(this.menuPlaySound_Click);
            this.menuStopSound.Name = "menuStopSound";
            this.menuStopSound.Text = "Sound s&toppen";
            this.menuStopSound.Click += new EventHandler(this.menuStopSound_Click);
            // 
            // menuExtras
            // 
            this.menuExtras.DropDownItems.AddRange(new ToolStripItem[] { this.menuMapTools, this.menuPlugins, new ToolStripSeparator(), this.menuOptions });
            this.menuExtras.Name = "menuExtras";
            this.menuExtras.Text = "E&xtras";
            this.menuMapTools.Name = "menuMapTools";
            this.menuMapTools.Text = "&Kartentools...";
            this.menuMapTools.Click += new EventHandler(this.menuMapTools_Click);
            this.menuPlugins.Name = "menuPlugins";
            this.menuPlugins.Text = "&Plug-ins";
            this.menuOptions.Name = "menuOptions";
            this.menuOptions.Text = "&Optionen...";
            this.menuOptions.Click += new EventHandler(this.menuOptions_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new ToolStripItem[] { this.statusLabel });
            this.statusStrip.Name = "statusStrip";
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // flowActors
            // 
            this.flowActors.AutoScroll = true;
            this.flowActors.BackColor = Color.Black;
            this.flowActors.Dock = DockStyle.Left;
            this.flowActors.FlowDirection = FlowDirection.TopDown;
            this.flowActors.Name = "flowActors";
            this.flowActors.Size = new Size(210, 600);
            this.flowActors.WrapContents = false;
            // 
            // imageViewer
            // 
            this.imageViewer.Dock = DockStyle.Fill;
            this.imageViewer.Name = "imageViewer";
            // 
            // tabPlugins
            // 
            this.tabPlugins.Dock = DockStyle.Right;
            this.tabPlugins.Name = "tabPlugins";
            this.tabPlugins.Size = new Size(260, 600);
            this.tabPlugins.Visible = false;
            this.splitterPlugins.Dock = DockStyle.Right;
            this.splitterPlugins.Name = "splitterPlugins";
            this.splitterPlugins.Visible = false;
            // 
            // Form1
            // 
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1000, 700);
            this.Controls.Add(this.imageViewer);
            this.Controls.Add(this.splitterPlugins);
            this.Controls.Add(this.tabPlugins);
            this.Controls.Add(this.flowActors);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "Form1";
            this.Text = "Squad Manager";
            this.FormClosing += new FormClosingEventHandler(this.Form1_FormClosing);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
